// Stand-in for the FTP client FileShareSession uses (HubConnection and its event data), which
// can't be had here. The file names no namespace for it, so it is given its own, FtpHub, which the
// app imports in its project file. It is a small working replacement over FluentFTP's async
// client: each call talks to the server, then raises its success or failure event through the
// dispatcher it was given and adds the server's last reply to Session.Logs. A call that has no
// failure event (upload) fails by throwing instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using FluentFTP;
using FluentFTP.Exceptions;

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
        private AsyncFtpClient client;

        /// <param name="dispatcher">The UI dispatcher the events are raised through.</param>
        public HubConnection(string host, string port, Dispatcher dispatcher)
        {
            Host = host;
            Port = port;
            Dispatcher = dispatcher;
        }

        public string Host { get; }

        public string Port { get; }

        public Dispatcher Dispatcher { get; }

        public HubSession Session { get; } = new HubSession();

        public event EventHandler Connected;
#pragma warning disable CS0067 // FluentFTP tells of no dropped connection, so nothing raises it
        public event EventHandler<DisconnectEventArgs> Disconnected;
#pragma warning restore CS0067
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

        /// <summary>Sets a new client up for the host and port (closing any earlier one). FluentFTP
        /// opens the connection and logs in as one step, so the connection is made by LoginAsync.</summary>
        public Task ConnectAsync()
        {
            client?.Dispose();
            client = new AsyncFtpClient(Host, int.Parse(Port));
            Raise(() => Connected?.Invoke(this, EventArgs.Empty));
            return Task.CompletedTask;
        }

        /// <summary>Connects and logs in anonymously.</summary>
        public Task LoginAsync()
        {
            return LoginAsync("anonymous", "anonymous");
        }

        /// <summary>Connects and logs in with the user name and password.</summary>
        public async Task LoginAsync(string userName, string password)
        {
            client.Credentials = new NetworkCredential(userName, password);
            var ok = await TryAsync(async () =>
            {
                await client.Connect();
                return true;
            });
            Raise(() => (ok ? LoginSucceeded : LoginFailed)?.Invoke(this, new StatusEventArgs()));
        }

        /// <summary>Checks that the logged-in session answers (it reads the working folder).</summary>
        public async Task StartSessionAsync()
        {
            var ok = await TryAsync(async () =>
            {
                await client.GetWorkingDirectory();
                return client.IsAuthenticated;
            });
            Raise(() => (ok ? SessionStarted : SessionFailed)?.Invoke(this, EventArgs.Empty));
        }

        public async Task ListDirectoryAsync(string path)
        {
            var items = new List<RemoteEntry>();
            var ok = await TryAsync(async () =>
            {
                foreach (var item in await client.GetListing(path))
                {
                    items.Add(new RemoteEntry
                    {
                        Name = item.Name,
                        IsDirectory = item.Type == FtpObjectType.Directory,
                        Length = item.Size,
                        Modified = item.Modified,
                    });
                }
                return true;
            });
            if (ok)
            {
                Raise(() => DirectoryListed?.Invoke(this, new ListEventArgs(items)));
            }
            else
            {
                Raise(() => DirectoryListFailed?.Invoke(this, new LogEventArgs()));
            }
        }

        public async Task CreateDirectoryAsync(string path)
        {
            var ok = await TryAsync(() => client.CreateDirectory(path, false));
            Raise(() => (ok ? DirectoryCreated : DirectoryCreateFailed)?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Deletes the file or the folder (with what it holds) at the path.</summary>
        public async Task DeleteAsync(string path)
        {
            var ok = await TryAsync(async () =>
            {
                if (await client.DirectoryExists(path))
                {
                    await client.DeleteDirectory(path);
                }
                else
                {
                    await client.DeleteFile(path);
                }
                return true;
            });
            Raise(() => (ok ? Deleted : DeleteFailed)?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Removes the folder at the path, with what it holds.</summary>
        public async Task RefreshAsync(string path)
        {
            var ok = await TryAsync(async () =>
            {
                await client.DeleteDirectory(path);
                return true;
            });
            Raise(() => (ok ? Refreshed : RefreshFailed)?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Renames the file or folder to the target path.</summary>
        public async Task MoveAsync(string sourcePath, string targetPath)
        {
            var ok = await TryAsync(async () =>
            {
                await client.Rename(sourcePath, targetPath);
                return true;
            });
            Raise(() => (ok ? Moved : MoveFailed)?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Downloads the file into the stream, or into a new memory stream (read from its
        /// start) when the stream is null; FileDownloaded hands that stream on.</summary>
        public async Task DownloadAsync(Stream localFileStream, string remotePath)
        {
            var stream = localFileStream ?? new MemoryStream();
            var ok = await TryAsync(() => client.DownloadStream(stream, remotePath));
            if (ok && localFileStream == null)
            {
                stream.Position = 0;
            }
            if (ok)
            {
                Raise(() => FileDownloaded?.Invoke(this, new FileStreamEventArgs { LocalFileStream = stream }));
            }
            else
            {
                Raise(() => FileDownloadFailed?.Invoke(this, new LogEventArgs()));
            }
        }

        /// <summary>Uploads the stream's data (length bytes) to the path, reporting its percentage.
        /// There is no failure event: a failed or cancelled upload throws.</summary>
        public async Task UploadAsync(Stream data, long length, string remotePath, IProgress<ProgressReport> progress, CancellationToken cancellationToken)
        {
            FtpStatus status;
            try
            {
                status = await client.UploadStream(data, remotePath, FtpRemoteExists.Overwrite, false, new PercentProgress(progress, length), cancellationToken);
                Log(null);
            }
            catch (Exception error)
            {
                Log(error);
                throw;
            }
            if (status != FtpStatus.Success)
            {
                throw new IOException(Session.Logs[Session.Logs.Count - 1]);
            }
            Raise(() => FileUploaded?.Invoke(this, new FileStreamEventArgs { LocalFileStream = data }));
        }

        /// <summary>Sends NOOP, so the server has answered everything sent before it.</summary>
        public async Task FlushAsync()
        {
            var ok = await TryAsync(async () => (await client.Execute("NOOP")).Success);
            Raise(() => (ok ? Flushed : FlushFailed)?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Runs the call and logs the server's last reply (or the error); false when the
        /// call threw or answered false.</summary>
        private async Task<bool> TryAsync(Func<Task<bool>> call)
        {
            try
            {
                var ok = await call();
                Log(null);
                return ok;
            }
            catch (Exception error)
            {
                Log(error);
                return false;
            }
        }

        private void Log(Exception error)
        {
            // A call fails on a server reply (FtpCommandException) or before one (no connection,
            // cancelled): the first logs that reply, the second the error.
            var reason = error?.GetBaseException();
            if (reason == null || reason is FtpCommandException)
            {
                Session.Logs.Add(client.LastReply.Code + " " + client.LastReply.Message);
            }
            else
            {
                Session.Logs.Add(reason.Message);
            }
        }

        private void Raise(Action raise)
        {
            Dispatcher.BeginInvoke(raise);
        }

        /// <summary>Turns FluentFTP's progress into the percentage of the upload's length.</summary>
        private sealed class PercentProgress : IProgress<FtpProgress>
        {
            private readonly IProgress<ProgressReport> progress;
            private readonly long length;

            public PercentProgress(IProgress<ProgressReport> progress, long length)
            {
                this.progress = progress;
                this.length = length;
            }

            public void Report(FtpProgress value)
            {
                var percentage = length > 0 ? (int)(value.TransferredBytes * 100 / length) : (int)value.Progress;
                progress.Report(new ProgressReport { ProgressPercentage = percentage });
            }
        }
    }
}
