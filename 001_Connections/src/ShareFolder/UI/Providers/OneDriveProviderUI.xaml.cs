/*
 * Shows a OneDrive folder listing inside the shared provider page. A sign-in session change
 * creates the OneDriveService, connects and calls RefreshAsync, which fills the path and count
 * texts and hands the listing to SetFileList; sign-out empties the list and turns operations off.
 * Thumbnails load lazily, for the first two screens after each sort and for the visible rows when
 * scrolling stops. Opening the context menu stores the long-pressed entry in selectedfile, and the
 * rename, delete, open and share handlers act on that entry.
 */
using Connections;
using Microsoft.Live;
using Microsoft.Live.Controls;
using Microsoft.Phone.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Windows.Storage.Streams;
using Microsoft.Phone.Info; 
using ShareFolder.Resources;
using System.IO;

namespace ShareFolder.UI.Providers
{
    /// <summary>
    /// classe pour gérer l'affichage de l'interface du onedriveprovider
    /// </summary>
    public partial class OneDriveProviderUI : BaseProviderUI
    {
        /// <summary>
        /// Entry under the most recently opened context menu, set in RadContextMenuLocal_Opening
        /// and read by every menu-item handler.
        /// </summary>
        private  FileEntry2 selectedfile;
        // The list's rows on one screen; thumbnails are fetched for two screens after a sort.
        private const int screenShowItemCount = 10;
        public OneDriveProviderUI()
        {
            this.InitializeComponent();

            FileListBox.ItemsSource = Files;
            // Lets the base class work with this page's list control.
            FileListControl = FileListBox;
            Title = ShareFolder.Resources.AppResources.appTitleOneDrive;
            AfterSort += PhoneProviderUI_AfterSort;
        }

        /// <summary>
        /// the event after sorting the list of files,here we verify the first elements haven't a thumbnails and we added them
        /// because the ItemList loadding and sorting method are differents.
        /// (sorting are faster than loadding)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PhoneProviderUI_AfterSort(object sender, EventArgs e)
        {
            // Not awaited, so sorting returns at once while the downloads go on. With 35 entries,
            // only the first 20 are checked.
            LoadItemThumbnailAsync(Files.Take(2 * screenShowItemCount).ToList());
        }

        /// <summary>
        /// pour initialiser les valeurs de l'interface
        /// </summary>
        /// <returns></returns>
        public override async Task RefreshAsync()
        {
            // Working is paired with Ready below, even when there is no provider and nothing is
            // loaded; when the listing throws, the caller raises Ready.
            RaiseWorking(new EventArgs());

            if (currentProvider != null)
            {
                PathText.Text = ShareFolder.Resources.AppResources.ReadingText;
                // The folder name is read only after the listing, so it names the folder that was
                // just listed.
                List<FileEntry2> List = await currentProvider.ListItemsAsync(Filter);
                PathText.Text = (currentProvider as OneDriveService).CurrentFolderName;

                if (string.IsNullOrEmpty(PathText.Text))
                {
                    PathText.Text = ShareFolder.Resources.AppResources.RootText;
                }

                // Files and folders are counted separately, and the back entry is not counted as a
                // folder. A listing with the back entry, 2 folders and 3 files gives 3 and 2.
                StatsText.Text = string.Format(ShareFolder.Resources.AppResources.StatsText, List.Where(f => f.IsFile).Count(), List.Where(f => f.IsDirectory && f.FileName != ShareFolder.Resources.AppResources.BackUplabel).Count());
                CanOperate = true;
                SetFileList(List);
            }

            RaiseReady(new ClipboardClearEventArgs());
        }


        public override Task LoadFilesAsync()
        {
            // No separate loading step; the bool result only tells whether a provider is set, and
            // callers see it only through the non-generic Task.
            return Task.FromResult(currentProvider != null);

        }

        /// <summary>
        /// OneDrive has no pinned paths to open, so any request is ignored.
        /// </summary>
        public override Task OpenPathAsync(object parameter, string command)
        {
            return Task.CompletedTask;
        }

        public override void ClearView()
        {
        }

        private async void btnSkyDrive_SessionChanged(object sender, LiveConnectSessionChangedEventArgs e)
        {
            if (e.Status == LiveConnectSessionStatus.Connected)
            {
                // Each connected session gets a new service that replaces the previous provider.
                currentProvider = new OneDriveService(e.Session);

                try
                {
                    await currentProvider.ConnectAsync();
                    // RefreshAsync has already raised Working. If connecting or listing throws,
                    // the catch below raises Ready, so the pair stays matched.
                    await RefreshAsync();
                }
                catch (Exception ex)
                {
                    // As for a folder that fails to open: the message, then Ready.
                    MessageBox.Show(ex.Message);
                    RaiseReady(new ClipboardClearEventArgs());
                }
            }
            else   //user was not authenticated
            {
                // Sign-out: the rows are emptied and the provider is dropped, so later refreshes
                // skip loading.
                this.Files.Clear();
                currentProvider = null;
                CanOperate = false;
                RaiseReady(new ClipboardClearEventArgs());
            }
        }

