// Stand-in for the FTP client FileShareSession uses (HubConnection and its event data), which
// can't be had here. The file names no namespace for it, so it is given its own, FtpHub, which the
// app imports in its project file. It holds state only: each operation would talk to the server
// and raise one of the events, so here it throws NotSupportedException and raises nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FtpHub
{
    public enum DisconnectReason { Normal }

    public sealed class RemoteEntry
    {
        public string Name { get; set; }

        public bool IsDirectory { get; set; }

        public long Length { get; set; }

        public DateTime Modified { get; set; }
    }

    public sealed class ProgressReport
    {
        public int ProgressPercentage { get; set; }
    }

    /// <summary>The connection's session: its log, last line last.</summary>
    public sealed class HubSession
    {
        public List<string> Logs { get; } = new List<string>();
    }

    public sealed class ListEventArgs : EventArgs
    {
        private readonly List<RemoteEntry> items;

        public ListEventArgs(List<RemoteEntry> items)
        {
            this.items = items;
        }

        public List<RemoteEntry> GetItems()
        {
            return items;
        }
    }

    public sealed class FileStreamEventArgs : EventArgs
    {
        public Stream LocalFileStream { get; set; }
    }

    public sealed class DisconnectEventArgs : EventArgs
    {
        public DisconnectReason DisconnectReason { get; set; }
    }

    public sealed class LogEventArgs : EventArgs
    {
    }

    public sealed class StatusEventArgs : EventArgs
    {
    }

    public sealed class HubConnection
    {
        /// <param name="dispatcher">The UI dispatcher the events are raised through (Silverlight's
        /// Dispatcher, typed object until that stand-in exists).</param>
        public HubConnection(string host, string port, object dispatcher)
        {
            Host = host;
            Port = port;
            Dispatcher = dispatcher;
        }

        public string Host { get; }

        public string Port { get; }

        public object Dispatcher { get; }

        public HubSession Session { get; } = new HubSession();

#pragma warning disable CS0067 // raised by the real client only
        public event EventHandler Connected;
        public event EventHandler<DisconnectEventArgs> Disconnected;
        public event EventHandler<StatusEventArgs> LoginSucceeded;
        public event EventHandler<StatusEventArgs> LoginFailed;
        public event EventHandler SessionStarted;
        public event EventHandler SessionFailed;
        public event EventHandler<ListEventArgs> DirectoryListed;
        public event EventHandler<LogEventArgs> DirectoryListFailed;
        public event EventHandler DirectoryCreated;
        public event EventHandler DirectoryCreateFailed;
        public event EventHandler<FileStreamEventArgs> FileDownloaded;
        public event EventHandler<LogEventArgs> FileDownloadFailed;
        public event EventHandler<FileStreamEventArgs> FileUploaded;
        public event EventHandler Deleted;
        public event EventHandler DeleteFailed;
        public event EventHandler Refreshed;
        public event EventHandler RefreshFailed;
        public event EventHandler Moved;
        public event EventHandler MoveFailed;
        public event EventHandler Flushed;
        public event EventHandler FlushFailed;
#pragma warning restore CS0067

        public Task ConnectAsync()
        {
            throw NoServer();
        }

        public Task LoginAsync()
        {
            throw NoServer();
        }

        public Task LoginAsync(string userName, string password)
        {
            throw NoServer();
        }

        public Task StartSessionAsync()
        {
            throw NoServer();
        }

        public Task ListDirectoryAsync(string path)
        {
            throw NoServer();
        }

        public Task CreateDirectoryAsync(string path)
        {
            throw NoServer();
        }

        public Task DeleteAsync(string path)
        {
            throw NoServer();
        }

        public Task RefreshAsync(string path)
        {
            throw NoServer();
        }

        public Task MoveAsync(string sourcePath, string targetPath)
        {
            throw NoServer();
        }

        public Task DownloadAsync(Stream localFileStream, string remotePath)
        {
            throw NoServer();
        }

        public Task UploadAsync(Stream data, long length, string remotePath, IProgress<ProgressReport> progress, CancellationToken cancellationToken)
        {
            throw NoServer();
        }

        public Task FlushAsync()
        {
            throw NoServer();
        }

        private static Exception NoServer()
        {
            return new NotSupportedException("The FTP client is not available here.");
        }
    }
}
