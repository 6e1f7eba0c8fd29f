// Stand-in for the Live SDK (Microsoft.Live) that OneDriveService talks to OneDrive with. It holds
// state only: every call would go to the OneDrive server, so here it throws NotSupportedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Live
{
    public enum OverwriteOption { Overwrite = 1 }

    public sealed class LiveConnectSession
    {
    }

    public sealed class LiveOperationProgress
    {
        public double ProgressPercentage { get; set; }
    }

    public class LiveOperationResult
    {
        /// <summary>The server's JSON reply as a dictionary.</summary>
        public IDictionary<string, object> Result { get; set; }
    }

    public sealed class LiveDownloadOperationResult
    {
        public Stream Stream { get; set; }
    }

    public sealed class LiveConnectClient
    {
        public LiveConnectClient(LiveConnectSession session)
        {
            Session = session;
        }

        public LiveConnectSession Session { get; }

        /// <summary>
        /// Throws at the call itself, before any task exists, so even a caller that never awaits
        /// gets the NotSupportedException; the real client sends the request to OneDrive.
        /// </summary>
        public Task<LiveOperationResult> GetAsync(string path)
        {
            throw NoServer();
        }

        public Task<LiveOperationResult> PostAsync(string path, IDictionary<string, object> body)
        {
            throw NoServer();
        }

        public Task<LiveOperationResult> PutAsync(string path, IDictionary<string, object> body)
        {
            throw NoServer();
        }

        public Task<LiveOperationResult> DeleteAsync(string path)
        {
            throw NoServer();
        }

        public Task<LiveOperationResult> CopyAsync(string path, string destination)
        {
            throw NoServer();
        }

        public Task<LiveOperationResult> UploadAsync(string path, string fileName, Stream inputStream, OverwriteOption option, CancellationToken ct, IProgress<LiveOperationProgress> progress)
        {
            throw NoServer();
        }

        public Task<LiveDownloadOperationResult> DownloadAsync(string path, CancellationToken ct, IProgress<LiveOperationProgress> progress)
        {
            throw NoServer();
        }

        private static Exception NoServer()
        {
            return new NotSupportedException("OneDrive is not reachable here.");
        }
    }
}

namespace Microsoft.Live
{
    public enum LiveConnectSessionStatus { Unknown = 0, Connected = 1, NotConnected = 2 }

    public sealed class LiveConnectSessionChangedEventArgs : EventArgs
    {
        public LiveConnectSessionStatus Status { get; set; }

        public LiveConnectSession Session { get; set; }
    }
}

namespace Microsoft.Live.Controls
{
    /// <summary>The sign-in button; signing in is a sign-in service, so nothing here ever signs in.</summary>
    public class SignInButton : System.Windows.Controls.Control
    {
        public string ClientId { get; set; }

        public string Scopes { get; set; }

        public event EventHandler<LiveConnectSessionChangedEventArgs> SessionChanged;
    }
}
