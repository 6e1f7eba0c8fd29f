/*
 * Adapts an event-driven HubConnection to awaitable storage calls: each operation sends a request,
 * blocks on a shared AutoResetEvent until one of the connection's result events fires, and then
 * throws if that handler recorded a failure. The handlers share hasError, lastError, entries and
 * downloadedStream with the waiting method, so results are read right after the wait and one
 * operation runs at a time. Operations that need a session call EnsureConnectedAsync first, which
 * connects, logs in and starts the session in that order. A breadcrumb of folder names supplies
 * the current path for the parameterless listing overload.
 */
namespace Connections
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;

    public sealed class FileShareSession : IStorageProvider
    {
        /// <summary>
        /// Credentials kept for ConnectAsync; a null or empty userName selects the LoginAsync
        /// overload that takes no credentials.
        /// </summary>
        private string userName;
        private string password;
        private HubConnection connection;
        private BreadcrumbBuilder breadcrumb;
        /// <summary>
        /// Outcome flag written by the result handlers and read by ThrowIfFailed right after the
        /// matching wait; lastError holds the newest session log line when a handler records a
        /// failure.
        /// </summary>
        private bool hasError;
        private string lastError;
        /// <summary>
        /// Created in the constructor, so Progress&lt;T&gt; raises ProgressChanged on the
        /// synchronization context current at that moment; uploads hand it to the connection.
        /// </summary>
        private Progress<ProgressReport> hubProgress;
        /// <summary>
        /// Set by UploadAsync; OnProgressChanged forwards to it only when it is not null.
        /// </summary>
        private IProgress<DownloadProgress> transferProgress;
        private bool isConnected;
        /// <summary>
        /// Filled by OnDirectoryListed and consumed by ListItemsAsync, which may remove the parent
        /// entry from it in place.
        /// </summary>
        private List<RemoteEntry> entries;
        /// <summary>
        /// Holds the stream from the latest FileDownloaded event until DownloadAsync returns it.
        /// </summary>
        private Stream downloadedStream;
        /// <summary>
        /// Starts unsignaled; each Set from a handler releases one WaitOne and resets, and a Set
        /// with no waiter stays pending until the next WaitOne.
        /// </summary>
        private AutoResetEvent operationDone;

        /// <summary>
        /// Wires each success event to a handler that clears hasError and each failure event to one
        /// that records the last log line, all of them signalling operationDone; no connection is
        /// opened here.
        /// </summary>
        public FileShareSession(string host, int port, string userName, string password)
        {
            hubProgress = new Progress<ProgressReport>();
            operationDone = new AutoResetEvent(initialState: false);

            breadcrumb = new BreadcrumbBuilder
            {
                IsWeb = true,
            };


            // The port is passed as text, e.g. 8080 becomes "8080".
            connection = new HubConnection(host, port.ToString(), ShareFolder.App.RootFrame.Dispatcher);
            this.userName = userName;
            this.password = password;

            connection.Connected += OnConnected;
            connection.DirectoryListed += OnDirectoryListed;
            // Session start, folder creation, delete, refresh, move and flush share the generic
            // handlers below, which only set the flag and signal.
            connection.SessionStarted += OnOperationCompleted;
            connection.SessionFailed += OnOperationFailed;
            connection.LoginSucceeded += OnLoginSucceeded;
            connection.LoginFailed += OnLoginFailed;
            connection.FileDownloaded += OnFileDownloaded;
            connection.DirectoryListFailed += OnDirectoryListFailed;
            connection.FileUploaded += OnFileUploaded;
            connection.FileDownloadFailed += OnFileDownloadFailed;
            connection.DirectoryCreated += OnOperationCompleted;
            connection.DirectoryCreateFailed += OnOperationFailed;

            connection.Deleted += OnOperationCompleted;
            connection.DeleteFailed += OnOperationFailed;
            connection.Refreshed += OnOperationCompleted;
            connection.RefreshFailed += OnOperationFailed;
            connection.Moved += OnOperationCompleted;
            connection.MoveFailed += OnOperationFailed;
            connection.Flushed += OnOperationCompleted;
            connection.FlushFailed += OnOperationFailed;
            connection.Disconnected += OnDisconnected;

            hubProgress.ProgressChanged += OnProgressChanged;
        }


        /// <summary>
        /// Only OnConnected and OnDisconnected change the backing field.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
        }


        private void OnFileDownloadFailed(object sender, LogEventArgs e)
        {
            hasError = true;
            lastError = connection.Session.Logs.Last<string>();
            operationDone.Set();
        }

        private void OnConnected(object sender, EventArgs e)
        {
            isConnected = true;
            hasError = false;
            operationDone.Set();
        }

        private void OnDisconnected(object sender, DisconnectEventArgs e)
        {
            isConnected = false;
            // Only a normal disconnect clears the flag; any other reason keeps whatever hasError
            // already held, and the waiter is released either way.
            if (DisconnectReason.Normal == e.DisconnectReason)
            {
                hasError = false;
            }
            operationDone.Set();
        }

        private void OnFileUploaded(object sender, FileStreamEventArgs e)
        {
            hasError = false;
            operationDone.Set();
        }


        private void OnProgressChanged(object sender, ProgressReport e)
        {
            if (transferProgress != null)
            {
                // Only the percentage is copied into the caller's DownloadProgress type.
                transferProgress.Report(new DownloadProgress
                {
                    ProgressPercentage = e.ProgressPercentage
                });
            }
        }


        private void OnDirectoryListFailed(object sender, LogEventArgs e)
        {
            hasError = true;
            lastError = lastError = connection.Session.Logs.Last<string>();
            operationDone.Set();
        }

        private void OnFileDownloaded(object sender, FileStreamEventArgs e)
        {
            hasError = false;
            // The stream is kept rather than read here; DownloadAsync returns it after its wait.
            downloadedStream = e.LocalFileStream;
            operationDone.Set();
        }

        private void OnLoginFailed(object sender, StatusEventArgs e)
        {
            hasError = true;
            lastError = connection.Session.Logs.Last<string>();
            operationDone.Set();
        }


        private void OnLoginSucceeded(object sender, StatusEventArgs e)
        {
            hasError = false;
            operationDone.Set();
        }


        private void OnOperationCompleted(object sender, EventArgs e)
        {
            hasError = false;
            operationDone.Set();
        }

        private void OnOperationFailed(object sender, EventArgs e)
        {
            hasError = true;
            // Enumerable.Last throws if the session log is empty.
            lastError = connection.Session.Logs.Last<string>();
            operationDone.Set();
        }


        private void OnDirectoryListed(object sender, ListEventArgs e)
        {
            entries = e.GetItems();
            hasError = false;
            operationDone.Set();
        }


        /// <summary>
        /// Fills a resource template with the operation name as the first argument and the last log
        /// line as the second.
        /// </summary>
        private void ThrowIfFailed(string operation)
        {
            if (hasError)
            {
                throw new Exception(string.Format(ResourceStrings.GetString(3289), operation, lastError));
            }
        }


        /// <summary>
        /// Skips reconnecting once OnConnected has set isConnected; otherwise runs the full
        /// connect, login and session sequence.
        /// </summary>
        private async Task EnsureConnectedAsync()
        {
            if (isConnected)
            {
                return;
            }

            await ConnectAsync();
        }


        /// <summary>
        /// The three stages run in order, each waiting on operationDone and throwing before the
        /// next starts, so a failed connect never attempts login and a failed login never starts a
        /// session.
        /// </summary>
        public async Task ConnectAsync()
        {
            await connection.ConnectAsync();
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12583));

            if (string.IsNullOrEmpty(userName))
            {
                await connection.LoginAsync();
            }
            else
            {
                await connection.LoginAsync(userName, password);
            }
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12604));

            await connection.StartSessionAsync();
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12633));
        }


        public async Task<List<FileEntry2>> ListItemsAsync(string searchPattern)
        {
            // Lists the folder the breadcrumb currently points to.
            return await ListItemsAsync(breadcrumb.BuildPath(), searchPattern);
        }


        public async Task<List<FileEntry2>> ListItemsAsync(string path, string searchPattern)
        {
            await EnsureConnectedAsync();
            // A leading slash is added, so an empty path lists "/" and "docs" lists "/docs".
            await connection.ListDirectoryAsync($"/{path}");
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12730));

            var files = new List<FileEntry2>();

            if (string.IsNullOrEmpty(path))
            {
                // SingleOrDefault throws if more than one entry matches IsParentEntry.
                var parent = entries.SingleOrDefault(IsParentEntry);
                if (parent != null)
                {
                    //不显示上级目录
                    entries.Remove(parent);
                }
            }

            //先添加文件夹
            foreach (var entry in entries.Where(IsDirectoryEntry))
            {
                var file = new FileEntry2();
                file.FileName = entry.Name;
                file.IsDirectory = true;
                // Each result carries the listed path, which DownloadAsync(FileEntry2) joins with
                // the name.
                file.Path = path;
                files.Add(file);
            }

            //添加文件
            foreach (var entry in entries.Where(IsFileEntry))
            {
                var file = new FileEntry2();
                file.FileName = entry.Name;
                file.FileSize = entry.Length;
                file.Path = path;
                file.IsDirectory = false;
                file.LastWriteTime = entry.Modified;
                files.Add(file);
            }

            return files;
        }


        public void RemoveItem(FileEntry2 entry)
        {
            // Appends the entry's name to the breadcrumb, so the next parameterless ListItemsAsync
            // lists that folder.
            breadcrumb.PushSegment(entry.FileName);
        }


        public void Disconnect()
        {
            // Removes the last breadcrumb segment; the hub connection stays open.
            breadcrumb.PopSegment();
        }


        public string GetAccountName()
        {
            return breadcrumb.BuildPath();
        }


        public async Task CreateFolderAsync(string path)
        {
            await EnsureConnectedAsync();
            // Backslashes become slashes and a leading slash is added, e.g. "a\b" becomes "/a/b".
            await connection.CreateDirectoryAsync($"/{path.Replace('\\', '/')}");
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12765));
        }


        public Task<Stream> OpenReadAsync(string path, TransferMode mode, DateTime? modifiedSince = default(DateTime?))
        {
            throw new NotSupportedException();
        }


        public async Task DeleteAsync(string path)
        {
            await EnsureConnectedAsync();
            await connection.DeleteAsync($"/{path.Replace('\\', '/')}");
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12798));
        }


        public async Task RefreshItemAsync(string path)
        {
            await EnsureConnectedAsync();
            await connection.RefreshAsync($"/{path.Replace('\\', '/')}");
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12798));
        }


        public async Task MoveAsync(string sourcePath, string targetPath)
        {
            await EnsureConnectedAsync();
            await connection.MoveAsync($"/{sourcePath.Replace('\\', '/')}", $"/{targetPath.Replace('\\', '/')}");
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12815));
        }


        public async Task CopyAsync(string sourcePath, string targetPath)
        {
            // Delegates to MoveAsync, so the source ends up at the target path.
            await MoveAsync(sourcePath, targetPath);
        }


        public Task RenameAsync(string path, string newName)
        {
            throw new Exception(ResourceStrings.GetString(3382));
        }


        public async Task<Stream> DownloadAsync(FileEntry2 file, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool overwrite)
        {
            // With Path "docs" and FileName "a.txt" the request is for "/docs/a.txt"; an empty
            // Path requests "/a.txt".
            return await DownloadAsync(string.IsNullOrEmpty(file.Path) ? file.FileName : $"{file.Path}/{file.FileName}", progress, cancellationToken, overwrite);
        }


        public async Task<Stream> DownloadAsync(string fileName, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool overwrite)
        {
            await EnsureConnectedAsync();
            // The result arrives through OnFileDownloaded, which stores the stream returned below
            // once the wait and check pass.
            await connection.DownloadAsync(null, $"/{fileName.Replace('\\', '/')}");
            operationDone.WaitOne();
            ThrowIfFailed(ResourceStrings.GetString(12832));
            return downloadedStream;
        }


        public async Task UploadAsync(string folder, string fileName, Stream data, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, long length)
        {
            // Stored before the transfer so hubProgress updates reach the caller during the
            // upload.
            transferProgress = progress;
            await EnsureConnectedAsync();
            // Folder "x" and file "f.txt" upload to "/x/f.txt"; an empty folder uploads to
            // "/f.txt".
            if (string.IsNullOrEmpty(folder))
            {
                await connection.UploadAsync(data, length, $"/{fileName.Replace('\\', '/')}", hubProgress, cancellationToken);
            }
            else
            {
                await connection.UploadAsync(data, length, $"/{folder}/{fileName.Replace('\\', '/')}", hubProgress, cancellationToken);
            }
            operationDone.WaitOne();

            ThrowIfFailed(ResourceStrings.GetString(12855));
        }


        public Task<StorageFile> GetStorageFileAsync(string fileName)
        {
            throw new NotSupportedException();
        }


        public async Task FlushCacheAsync()
        {
            // Sent without EnsureConnectedAsync; the wait returns once Flushed or FlushFailed
            // fires.
            await connection.FlushAsync();
            operationDone.WaitOne();
        }

        /// <summary>
        /// Compares the name with a resource string; ListItemsAsync applies it only when listing
        /// the root.
        /// </summary>
        private static bool IsParentEntry(RemoteEntry entry)
        {
            return entry.Name == ResourceStrings.GetString(2067);
        }

        private static bool IsDirectoryEntry(RemoteEntry entry)
        {
            return entry.IsDirectory;
        }

        private static bool IsFileEntry(RemoteEntry entry)
        {
            return entry.IsDirectory == false;
        }
    }
}
