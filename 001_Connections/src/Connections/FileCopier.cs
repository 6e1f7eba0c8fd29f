/*
 * Copies or moves a list of file and folder entries from a source storage provider to a
 * destination one, recursing into folders, asking the user what to do when a name already exists,
 * and reporting progress. DoWork creates the cancellation source and calls Copy with the
 * destination's account name as the root target path. Copy builds each entry's paths with
 * BuildPaths, creates folders and recurses into them, and for files calls ExportFile to copy or
 * CopyEntry to move when IsCut is set. ExportFile streams in 16 KB chunks to a local destination,
 * or hands the source stream to UploadAsync for a connected one. The file counters, the Overwrite
 * choice and cts are shared across all recursion levels, and cts is only created by DoWork, so
 * Cancel and IsCancelled need DoWork to have been called first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.Storage;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using System.Threading;
using System.Threading.Tasks;
using ShareFolder;
using ShareFolder.Resources;
using System.Windows.Threading;

namespace Connections {
    public sealed class FileCopier
    {
        /// <summary>
        /// Top-level entries handed to Copy by DoWork; folders among them are expanded by listing
        /// the source as the copy goes.
        /// </summary>
        private List<FileEntry2> files;
        /// <summary>
        /// Created fresh by each DoWork call and null before the first one.
        /// </summary>
        private CancellationTokenSource cts = null;
        private IStorageProvider source = null;
        private IStorageProvider destination = null;
        /// <summary>
        /// totalFiles is a running count that grows as each folder level is listed, not a total
        /// known up front: three top-level files give 3, and a subfolder holding two more raises it
        /// to 5 when that subfolder is reached.
        /// </summary>
        int totalFiles = 0, totalCopied = 0;
        /// <summary>
        /// Raised through InvokeProgressMessage on the UI dispatcher after totalFiles grows and
        /// after each file is copied.
        /// </summary>
        public EventHandler<CopyProgressEventArgs> ProgressChanged;
        /// <summary>
        /// Must be set before DoWork, because UpdateProgressMessge writes its Text without a null
        /// check.
        /// </summary>
        public TextBlock StatusLabel { get; set; }
        public bool IsCut { get; set; }
        /// <summary>
        /// Kept across files and across recursive Copy calls, so a NoToAll or YesToAll answer still
        /// applies inside later folders.
        /// </summary>
        public ErrorLevel Overwrite { get; set; }

        public bool IsCancelled
        {
            get
            {
                return cts.IsCancellationRequested;
            }
        }

        public FileCopier(List<FileEntry2> files, IStorageProvider fsSource, IStorageProvider fsDest)  
        {
            this.files = files;
            this.source = fsSource;
            this.destination = fsDest;
        }

        /// <summary>
        /// copyFlag starts false, so the first existing file causes a prompt. The boolean result of
        /// Copy is discarded, and any exception is rethrown with the same message and the original
        /// as its inner exception.
        /// </summary>
        public async Task DoWork(IProgress<DownloadProgress> progress)
        {
            try
            {
                cts = new CancellationTokenSource();
                bool result = await Copy(files, this.destination.GetAccountName(), false, cts.Token, progress);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// The chunk loops in ExportFile check the token after each write, and Copy checks it after
        /// each file.
        /// </summary>
        public void Cancel()
        {
            cts.Cancel();
        }

        private void UpdateProgressMessge(string message)
        {
            StatusLabel.Text = message;
        }

        /// <summary>
        /// The lambda reads totalFiles and totalCopied when the dispatcher runs it, not when it is
        /// queued, so a handler may see counts that have already moved on.
        /// </summary>
        private void InvokeProgressMessage()
        {
            if (ProgressChanged != null)
            {
                App.RootFrame.Dispatcher.BeginInvoke(() => ProgressChanged(this, new CopyProgressEventArgs() { TotalFiles = totalFiles, TotalCopied = totalCopied }));
            }
        }

        /// <summary>
        /// Shows a four-button dialog and maps the pressed button index, in order, to Yes,
        /// YesToAll, No and NoToAll. Any other index leaves Overwrite unchanged.
        /// </summary>
        private async Task FileExists(string targetName)
        {
            MessageBoxClosedEventArgs closedArgs = null;

            string[] choices = new string[] { AppResources.btnYes, AppResources.btnYesAll, AppResources.btnNo, AppResources.btnNoAll };

            closedArgs = await RadMessageBox.ShowAsync(
                choices,
                AppResources.MsgBoxFileExistsText,
                string.Format(AppResources.OverwriteMsgText, Path.GetFileName(targetName)),
                null, false, false, HorizontalAlignment.Center, VerticalAlignment.Center);

            switch (closedArgs.ButtonIndex)
            {
                case 0:
                    Overwrite = ErrorLevel.Yes;
                    break;
                case 1:
                    Overwrite = ErrorLevel.YesToAll;
                    break;
                case 2:
                    Overwrite = ErrorLevel.No;
                    break;
                case 3:
                    Overwrite = ErrorLevel.NoToAll;
                    break;
            }
        }

        /// <summary>
        /// Compares names case-insensitively by upper-casing both sides, and returns true if any
        /// entry in the listing matches.
        /// </summary>
        private bool IsCounted(List<FileEntry2> files, string nameToMatch)
        {
            return files.Where(f => f.FileName.ToUpper() == nameToMatch.ToUpper()).Count() > 0;
        }

        /// <summary>
        /// The whole body runs on the thread pool through Task.Run. The source is read either by
        /// local open or by download, and the destination is written either by a chunk loop or by
        /// upload, depending on each provider's IsConnected flag.
        /// </summary>
        private async Task ExportFile(string sourcePath, string targetPath, long fileSize, DateTime modifiedDate, CancellationToken cancelToken, IProgress<DownloadProgress> progress)
        {
            Stream sourceStream = null;
            Stream targetStream = null;
            // Passed to the destination's OpenReadAsync so that the target is opened for writing,
            // together with the modified date.
            TransferMode streamMode = TransferMode.Write;

            await Task.Run(async () =>
            {
                try
                {
                    // Within OneDrive the server copies the item into the target folder, the first
                    // path segment; other providers download and upload below.
                    if (this.destination.IsConnected && this.source == this.destination && this.source is OneDriveService)
                    {
                        string[] pathParts = targetPath.Split(Path.DirectorySeparatorChar);
                        await this.destination.RenameAsync(sourcePath, pathParts[0]);
                        return;
                    }

                    // A local file listed with size 0 gets its real size and date from its file
                    // properties, so the percentages reported below have a nonzero divisor and the
                    // timestamp passed on is the file's own.
                    if (fileSize == 0 && this.source.GetType() == typeof(LocalFileStore))
                    {
                        StorageFile storageFile = await this.source.GetStorageFileAsync(sourcePath);
                        BasicProperties fileProperties = await storageFile.GetBasicPropertiesAsync();
                        fileSize = (long)fileProperties.Size;
                        modifiedDate = fileProperties.ItemDate.LocalDateTime;
                    }

                    // A provider that is not connected is opened locally. A connected one is
                    // downloaded, and DownloadAsync also receives the progress reporter and the
                    // token.
                    if (!this.source.IsConnected)
                    {
                        sourceStream = await this.source.OpenReadAsync(sourcePath, TransferMode.Read, null);
                    }
                    else
                    {
                        sourceStream = await this.source.DownloadAsync(sourcePath, progress, cancelToken, false);
                    }

                    if (!this.destination.IsConnected)
                    {
                        targetStream = await this.destination.OpenReadAsync(targetPath, streamMode, modifiedDate);
                    }

                    // Only a destination that is not connected gets the chunk loop below.
                    // Connected destinations receive the source stream whole through UploadAsync.
                    if (!this.destination.IsConnected)
                    {
                        byte[] buffer = new byte[16 * 1024];
                        int bytesRead = 0;
                        long bytesCopied = 0;

                        while ((bytesRead = await sourceStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await targetStream.WriteAsync(buffer, 0, bytesRead);
                            bytesCopied += bytesRead;

                            // Example: after 16384 of 65536 bytes, 16384 * 100 / 65536 = 25
                            // percent. The multiplication is done in long before dividing, and a
                            // size of 0 reports 0.
                            progress.Report(new DownloadProgress() { ProgressPercentage = fileSize > 0 ? (int)((bytesCopied * 100) / fileSize) : 0 });

                            // Checked only after a chunk has been written, so at most one more
                            // chunk reaches the target after Cancel.
                            if (cancelToken.IsCancellationRequested)
                                break;
                        }

                        sourceStream.Close();
                        targetStream.Flush();
                        targetStream.Close();

                        // Removes the partially written target, so a cancelled copy leaves no
                        // truncated file behind.
                        if (cancelToken.IsCancellationRequested)
                        {
                            //delete currently copied file
                            await this.destination.DeleteAsync(targetPath);
                        }
                    }
                    else
                    {
                        // When the target path contains resource string 11310, which BuildPaths
                        // inserts for destinations of type OneDriveService, its first two
                        // separator-split segments go to UploadAsync as separate arguments.
                        // Otherwise the first argument is null and the full path is passed.
                        if (targetPath.IndexOf(ResourceStrings.GetString(11310)) > -1)
                        {
                            string[] segments = targetPath.Split(Path.DirectorySeparatorChar);
                            await this.destination.UploadAsync(segments[0], segments[1], sourceStream, progress, cancelToken, fileSize);
                        }
                        else
                        {
                            await this.destination.UploadAsync(null, targetPath, sourceStream, progress, cancelToken, fileSize);
                        }
                        sourceStream.Close();
                    }
                }
                catch (Exception ex)
                {
                    if (sourceStream != null)
                    {
                        sourceStream.Close();
                    }
                    if (targetStream != null)
                    {
                        targetStream.Close();
                    }
                    throw ex;
                }
            }); 
        }

        /// <summary>
        /// Same flow as the path-based overload, except that the source is opened directly from the
        /// StorageFile as a read stream and no download branch exists.
        /// </summary>
        private async Task ExportFile(StorageFile sourceFile, string targetPath, long fileSize, DateTime modifiedDate, CancellationToken cancelToken, IProgress<DownloadProgress> progress)
        {
            Stream sourceStream = null;
            Stream targetStream = null;
            TransferMode streamMode = TransferMode.Write;

            await Task.Run(async () =>
            {
                try
                {
                    sourceStream = (await sourceFile.OpenAsync(FileAccessMode.Read)).AsStream();

                    if (!this.destination.IsConnected)
                    {
                        targetStream = await this.destination.OpenReadAsync(targetPath, streamMode, modifiedDate);
                    }

                    if (!this.destination.IsConnected)
                    {
                        byte[] buffer = new byte[16 * 1024];
                        int bytesRead = 0;
                        long bytesCopied = 0;

                        while ((bytesRead = await sourceStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await targetStream.WriteAsync(buffer, 0, bytesRead);
                            bytesCopied += bytesRead;

                            progress.Report(new DownloadProgress() { ProgressPercentage = fileSize > 0 ? (int)((bytesCopied * 100) / fileSize) : 0 });

                            if (cancelToken.IsCancellationRequested)
                                break;
                        }

                        sourceStream.Close();
                        targetStream.Flush();
                        targetStream.Close();

                        if (cancelToken.IsCancellationRequested)
                        {
                            //delete currently copied file
                            await this.destination.DeleteAsync(targetPath);
                        }
                    }
                    else
                    {
                        if (targetPath.IndexOf(ResourceStrings.GetString(11310)) > -1)
                        {
                            string[] segments = targetPath.Split(Path.DirectorySeparatorChar);
                            await this.destination.UploadAsync(segments[0], segments[1], sourceStream, progress, cancelToken, fileSize);
                        }
                        else
                        {
                            await this.destination.UploadAsync(null, targetPath, sourceStream, progress, cancelToken, fileSize);
                        }
                        sourceStream.Close();
                    }
                }
                catch (Exception ex)
                {
                    if (sourceStream != null)
                    {
                        sourceStream.Close();
                    }
                    if (targetStream != null)
                    {
                        targetStream.Close();
                    }
                    throw ex;
                }
            });
        }

        /// <summary>
        /// Carries out a cut. Within one provider that is either not connected or of type
        /// FileShareSession, the item is moved with MoveAsync. In every other case it is copied
        /// with ExportFile and the source is deleted afterwards.
        /// </summary>
        private async Task CopyEntry(string sourcePath, string targetPath, long fileSize, DateTime modifiedDate, CancellationToken cancelToken, IProgress<DownloadProgress> progress)
        {
            if (this.destination == this.source && (!this.destination.IsConnected || this.source.GetType() == typeof(FileShareSession)))
            {
                if (this.destination is RemoteFileService2 && this.source is RemoteFileService2)
                {
                    string[] sourceSegments = sourcePath.Split(Path.DirectorySeparatorChar);
                    string[] targetSegments = targetPath.Split(Path.DirectorySeparatorChar);
                    // Paths whose second separator-split segment matches, for example a\share\x
                    // and b\share\y, are moved in place. If the segments differ, the item is
                    // copied and then the source is deleted.
                    if (sourceSegments[1] == targetSegments[1])
                    {
                        await this.source.MoveAsync(sourcePath, targetPath);
                        return;
                    }

                    await this.ExportFile(sourcePath, targetPath, fileSize, modifiedDate, cancelToken, progress);
                    // The source is deleted only if the copy finished uncancelled, because a
                    // cancelled export has already removed its partial target.
                    if (!cancelToken.IsCancellationRequested)
                    {
                        await this.source.DeleteAsync(sourcePath);
                    }
                    return;
                }

                await this.source.MoveAsync(sourcePath, targetPath);
                return;
            }

            await this.ExportFile(sourcePath, targetPath, fileSize, modifiedDate, cancelToken, progress);
            if (!cancelToken.IsCancellationRequested)
            {
                await this.source.DeleteAsync(sourcePath);
            }
        }

        /// <summary>
        /// Source paths are built from item.Path, resource string 1709 and the file name, except
        /// for OneDriveService sources, which use the item Id. Target paths join the target folder
        /// and the file name with 1709, or with 11310 when the destination is a OneDriveService.
        /// </summary>
        private void BuildPaths(FileEntry2 item, string targetPath, out string sourcePath, out string targetFilePath)
        {
            if (this.source != null)
            {
                if (this.source.GetType() != typeof(OneDriveService))
                {
                    sourcePath = item.Path + ResourceStrings.GetString(1709) + item.FileName;
                }
                else
                {
                    sourcePath = item.Id;
                }
            }
            else
            {
                sourcePath = null;
            }

            if (this.destination.GetType() != typeof(OneDriveService))
            {
                targetFilePath = targetPath + ResourceStrings.GetString(1709) + item.FileName;
                return;
            }
            targetFilePath = targetPath + ResourceStrings.GetString(11310) + item.FileName;
        }

        /// <summary>
        /// Walks one folder level. It returns false to stop every enclosing level as well, and true
        /// once all entries at this level are handled.
        /// </summary>
        private async Task<bool> Copy(List<FileEntry2> items, string targetPath, bool copyFlag, CancellationToken cancelToken, IProgress<DownloadProgress> progress)
        {
            if (this.source != null & this.destination != null)
            {
                // An empty target stops the whole operation, because a recursive caller returns
                // false as soon as this call does.
                if (string.IsNullOrEmpty(targetPath))
                {
                    UpdateProgressMessge(AppResources.msgSelectFolder);
                    return false;
                }
                UpdateProgressMessge(string.Format(AppResources.workMsgText, AppResources.msgCopy));

                // Only files are added to totalFiles here. Files inside folders are counted when
                // the recursive call lists them.
                IEnumerable<FileEntry2> itemsToCopy = items.Where(x => x.IsDirectory == false);
                if (itemsToCopy.Count() > 0)
                {
                    totalFiles += itemsToCopy.Count();
                    InvokeProgressMessage();
                }

                // Directories named by resource string 2067 are skipped entirely, while every file
                // is kept.
                IEnumerable<FileEntry2> remainingItems = items.Where(x => x.IsDirectory ? x.FileName != ResourceStrings.GetString(2067) : true);
                foreach (FileEntry2 currentItem in remainingItems.ToList())
                {
                    string currentPath;
                    string currentName;
                    BuildPaths(currentItem, targetPath, out currentPath, out currentName);

                    //copy folders
                    if (currentItem.IsDirectory)
                    {
                        // currentName, the built target path, serves both as the folder to create
                        // and as the target path for the recursive copy of the folder's listed
                        // contents.
                        await this.destination.CreateFolderAsync(currentName);
                        List<FileEntry2> folderItems = await this.source.ListItemsAsync(currentPath, string.Empty);
                        if (!await this.Copy(folderItems, currentName, copyFlag, cancelToken, progress))
                        {
                            return false;
                        }
                        continue;
                    }

                    //copy files
                    bool exists = IsCounted(await this.destination.ListItemsAsync(targetPath, string.Empty), currentItem.FileName);
                    // copyFlag is passed by value, so after YesToAll it suppresses checks for the
                    // rest of this level and for deeper calls started later, but not for the
                    // parent loop.
                    if (exists && copyFlag == false)
                    {
                        // After No to all, every later existing file is skipped without asking.
                        if (Overwrite != ErrorLevel.NoToAll)
                            await FileExists(currentName);
                        // Yes falls through and copies only this file, so the next existing file
                        // prompts again.
                        switch (Overwrite)
                        {
                            case ErrorLevel.YesToAll:
                                copyFlag = true;
                                break;
                            case ErrorLevel.No:
                                continue;
                            case ErrorLevel.NoToAll:
                                // Skips this file; files not yet at the target are still copied.
                                continue;
                        }
                    }

                    // A cut moves through CopyEntry, and anything else is copied through
                    // ExportFile, which leaves the source in place.
                    if (IsCut)
                    {
                        await this.CopyEntry(currentPath, currentName, currentItem.FileSize, currentItem.LastWriteTime, cancelToken, progress);
                    }
                    else
                    {
                        await this.ExportFile(currentPath, currentName, currentItem.FileSize, currentItem.LastWriteTime, cancelToken, progress);
                    }

                    // A cancelled file is not counted in totalCopied, and returning false unwinds
                    // all enclosing folder levels.
                    if (cancelToken.IsCancellationRequested)
                    {
                        return false;
                    }

                    totalCopied++;
                    InvokeProgressMessage();
                }
                return true;
            }

            return false;
        }
    }
}
