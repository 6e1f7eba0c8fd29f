/*
 * Runs the file operations of a phone UI over a set of storage providers that an IProviderView
 * shows: loading providers, copy or cut and paste between them, delete, create, rename and open,
 * and moving pictures to or from the device media library. Almost every operation starts from the
 * provider the view reports as selected, and most catch exceptions and show the message through
 * the view. Fields carry state between calls: clipBoard holds what CopyToClipboard captured until
 * PasteFilesAsync uses it, and selectedFiles is filled by CountSelectedFiles or SelectSingleFile
 * before DeleteFilesAsync runs. loadStatus, together with the last copier, cleaner or token
 * source, tells CancelOperation what to stop. RefreshProvidersAsync creates the local storage that
 * downloads for opening are written to, so it has to run before any file is opened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using System.Threading;
using System.IO;
using Windows.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;
using ShareFolder.UI.Providers;
using ShareFolder.Resources;
using Windows.System;
namespace Connections
{
    public sealed class FileTransferViewModel
    {
        #region Fields
        /// <summary>
        /// The selection captured by CopyToClipboard. PasteFilesAsync reads it and empties its file
        /// list after a successful copy.
        /// </summary>
        private TransferItem clipBoard;
        /// <summary>
        /// The copier from the latest paste or download-for-open. CancelOperation cancels it in the
        /// CopyingFiles and OpenningFile states.
        /// </summary>
        private FileCopier fileCopier;
        /// <summary>
        /// Set only by DeleteFilesAsync. CancelOperation uses it in the DeletingFiles state.
        /// </summary>
        private FolderCleaner folderCleaner;
        /// <summary>
        /// Records the kind of operation that was started last. It is never reset when an operation
        /// ends, so CancelOperation always targets the most recently started one.
        /// </summary>
        private LoadStatus loadStatus;
        /// <summary>
        /// A new source is created for each album save. Its token is also passed to UploadAsync.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Null until RefreshProvidersAsync first runs. After that it is the download target for
        /// files that are opened.
        /// </summary>
        private LocalStorageService localStorage;
        private IProviderView view;
        #endregion
        #region Properties
        public TransferItem ClipBoard
        {
            get { return clipBoard; }
            set { clipBoard = value; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Only stores the view. No provider exists until RefreshProvidersAsync is called.
        /// </summary>
        public FileTransferViewModel(IProviderView providerView)
        {
            this.view = providerView;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Reloads the view, builds each provider UI from its settings by reflection, refreshes it
        /// and hands it to the view, then connects local storage the first time.
        /// </summary>
        public async Task RefreshProvidersAsync()
        {
            bool showAllProviders = false;
            this.view.Reload();
            List<ProviderSetting> providerSettings = null;
            // In an expired trial, only the settings whose ClassName matches one of two resource
            // strings are kept. showAllProviders then loads them even if they are inactive.
            // Otherwise every active setting is loaded.
            if (TrialState.IsTrial &&
                ShareFolder.App.Reminder.IsTrialExpired)
            {
                providerSettings = ShareFolder.App.Settings.ProviderSettings.Where(workingProvider => workingProvider.ClassName == ResourceStrings.GetString(11599) || workingProvider.ClassName == ResourceStrings.GetString(11630)).ToList();
                showAllProviders = true;
            }
            else
                providerSettings = ShareFolder.App.Settings.ProviderSettings;
            foreach (ProviderSetting item in providerSettings)
            {
                if (showAllProviders || item.Active)
                {
                    // The type name is a resource prefix followed by ClassName. If it does not
                    // resolve, Type.GetType returns null and CreateInstance throws, and the
                    // exception leaves this method because nothing here catches it.
                    string type = (ResourceStrings.GetString(14384) + item.ClassName);
                    Type classType = Type.GetType(type);
                    object providerObj = Activator.CreateInstance(classType);
                    BaseProviderUI providerUI = providerObj as BaseProviderUI;
                    await providerUI.RefreshAsync();
                    // Providers are refreshed one at a time. SetSelectedProvider is called for
                    // each one in settings order.
                    this.view.SetSelectedProvider(providerUI);
                }
            }

            // The guard makes later refreshes reuse the same connected local storage instead of
            // creating a new one.
            if (this.localStorage == null)
            {
                this.localStorage = new LocalStorageService();
                localStorage.BasePath = ResourceStrings.GetString(12441);
                await localStorage.ConnectAsync();
            }
        }
        public async Task ReloadAllProvidersAsync()
        {
            // Providers load one after another. Each provider's load finishes before the next one
            // starts.
            foreach (BaseProviderUI workingProvider in this.view.GetProviders())
                await workingProvider.LoadFilesAsync();
        }
        public async Task RefreshCurrentProviderAsync()
        {
            try
            {
                await view.GetSelectedProvider().RefreshAsync();
            }
            catch (Exception ex)
            {
                // Unlike the other operations, a refresh failure goes to a message box, not the
                // view title.
                MessageBoxResult msg = MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Despite its name, this unchecks every entry. Paste uses it to clear the checks in the
        /// current list.
        /// </summary>
        public void SetFilesChecked(ObservableCollection<FileEntry2> Src)
        {
            foreach (FileEntry2 item in Src)
                item.Checked = false;
        }
        public List<FileEntry2> GetCheckedFiles(ObservableCollection<FileEntry2> Src)
        {
            // Entries whose FileName equals a fixed resource string are excluded, so that entry is
            // never returned even when it is checked.
            IEnumerable<FileEntry2> checkedFiles = Src.Cast<FileEntry2>().Where(item => item.Checked && item.FileName != ResourceStrings.GetString(2067));
            return checkedFiles.ToList();
        }
        /// <summary>
        /// Replaces the delete selection with this one entry, so the next DeleteFilesAsync removes
        /// only it.
        /// </summary>
        public void SelectSingleFile(FileEntry2 someFile)
        {
            selectedFiles.Clear();
            selectedFiles.Add(someFile);
        }

        /// <summary>
        /// Shared by CountSelectedFiles, SelectSingleFile and DeleteFilesAsync. DeleteFilesAsync
        /// clears it after every run, including failed ones.
        /// </summary>
        List<FileEntry2> selectedFiles = new List<FileEntry2>();
        /// <summary>
        /// Rebuilds selectedFiles from the current checks. For example, three checked entries leave
        /// three items in the list and return 3.
        /// </summary>
        public int CountSelectedFiles()
        {
            selectedFiles.Clear();
            foreach (FileEntry2 item in GetCheckedFiles(view.GetSelectedProvider().Files))
                selectedFiles.Add(item);
            return selectedFiles.Count;
        }
        /// <summary>
        /// Stores a snapshot of the source: its checked files, its account name as the path, and
        /// both the provider and its UI. isCut decides whether the later paste moves the files. Any
        /// earlier clipboard is replaced and the view's items are cleared.
        /// </summary>
        public void CopyToClipboard(bool isCut)
        {
            BaseProviderUI providerUI = view.GetSelectedProvider();
            clipBoard = new TransferItem(ScanResult.None);
            clipBoard.Files = providerUI.GetCheckedFiles();
            clipBoard.Path = providerUI.Provider.GetAccountName();
            clipBoard.IsCut = isCut;
            clipBoard.FilesProvider = providerUI.Provider;
            clipBoard.ProviderUI = providerUI;
            view.ClearItems();
        }

        public async Task PasteFilesAsync(TextBlock statusLabel, EventHandler<DownloadProgress> progressChanged, EventHandler<CopyProgressEventArgs> copyProgressChanged)
        {
            BaseProviderUI destinationProviderUI = view.GetSelectedProvider();

            // Three guards run in order. Nothing is copied when there is nothing to paste, when
            // the destination cannot operate, or when the destination has the same UI, provider
            // and account path as the source. Each guard only sets a title.
            if (clipBoard == null ||
                clipBoard == null ||
                clipBoard.Files.Count == 0)
                view.SetTitle(AppResources.SelectFilesMsgText);
            else if (!destinationProviderUI.CanOperate)
                view.SetTitle(ResourceStrings.GetString(2030));
            else if (clipBoard.ProviderUI == destinationProviderUI && clipBoard.FilesProvider == destinationProviderUI.Provider && clipBoard.Path == destinationProviderUI.Provider.GetAccountName())
                view.SetTitle(AppResources.DiffDestinationMsgText);
            else
            {
                view.ShowLoading();
                loadStatus = LoadStatus.CopyingFiles;
                statusLabel.Text = AppResources.CopyingFilesText;
                try
                {
                    // During the copy, IsCopyMode is false on a RemoteFileService2 source and true
                    // on a RemoteFileService2 destination. If both are the same instance, the
                    // later assignment wins and it stays true.
                    if (clipBoard.FilesProvider != null && clipBoard.FilesProvider.GetType() == typeof(RemoteFileService2))
                        (clipBoard.FilesProvider as RemoteFileService2).IsCopyMode = false;
                    if (destinationProviderUI.Provider.GetType() == typeof(RemoteFileService2))
                        (destinationProviderUI.Provider as RemoteFileService2).IsCopyMode = true;

                    // FileCopier gets the clipboard files and both providers. IsCut makes it a
                    // move instead of a copy.
                    fileCopier = new FileCopier(clipBoard.Files, clipBoard.FilesProvider, destinationProviderUI.Provider);
                    fileCopier.IsCut = clipBoard.IsCut;
                    fileCopier.StatusLabel = statusLabel;
                    fileCopier.ProgressChanged = copyProgressChanged;
                    // Progress<T> raises ProgressChanged on the synchronization context captured
                    // when it is constructed, so the handler runs on the UI thread when this
                    // method is called from there.
                    Progress<DownloadProgress> progress = new Progress<DownloadProgress>();
                    progress.ProgressChanged += progressChanged;

                    // When the app was started by a share operation, start, completion and error
                    // are reported to it. The success title is only set in that case.
                    if (ShareFolder.App.ShareOperation != null)
                        ShareFolder.App.ShareOperation.ReportStarted();
                    await fileCopier.DoWork(progress);
                    // Emptying the list after success makes a repeated paste stop at the first
                    // guard.
                    clipBoard.Files.Clear();

                    if (ShareFolder.App.ShareOperation != null)
                    {
                        view.SetTitle(AppResources.SuccesfullySavedText);
                        ShareFolder.App.ShareOperation.ReportCompleted();
                    }
                }
                catch (Exception ex)
                {
                    view.SetTitle(ex.Message);
                    if (ShareFolder.App.ShareOperation != null)
                        ShareFolder.App.ShareOperation.ReportError(ResourceStrings.GetString(14435));
                }
                // These resets sit outside the try, so both providers leave copy mode whether or
                // not the copy threw.
                if (clipBoard.FilesProvider != null)
                {
                    if (clipBoard.FilesProvider.GetType() == typeof(RemoteFileService2))
                        (clipBoard.FilesProvider as RemoteFileService2).IsCopyMode = false;
                }

                if (destinationProviderUI.Provider.GetType() == typeof(RemoteFileService2))
                    (destinationProviderUI.Provider as RemoteFileService2).IsCopyMode = false;
                view.HideLoading();
                // The destination is always refreshed. After a cut whose source provider differs
                // from the selected one, the source UI is refreshed too, because files left it.
                // Otherwise the selected list is unchecked.
                await destinationProviderUI.RefreshAsync();
                if (clipBoard.IsCut && clipBoard.FilesProvider != view.GetSelectedProvider().Provider)
                    await clipBoard.ProviderUI.RefreshAsync();
                else
                    SetFilesChecked(view.GetSelectedProvider().Files);
            }
        }

        public async Task DeleteFilesAsync(TextBlock statusLabel)
        {
            // Returns before touching the view if nothing was selected earlier.
            if (selectedFiles.Count == 0)
                return;
            view.ShowLoading();
            loadStatus = LoadStatus.DeletingFiles;
            statusLabel.Text = AppResources.DeletingFilesText;
            // Disabling user idle detection lets the app keep running under the lock screen while
            // a long delete is in progress.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            IStorageProvider destinationProvider = view.GetSelectedProvider().Provider;
            try
            {
                // A RemoteFileService2 is kept out of copy mode both before and after deleting.
                if (destinationProvider.GetType() == typeof(RemoteFileService2))
                    (destinationProvider as RemoteFileService2).IsCopyMode = false;
                folderCleaner = new FolderCleaner(selectedFiles, destinationProvider);
                folderCleaner.SourceFiles = view.GetSelectedProvider().Files;
                folderCleaner.StatusLabel = statusLabel;
                await folderCleaner.DeleteAllAsync();
            }
            catch (Exception ex)
            {
                view.SetTitle(ex.Message);
            }

            // Cleared even after a failure, so the next delete needs a new selection.
            selectedFiles.Clear();
            if (destinationProvider.GetType() == typeof(RemoteFileService2))
                (destinationProvider as RemoteFileService2).IsCopyMode = false;
            view.HideLoading();
            view.ClearItems();
        }
        public void CancelOperation()
        {
            // The target is picked from the last loadStatus that was set.
            switch (loadStatus)
            {
                case LoadStatus.CopyingFiles:
                case LoadStatus.OpenningFile:
                    // Opening a file also downloads it through FileCopier, so it is cancelled the
                    // same way as a copy.
                    fileCopier.Cancel();
                    break;
                case LoadStatus.DeletingFiles:
                    folderCleaner.CancelDelete();
                    break;
                case LoadStatus.SavingFiles:
                    // Only the album save loop watches this token: once per picture, on every
                    // buffer, and inside UploadAsync.
                    cancellationTokenSource.Cancel();
                    break;
            }
        }
        /// <summary>
        /// Closes the view first. Errors show in the title, and the status is cleared either way.
        /// </summary>
        public async Task CreateFolderAsync(String Srcname)
        {
            view.Close();
            try
            {
                BaseProviderUI providerUI = view.GetSelectedProvider();
                // OneDriveService receives the bare name. Other providers receive the account
                // name, the resource separator and the name, which is a path under the current
                // account path.
                if (providerUI.Provider.GetType() == typeof(OneDriveService))
                    await providerUI.Provider.CreateFolderAsync(Srcname);
                else
                    await providerUI.Provider.CreateFolderAsync(providerUI.Provider.GetAccountName() + ResourceStrings.GetString(1709) + Srcname);
                await providerUI.RefreshAsync();
            }
            catch (Exception ex)
            {
                view.SetTitle(ex.Message);
            }
            view.SetStatus(null);
        }
        /// <summary>
        /// Builds paths with the same rule as CreateFolderAsync, except that OneDriveService uses
        /// the entry's Id as the source. The new name is trimmed in both cases.
        /// </summary>
        public async Task RenameFileAsync(FileEntry2 someFile, string name)
        {
            view.Close();
            try
            {
                BaseProviderUI providerUI = view.GetSelectedProvider();

                string sourceName;
                string destinationName;

                if (providerUI.Provider.GetType() != typeof(OneDriveService))
                {
                    sourceName = providerUI.Provider.GetAccountName() + ResourceStrings.GetString(1709) + someFile.FileName;
                    destinationName = providerUI.Provider.GetAccountName() + ResourceStrings.GetString(1709) + name.Trim();
                }
                else
                {
                    sourceName = someFile.Id;
                    destinationName = name.Trim();
                }

                // Files are renamed with MoveAsync and folders with CopyAsync.
                if (someFile.IsFile)
                    await providerUI.Provider.MoveAsync(sourceName, destinationName);
                else
                    await providerUI.Provider.CopyAsync(sourceName, destinationName);

                // Updated only after the provider call succeeds, so a failed rename still shows
                // the old name.
                someFile.FileName = name.Trim();
            }
            catch (Exception ex)
            {
                view.SetTitle(ex.Message);
            }

            view.SetStatus(null);
        }
        /// <summary>
        /// Four branches are tried in order. Images open the image page. A disconnected provider
        /// that is not a RemoteFileService2 launches its local StorageFile directly. A connected
        /// provider that is not a FileShareSession opens the entry's Link in the browser.
        /// Everything else goes to PlayOrLaunchAsync.
        /// </summary>
        public async Task OpenFileAsync(FileEntry2 someFile, TextBlock statusLabel, EventHandler<DownloadProgress> progressChanged)
        {
            BaseProviderUI providerUI = view.GetSelectedProvider();
            if (someFile.IsImage)
            {
                ShareFolder.App.SelectedProvider = providerUI.Provider;
                ShareFolder.App.SelectedImages = providerUI.Files.Where(item => item.IsImage).ToList();
                // The index counts images only. For entries [a.txt, b.jpg, c.png] with c.png
                // tapped, SelectedImages is [b.jpg, c.png] and the index is 1. Single throws if no
                // image, or more than one, has that name.
                int index = ShareFolder.App.SelectedImages.IndexOf(ShareFolder.App.SelectedImages.Single(item => item.FileName == someFile.FileName));
                view.NavigateTo(new Uri(ResourceStrings.GetString(14516) + index.ToString(), UriKind.Relative));
            }
            else if (!providerUI.Provider.IsConnected && providerUI.Provider.GetType() != typeof(RemoteFileService2))
            {
                // The path is Path plus the separator plus FileName when Path is set, and FileName
                // alone otherwise.
                StorageFile storageFile = await providerUI.Provider.GetStorageFileAsync(someFile.Path != null ? someFile.Path + ResourceStrings.GetString(1709) + someFile.FileName : someFile.FileName);
                Launcher.LaunchFileAsync(storageFile);
            }
            else if (providerUI.Provider.IsConnected && providerUI.Provider.GetType() != typeof(FileShareSession))
            {
                WebBrowserTask webTask = new WebBrowserTask();
                webTask.Uri = new Uri(someFile.Link, UriKind.Absolute);
                webTask.Show();
            }
            else
                await PlayOrLaunchAsync(providerUI, someFile, statusLabel, progressChanged);
        }
        /// <summary>
        /// Directories are dropped first. Returns null when nothing is left, when the download is
        /// cancelled, or when it fails. Otherwise returns one StorageFile per checked file.
        /// </summary>
        public async Task<IEnumerable<StorageFile>> GetStorageFilesAsync(BaseProviderUI providerUI, TextBlock statusLabel, EventHandler<DownloadProgress> progressChanged)
        {
            bool hadError = false;
            List<FileEntry2> checkedFiles = providerUI.GetCheckedFiles().Where(item => !item.IsDirectory).ToList();

            if (checkedFiles.Count == 0)
            {
                view.SetTitle(AppResources.SelectFilesMsgText);
                return null;
            }

            // A disconnected provider that is not a RemoteFileService2 already holds local files,
            // so they are returned without copying.
            if (!providerUI.Provider.IsConnected && providerUI.Provider.GetType() != typeof(RemoteFileService2))
            {
                List<StorageFile> storageFiles = new List<StorageFile>();
                foreach (FileEntry2 currentFile in checkedFiles)
                {
                    StorageFile storageFile = await providerUI.Provider.GetStorageFileAsync(currentFile.Path != null ? currentFile.Path + ResourceStrings.GetString(1709) + currentFile.FileName : currentFile.FileName);
                    storageFiles.Add(storageFile);
                }
                return storageFiles;
            }

            view.ShowLoading();
            loadStatus = LoadStatus.OpenningFile;
            statusLabel.Text = AppResources.OpenningFileText;
            try
            {
                TransferItem clipData = new TransferItem(ScanResult.None);
                clipData.FilesProvider = providerUI.Provider;
                clipData.Path = providerUI.Provider.GetAccountName();
                clipData.Files = checkedFiles;

                // Other providers copy the files into localStorage. The results are then looked up
                // there by name.
                fileCopier = new FileCopier(clipData.Files, providerUI.Provider, localStorage);
                fileCopier.Overwrite = ErrorLevel.Debug;
                fileCopier.StatusLabel = statusLabel;
                Progress<DownloadProgress> progress = new Progress<DownloadProgress>();
                progress.ProgressChanged += progressChanged;
                await fileCopier.DoWork(progress);
            }
            catch (Exception ex)
            {
                view.SetTitle(ex.Message);
                hadError = true;
            }

            view.HideLoading();

            // A cancelled or failed download returns null instead of a partial list.
            if (fileCopier.IsCancelled || hadError)
                return null;

            List<StorageFile> copiedStorageFiles = new List<StorageFile>();
            foreach (FileEntry2 copyFile in checkedFiles)
            {
                // Looked up by FileName alone under the BasePath set in RefreshProvidersAsync.
                StorageFile copiedStorageFile = await localStorage.GetStorageFileAsync(copyFile.FileName);
                copiedStorageFiles.Add(copiedStorageFile);
            }
            return copiedStorageFiles;
        }

        /// <summary>
        /// Video and audio go to a player page without downloading. Any other file is downloaded
        /// into local storage and then launched.
        /// </summary>
        private async Task PlayOrLaunchAsync(BaseProviderUI providerUI, FileEntry2 someFile, TextBlock statusLabel, EventHandler<DownloadProgress> progressChanged)
        {
            if (someFile.IsVideo || someFile.IsAudio)
            {
                ShareFolder.App.SelectedProvider = providerUI.Provider;
                ShareFolder.App.SelectedVideo = someFile;
                view.NavigateTo(new Uri(ResourceStrings.GetString(14569), UriKind.Relative));
                return;
            }

            view.ShowLoading();
            loadStatus = LoadStatus.OpenningFile;
            statusLabel.Text = AppResources.OpenningFileText;
            try
            {
                TransferItem clipData = new TransferItem(ScanResult.None);
                clipData.FilesProvider = providerUI.Provider;
                clipData.Path = providerUI.Provider.GetAccountName();
                clipData.Files = new List<FileEntry2>() { someFile };

                fileCopier = new FileCopier(clipData.Files, providerUI.Provider, localStorage);
                fileCopier.Overwrite = ErrorLevel.Debug;
                fileCopier.StatusLabel = statusLabel;
                Progress<DownloadProgress> progress = new Progress<DownloadProgress>();
                progress.ProgressChanged += progressChanged;
                await fileCopier.DoWork(progress);
            }
            catch (Exception ex)
            {
                // On failure the loading indicator is hidden and nothing is launched.
                view.SetTitle(ex.Message);
                view.HideLoading();
                return;
            }

            view.HideLoading();

            // A cancelled download is not launched.
            if (fileCopier.IsCancelled)
                return;

            // Reads from the app's LocalFolder using the same resource prefix that
            // RefreshProvidersAsync set as localStorage.BasePath, which is where the copier wrote
            // the file.
            StorageFolder localFolder = ApplicationData.Current.LocalFolder;
            StorageFile launchFile = await localFolder.GetFileAsync(ResourceStrings.GetString(12441) + someFile.FileName);
            Launcher.LaunchFileAsync(launchFile);
        }

        public async Task SaveSelectedImagesAsync()
        {
            // Only checked entries marked IsImage are saved. With none, a title is shown and
            // nothing else happens.
            List<FileEntry2> selectedImages = GetCheckedFiles(view.GetSelectedProvider().Files).Where(item => item.IsImage == true).ToList();

            if (selectedImages.Count == 0)
            {
                view.SetTitle(AppResources.SelectImagesMsgText);
                return;
            }

            MediaLibrary mediaLibrary = new MediaLibrary();

            view.Close();
            BaseProviderUI providerUI = view.GetSelectedProvider();

            try
            {
                // The try surrounds the whole loop, so the first failing image stops the rest and
                // the error goes to the status.
                foreach (FileEntry2 fileItem in selectedImages)
                {
                    // A disconnected provider is read with OpenReadAsync in Read mode from Path
                    // plus separator plus FileName. A connected provider downloads the entry
                    // instead.
                    if (!providerUI.Provider.IsConnected)
                    {
                        using (Stream stream = await view.GetSelectedProvider().Provider.OpenReadAsync(fileItem.Path + ResourceStrings.GetString(1709) + fileItem.FileName, TransferMode.Read, null))
                        {
                            Picture uploadedImage = mediaLibrary.SavePicture(fileItem.FileName, stream);
                        }
                    }
                    else
                    {
                        using (Stream stream = await providerUI.Provider.DownloadAsync(fileItem, null, CancellationToken.None, true))
                        {
                            mediaLibrary.SavePicture(fileItem.FileName, stream);
                        }
                    }
                }
                view.SetStatus(AppResources.SuccesfullySavedText);
            }
            catch (Exception ex)
            {
                view.SetStatus(AppResources.ExceptionSavingMsgText + ex.Message);
            }
        }

        /// <summary>
        /// Uploads pictures from the device library to the selected provider. Every item is looked
        /// up in the album named by the first item.
        /// </summary>
        public async Task SavePicturesFromAlbumsAsync(List<AlbumItem> Items, TextBlock statusLabel, EventHandler<DownloadProgress> progressChanged, EventHandler<CopyProgressEventArgs> copyProgressChanged)
        {
            Stream sourceStream = null;
            PictureAlbum pictureAlbum = null;

            if (Items.Count == 0)
                return;

            using (MediaLibrary library = new MediaLibrary())
            {
                // Single throws before loading is shown if no album, or more than one, has that
                // name, and the exception leaves this method.
                pictureAlbum = library.RootPictureAlbum.Albums.Single(album => album.Name == Items[0].AlbumName);
            }

            view.ShowLoading();
            cancellationTokenSource = new CancellationTokenSource();
            loadStatus = LoadStatus.SavingFiles;
            Progress<DownloadProgress> progress = new Progress<DownloadProgress>();
            progress.ProgressChanged += progressChanged;
            BaseProviderUI providerUI = view.GetSelectedProvider();
            IStorageProvider provider = providerUI.Provider;
            // Counts only pictures that were saved. The event for each picture is queued before
            // that picture is saved, so it carries the count of pictures already saved when it
            // runs.
            int totalCopied = 0;
            string fileName = null;

            foreach (AlbumItem item in Items)
            {
                // Cancellation is checked before each picture is opened. Once it is set, the
                // remaining items are skipped.
                if (cancellationTokenSource.IsCancellationRequested)
                    break;

                Picture picture = pictureAlbum.Pictures.Single(albumPicture => albumPicture.Name == item.Name);
                Stream imageStream = picture.GetImage();
                fileName = Path.GetFileName(picture.Name);
                // A picture name with no extension gets a resource-supplied extension added.
                if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
                {
                    fileName += ResourceStrings.GetString(14602);
                }

                // Queued on the UI dispatcher. The lambda reads fileName and totalCopied when it
                // runs, not when it is queued.
                ShareFolder.App.RootFrame.Dispatcher.BeginInvoke(() =>
                {
                    statusLabel.Text = AppResources.SavingFileText + fileName;
                    copyProgressChanged(this, new CopyProgressEventArgs { TotalFiles = Items.Count, TotalCopied = totalCopied });
                });
                try
                {
                    // When the provider is not connected, the picture is written in 4096-byte
                    // chunks through OpenReadAsync in Write mode, using the item's date.
                    // Percentage is bytes written × 100 ÷ image length: 8192 of 20480 bytes gives
                    // 40.
                    if (!provider.IsConnected)
                    {
                        sourceStream = await provider.OpenReadAsync(provider.GetAccountName() + ResourceStrings.GetString(1709) + fileName, TransferMode.Write, item.Date);
                        byte[] buffer = new byte[4096];
                        long totalBytesRead = 0;
                        int bytesRead;
                        while ((bytesRead = imageStream.Read(buffer, 0, buffer.Length)) > 0 && !cancellationTokenSource.IsCancellationRequested)
                        {
                            await sourceStream.WriteAsync(buffer, 0, bytesRead);
                            totalBytesRead += bytesRead;
                            DownloadProgress progressArgs = new DownloadProgress();
                            progressArgs.ProgressPercentage = (int)(totalBytesRead * 100 / imageStream.Length);
                            ((IProgress<DownloadProgress>)progress).Report(progressArgs);
                        }
                        sourceStream.Dispose();
                        // A write stopped by cancellation leaves a partial file, which is deleted.
                        if (cancellationTokenSource.IsCancellationRequested)
                            await provider.DeleteAsync(provider.GetAccountName() + ResourceStrings.GetString(1709) + fileName);
                    }
                    else
                        await provider.UploadAsync(provider.GetAccountName(), fileName, imageStream, progress, cancellationTokenSource.Token, imageStream.Length);
                    totalCopied += 1;
                }
                catch (Exception ex)
                {
                    // A failed picture only sets the title. The loop moves on to the next item.
                    view.SetTitle(ex.Message);
                }
                finally
                {
                    // Both streams are closed whether or not the picture was saved.
                    imageStream.Dispose();
                    if (sourceStream != null)
                        sourceStream.Dispose();
                }
            }

            view.HideLoading();

            // Refreshes the selected provider so the saved pictures appear in its list.
            await RefreshCurrentProviderAsync();
        }
        #endregion
    }
}
