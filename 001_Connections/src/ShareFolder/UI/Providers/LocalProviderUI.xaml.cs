/*
 * Browses a local virtual file share: it creates and connects a VfsShareProvider on demand, lists
 * its entries into the bound Files collection and updates the status and stats text. List
 * selection and context-menu choices either become events raised to listeners (opening, renaming,
 * deleting) or call platform actions directly: launching a file, saving a ringtone, pinning a tile
 * or composing an email. The context menu's Opening handler stores the chosen entry in
 * selectedFile, and every menu click handler reads it, so a menu must be opened before its items
 * act.
 */
using Connections;
using ShareFolder.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ShareFolder.UI.Providers
{
    public partial class LocalProviderUI : BaseProviderUI
    {
        /// <summary>
        /// Holds the entry the context menu was last opened on; set only by
        /// RadContextMenuLocal_Opening.
        /// </summary>
        private FileEntry2 selectedFile;

        public LocalProviderUI()
        {
            InitializeComponent();
            // SetFileList later fills this same Files collection, and FileListControl passes the
            // same list to the base class.
            this.FileListBox.ItemsSource = this.Files;
            this.FileListControl = this.FileListBox;
            // Sharing is allowed only when the embedded Int32 read at 1860 is nonzero.
            this.AllowSharing = EmbeddedDataReader.ReadInt32(1860) != 0;
            this.Title = "local";
        }

        async private System.Threading.Tasks.Task CreateProviderAsync()
        {
            // The new provider must finish connecting before ListItemsAsync or GetStorageFileAsync
            // are called on it.
            this.currentProvider = new VfsShareProvider();
            await this.currentProvider.ConnectAsync();
        }

        public async override System.Threading.Tasks.Task RefreshAsync()
        {
            List<FileEntry2> fileNews = null;
            // RaiseWorking here and RaiseReady at the end bracket the whole refresh for listeners.
            this.RaiseWorking(new EventArgs());
            if (this.Provider == null)
            {
                await this.CreateProviderAsync();
            }
            this.StatusText.Text = AppResources.ReadingText;
            fileNews = await this.currentProvider.ListItemsAsync(this.Filter);
            // The account name serves as the location label, falling back to the root text when it
            // is null or empty.
            this.StatusText.Text = this.currentProvider.GetAccountName();
            if (String.IsNullOrEmpty(this.StatusText.Text))
            {
                this.StatusText.Text = AppResources.RootText;
            }
            // Files and folders are counted separately and the ".." parent entry is left out of
            // folders; entries "..", "a" (folder) and "b.txt" give 1 file and 1 folder.
            this.StatsText.Text = String.Format(AppResources.StatsText, 
                fileNews.Where(s => s.IsFile).Count(), 
                fileNews.Where(s => s.IsDirectory && s.FileName != "..").Count());
            this.CanOperate = true;
            this.SetFileList(fileNews);
            this.RaiseReady(new ClipboardClearEventArgs());
        }

        public override System.Threading.Tasks.Task LoadFilesAsync()
        {
            // Loads nothing; returns an already completed task whose bool is whether the embedded
            // Int32 at 1792 is nonzero.
            return System.Threading.Tasks.Task.FromResult(EmbeddedDataReader.ReadInt32(1792) != 0);
        }

        async public override System.Threading.Tasks.Task OpenPathAsync(object selectedPath, string messageText)
        {
            // Only the "mnuFileOpen" message opens a file; any other message returns at once.
            if (messageText != "mnuFileOpen")
            {
                return;
            }
            string fileName = selectedPath.ToString();
            if (this.currentProvider == null)
            {
                await this.CreateProviderAsync();
            }
            try
            {
                // Resolves the path to a storage file and hands it to the system launcher, which
                // opens it in the app registered for its type.
                Windows.Storage.StorageFile documentsFile = await (this.currentProvider as VfsShareProvider).GetStorageFileAsync(fileName);
                await Windows.System.Launcher.LaunchFileAsync(documentsFile);
            }
            catch (Exception ex)
            {
                // Any failure while resolving or launching is shown as the file-not-found message.
                MessageBox.Show(AppResources.FileNotExistsMsgText);
            }
        }

        public override void ClearView()
        {
        }

        private void RadContextMenuLocal_Opening(object sender, ContextMenuOpeningEventArgs e)
        {
            // Opening over anything other than a list item cancels the menu.
            RadDataBoundListBoxItem item = e.FocusedElement as RadDataBoundListBoxItem;
            if (item == null)
            {
                e.Cancel = true;
                return;
            }
            this.selectedFile = item.DataContext as FileEntry2;
            // The ".." entry and entries with menus disabled cancel the menu.
            if (this.selectedFile.FileName == ".." || !this.selectedFile.IsMenuEnabled)
            {
                e.Cancel = true;
            }
            RadContextMenuItem emailMenu = this.EmailMenuItem;
            RadContextMenuItem deleteMenu = this.DeleteMenuItem;
            RadContextMenuItem renameMenu = this.RenameMenuItem;
            // Rename, email and delete show only for files; the ringtone item shows only for
            // audio.
            Visibility visibility = (this.selectedFile.IsFile ? Visibility.Visible : Visibility.Collapsed);
            renameMenu.Visibility = visibility;
            emailMenu.Visibility = deleteMenu.Visibility = visibility;
            this.SaveRingtoneMenuItem.Visibility = (this.selectedFile.IsAudio ? Visibility.Visible : Visibility.Collapsed);
        }

        private void mnuRename_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            this.RaiseRenaming(new FileSelectedEventArgs { SelectedFile = this.selectedFile });
        }

        private void mnuDeleteLocal_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            this.RaiseDeleting(new FileSelectedEventArgs { SelectedFile = this.selectedFile });
        }

        private void mnuSaveToGallery_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {

        }

        private void mnuSaveRingTone_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            try
            {
                Microsoft.Phone.Tasks.SaveRingtoneTask saveRingtoneTask = new Microsoft.Phone.Tasks.SaveRingtoneTask();
                // The full path is Path, a backslash and FileName, e.g. "Music\a.mp3".
                saveRingtoneTask.Source = (this.currentProvider as VfsShareProvider).GetFileUri(this.selectedFile.Path + @"\" + this.selectedFile.FileName, true);
                saveRingtoneTask.Completed += new EventHandler<Microsoft.Phone.Tasks.TaskEventArgs>(saveRingtoneChooser_Completed);
                saveRingtoneTask.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void saveRingtoneChooser_Completed(object sender, Microsoft.Phone.Tasks.TaskEventArgs e)
        {
            // OK and None each show a message; other results show nothing here, and any error is
            // shown as well.
            switch (e.TaskResult)
            {
                case Microsoft.Phone.Tasks.TaskResult.OK:
                    MessageBox.Show(AppResources.RingToneSavedText);
                    break;
                case Microsoft.Phone.Tasks.TaskResult.None:
                    MessageBox.Show(AppResources.RingToneNotSavedText);
                    break;
            }
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
        }

        private void mnuOpen_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            this.RaiseOpening(new FileSelectedEventArgs { SelectedFile = this.selectedFile });
        }

        private void mnuPinToStart_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            // The path prefix is dropped when Path is null, so Path "Music" with "a.mp3" gives
            // "Music\a.mp3", and a null Path gives "a.mp3".
            string fileName = (this.selectedFile.Path != null ? this.selectedFile.Path + @"\" : "") + this.selectedFile.FileName;
            // The tile links back to this page with a file query of ProviderName, a backslash and
            // the uppercased path, e.g. "file=<ProviderName>\MUSIC\A.MP3".
            Uri uri = new Uri("/UI/Providers/LocalProviderUI.xaml?" + "file=" + this.ProviderName + @"\" + fileName.ToUpper(), UriKind.Relative);
            RadFlipTileData tileData = new RadFlipTileData
            {
                VisualElement = new FileNameView { FileName = this.selectedFile.FileName },
                IsTransparencySupported = true
            };
            // An existing tile with the same URI is deleted first, so pinning again replaces the
            // tile rather than adding a second one.
            Microsoft.Phone.Shell.ShellTile tile = LiveTileHelper.GetTile(uri);
            if (tile != null)
            {
                tile.Delete();
            }
            LiveTileHelper.CreateTile(tileData, uri, true);
        }

        private async void lstBoxMachine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, such as after the list is cleared, is ignored.
            if (this.FileListBox.SelectedItem == null)
            {
                return;
            }
            FileEntry2 selectedItem = this.FileListBox.SelectedItem as FileEntry2;
            // Folders are browsed in place, while files are handed to listeners through the
            // opening event.
            if (selectedItem.IsDirectory)
            {
                await this.OpenFolderAsync(selectedItem);
            }
            else
            {
                this.RaiseOpening(new FileSelectedEventArgs { SelectedFile = selectedItem });
            }
        }

        private async void mnuEmail_Tapped(object sender, ContextMenuItemSelectedEventArgs e)
        {
            // Leading backslashes are trimmed from FileName so only one separator follows Path;
            // Path "Docs" with "\a.txt" gives "Docs\a.txt".
            Windows.Storage.StorageFile sourceFile = await this.Provider.GetStorageFileAsync(this.selectedFile.Path + @"\" + this.selectedFile.FileName.TrimStart(new char[] { '\\' }));
            await EmailSender.ComposeEmailWithFile(sourceFile);
        }
    }
}