        private async void lstBoxMachine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared; nothing is opened then.
            if (FileListBox.SelectedItem != null)
            {
                object ItemSelected = FileListBox.SelectedItem;
                FileEntry2 selectedFile = ItemSelected as FileEntry2;
                await OpenFolderAsync(selectedFile);
            }
        }

        private void RadContextMenuLocal_Opening(object sender, ContextMenuOpeningEventArgs e)
        {
            RadDataBoundListBoxItem listboxItem = e.FocusedElement as RadDataBoundListBoxItem;
            // A press that is not on a row gets no menu.
            if (listboxItem == null)
            {
                e.Cancel = true;
                return;
            }

            selectedfile = listboxItem.DataContext as FileEntry2;

            // The back entry and entries whose IsMenuEnabled is false get no menu, although
            // selectedfile still holds them.
            if (selectedfile.FileName == AppResources.BackUplabel || !selectedfile.IsMenuEnabled)
                e.Cancel = true;
        }

        /// <summary>
        /// Méthode pour obtenir les thumbails pour les chargers à partir de OneDrive
        /// </summary>
        /// <param name="listObjects"></param>
        /// <returns></returns>
        private async Task LoadItemThumbnailAsync(IEnumerable<FileEntry2> listObjects)
        {
            foreach (FileEntry2 c in listObjects)
            {
                // Only images and videos without a thumbnail are downloaded. Entries that already
                // have one are skipped, so a sort followed by a scroll does not fetch them twice.
                // Downloads run one after another.
                if ((c.IsImage || c.IsVideo) && c.Thumbnail == null)
                {
                    try
                    {
                        // The thumbnail is addressed by the item Id plus the service's thumbnail
                        // suffix. The stream is disposed once the bitmap has read it.
                        using (Stream ImgThumb = await (Provider as OneDriveService).DownloadAsync(c.Id + OneDriveService.WebDavThumbSuffix.ToString(), null, CancellationToken.None, false))
                        {
                            var bitmapImage = new BitmapImage();
                            bitmapImage.SetSource(ImgThumb);
                            c.Thumbnail = bitmapImage;
                        }

                    }
                    catch (Exception e)
                    {
                        // Any download or decode failure falls back to the entry's own icon path.
                        var bitmapImage = new BitmapImage();
                        bitmapImage.UriSource = new Uri(c.ImageSrc, UriKind.RelativeOrAbsolute);

                        c.Thumbnail = bitmapImage;
                    }
                }
                else
                    if (c.Thumbnail == null)
                    {
                        var bitmapImage = new BitmapImage();
                        bitmapImage.UriSource = new Uri(c.ImageSrc, UriKind.RelativeOrAbsolute);

                        c.Thumbnail = bitmapImage;

                    }
            }
        }

        private void mnuRename_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            RaiseRenaming(new FileSelectedEventArgs() { SelectedFile = selectedfile });
        }

        private void mnuDeleteLocal_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            RaiseDeleting(new FileSelectedEventArgs() { SelectedFile = selectedfile });

        }

        private void mnuOpen_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            RaiseOpening(new FileSelectedEventArgs() { SelectedFile = selectedfile });
        }

        private async void mnuShareSky_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            string message = "";

            try
            {

                // The name returned by the service becomes the email body.
                message = await(currentProvider as OneDriveService).GetItemNameAsync(selectedfile.Id);


            }
            catch (Exception exc)
            {
                // On failure, message stays empty, so no email is composed.
                MessageBox.Show(exc.Message);

            }

            if(!string.IsNullOrEmpty(message))
            {
                 
                    new EmailComposeTask() { Body = message }.Show();
            }
        

        }

        private void lstBoxMachine_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            // Only the move from Scrolling to NotScrolling triggers loading, so no downloads start
            // while the list is still moving.
            if (e.OldState == Telerik.Windows.Controls.ScrollState.Scrolling)
            {
                if (e.NewState == Telerik.Windows.Controls.ScrollState.NotScrolling)
                {
                    var visibleItems = FileListBox.ViewportItems;
                    // Only the rows now in the viewport are passed; this call is not awaited
                    // either.
                    LoadItemThumbnailAsync(visibleItems.Select(f => f.DataContext as FileEntry2));
                }
            }
        }
    }
}
