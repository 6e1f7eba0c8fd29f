/*
 * Adapts a WebDAV session to the IStorageProvider interface: listing, folder creation, deletion,
 * moves, renames, downloads and uploads are all passed to the session. A BreadcrumbBuilder holds
 * path segments, and its built path is the folder listed when no path is given. Upload progress
 * goes from the session into one Progress<TransferProgress> and is relayed to whichever
 * IProgress<DownloadProgress> the latest UploadAsync call stored, so overlapping uploads all
 * report to the last caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using WebDavClient;

namespace Connections
{
    public sealed class RemoteFileService : IStorageProvider
    {
        private WebDavSession client;
        private BreadcrumbBuilder sharedFolder;
        /// <summary>
        /// Created once, so it captures the synchronization context of the constructing thread, and
        /// ProgressChanged is posted there.
        /// </summary>
        private Progress<TransferProgress> uploadProgress;
        /// <summary>
        /// Null until the first upload, and the relay handler drops reports while it is null.
        /// </summary>
        private IProgress<DownloadProgress> progress;


        public RemoteFileService(string hostOrIp, int port, bool isAccountSAccount, string userName, string password, string shareFolder)
        {
            this.uploadProgress = new Progress<TransferProgress>();
            client = new WebDavSession(hostOrIp, port, isAccountSAccount, shareFolder, userName, password);
            sharedFolder = new BreadcrumbBuilder();
            sharedFolder.IsWeb = EmbeddedDataReader.ReadInt32(1540) != 0;
            this.uploadProgress.ProgressChanged += Progress_ProgressChanged;
        }

        public bool IsConnected
        {
            get
            {
                return EmbeddedDataReader.ReadInt32(1488) != 0;
            }
        }

        /// <summary>
        /// Only the percentage is copied across; any other TransferProgress data is not passed on.
        /// </summary>
        private void Progress_ProgressChanged(object sender, TransferProgress e)
        {
            if (progress != null)
            {
                progress.Report(new DownloadProgress() { ProgressPercentage = e.ProgressPercentage });
            }
        }

        public async Task<List<FileEntry2>> ListItemsAsync(string prefix)
        {
            // Lists the folder named by the breadcrumb's current path.
            return await this.ListItemsAsync(this.GetAccountName(), prefix);
        }

        /// <summary>
        /// The result is ordered as an optional leading entry, then sorted folders, then selected
        /// entries in the order the server returned them.
        /// </summary>
        public async Task<List<FileEntry2>> ListItemsAsync(string path, string prefix)
        {
            // Request the content of the folder.
            List<WebDavClient.FileEntry> ShareList = await client.ListFolderAsync(path);

            List<FileEntry2> ContentList = new List<FileEntry2>();

            if (!string.IsNullOrEmpty(path))
                ContentList.Add(new FileEntry2() { FileName = ResourceStrings.GetString(2067), IsDirectory = EmbeddedDataReader.ReadInt32(7408) != 0 });

            if (!string.IsNullOrEmpty(prefix))
            {
                // Matching is a case-insensitive StartsWith. For example, prefix "do" keeps both
                // "Docs" and "download.txt".
                string upperPrefix = prefix.ToUpper();
                ShareList = ShareList.Where(e => e.Name.ToUpper().StartsWith(upperPrefix)).ToList();
            }

            foreach (var folder in ShareList.Where(e => e.IsFolder).OrderBy(e => e.Name))
            {
                ContentList.Add(new FileEntry2() { FileName = folder.Name, FileSize = folder.Length, IsDirectory = EmbeddedDataReader.ReadInt32(7412) != 0, Path = path });
            }

            // Keeps the entries whose folder flag, read as 0 or 1, equals the embedded value. If
            // that value is neither 0 nor 1, no entries are kept.
            foreach (var file in ShareList.Where(e => (e.IsFolder ? 1 : 0) == EmbeddedDataReader.ReadInt32(1536)))
            {
                ContentList.Add(new FileEntry2() { FileName = file.Name, FileSize = file.Length, Path = path, IsDirectory = EmbeddedDataReader.ReadInt32(7416) != 0, LastWriteTime = file.LastModifiedTime, Link = file.Link });
            }

            return ContentList;
        }

        public void RemoveItem(FileEntry2 param)
        {
            sharedFolder.PushSegment(param.FileName);
        }

        public void Disconnect()
        {
            sharedFolder.PopSegment();
        }

        public string GetAccountName()
        {
            return sharedFolder.BuildPath();
        }

        public async Task CreateFolderAsync(string folderName)
        {
            await client.CreateFolderAsync(folderName);
        }

        public async Task DeleteAsync(string folderName)
        {
            await client.DeleteAsync(folderName);
        }

        public async Task RefreshItemAsync(string folderName)
        {
            await client.DeleteAsync(folderName);
        }

        public async Task MoveAsync(string sourcePath, string targetPath)
        {
            await client.MoveAsync(sourcePath, targetPath);
        }

        public async Task CopyAsync(string sourcePath, string targetPath)
        {
            await client.MoveAsync(sourcePath, targetPath);
        }

        /// <summary>
        /// A rename is a move inside the same folder.
        /// </summary>
        public async Task RenameAsync(string path, string newName)
        {
            // Backslashes are normalized only to find the last separator, and the prefix is cut
            // from the original path. "a/b/old.txt" with "new.txt" gives "a/b/new.txt",
            // "a\b\old.txt" gives "a\b\new.txt", and "old.txt" gives "new.txt".
            int folderEnd = path.Replace('\\', '/').LastIndexOf('/');
            await client.MoveAsync(path, (folderEnd < 0 ? "" : path.Substring(0, folderEnd + 1)) + newName);
        }

        public async Task<Stream> DownloadAsync(FileEntry2 file, IProgress<DownloadProgress> downloadProgress, CancellationToken cancellationToken, bool isSeekable)
        {
            // The full path is the entry's folder, a resource-string separator and the file name,
            // so entries from ListItemsAsync can be downloaded as returned.
            return await this.DownloadAsync(string.Concat(file.Path, ResourceStrings.GetString(1712), file.FileName), downloadProgress, cancellationToken, isSeekable);
        }

        public async Task<Stream> DownloadAsync(string fileName, IProgress<DownloadProgress> downloadProgress, CancellationToken cancellationToken, bool isSeekable)
        {
            Stream stream = await client.DownloadAsync(fileName, isSeekable);
            return stream;
        }

        public async Task UploadAsync(string folder, string fileName, Stream data, IProgress<DownloadProgress> uploadReport, CancellationToken cancellationToken, long length)
        {
            // Must be set before the upload starts so that session reports reach this caller.
            // Later uploads replace it.
            this.progress = uploadReport;
            await client.UploadAsync(string.Concat(folder, ResourceStrings.GetString(1712), fileName), data, length, (IProgress<TransferProgress>)this.uploadProgress, cancellationToken);
        }
    

        /// <summary>
        /// WebDAV has no session to open: every request carries the credentials.
        /// </summary>
        public Task ConnectAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing is cached, so this returns an already-completed task.
        /// </summary>
        public Task FlushCacheAsync()
        {
            return Task.CompletedTask;
        }

        public Task<Stream> OpenReadAsync(string fileName, TransferMode mode, DateTime? lastWriteTime = null)
        {
            // These methods are not async, so the exception is thrown at the call itself rather
            // than when the returned task is awaited.
            throw new NotSupportedException();
        }

        public Task<StorageFile> GetStorageFileAsync(string fileName)
        {
            throw new NotSupportedException();
        }
    }
}
