/*
 * Runs a Windows Phone file page that lists files through provider views and rebuilds its
 * application bar for each mode: file commands, a confirm/cancel pair, or a lone cancel button.
 * Flags and visibility values are read from EmbeddedDataReader at fixed offsets, and icon paths
 * come from ResourceStrings. A FileTransferViewModel built with this page as its IProviderView
 * calls back through the explicit interface members, which route to UpdateAppBar,
 * ShowConfirmAppBar, ShowCancelAppBar and SetCheckMode. Creating a folder and renaming an entry
 * each set FooterGrid or SortGrid and LocationPivot visibility from read values and show a confirm
 * bar. Their cancel handlers set those visibilities again and restore the normal bar.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using ShareFolder.Resources;
using ShareFolder.UI;
using ShareFolder.UI.Providers;
using Telerik.Windows.Controls;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace Connections
{
    public sealed partial class SharePage : PhoneApplicationPage, IProviderView
    {
        #region Attributes

        /// <summary>
        /// Set once in the constructor from offset 820, where any nonzero value means true.
        /// </summary>
        private bool isAutoLoadEnabled;

        ObservableCollection<AlbumItem> displayedItems = new ObservableCollection<AlbumItem>();

        /// <summary>
        /// Copy of contextFile taken in mnuRename_Click, holding the entry being renamed while the
        /// rename box is open.
        /// </summary>
        FileEntry2 renamingFile;

        private bool showHiddenFiles;

        int pageIndex;

        PictureAlbum album;

        /// <summary>
        /// Entry the context menu acts on; mnuRename_Click reads it.
        /// </summary>
        FileEntry2 contextFile;

        /// <summary>
        /// Built in the constructor with this page as its view; the copy and cancel handlers
        /// delegate to it.
        /// </summary>
        private FileTransferViewModel clipboardManager;

        /// <summary>
        /// SetCheckMode walks this list, so with no provider views it changes nothing.
        /// </summary>
        List<BaseProviderUI> providerViews = new List<BaseProviderUI>();

        /// <summary>
        /// Six sort labels in name, date and extension order, each followed by its descending form;
        /// the constructor picks the initial one by index.
        /// </summary>
        List<string> providerNames = new List<string>()
        {
            AppResources.ByNameText, AppResources.ByNameDescText,        
            AppResources.ByDateText, AppResources.ByDateDescText,            
            AppResources.ByExtensionText, AppResources.ByExtensionDescText 
        };

        /// <summary>
        /// OnNavigatedFrom detaches OnDataRequested from this manager.
        /// </summary>
        private DataTransferManager shareManager;
        private IEnumerable<StorageFile> pendingShareFiles;

        internal Grid LayoutGrid;
        internal Grid ContentGrid;
        internal TextBlock TitleText;
        internal ProgressBar LoadingProgress;
        internal TextBlock StatusText;
        internal ProgressBar StatusProgress;
        internal Grid FooterGrid;
        internal TextBox PathTextBox;
        internal Grid SortGrid;
        internal TextBox NameTextBox;
        internal RadModalWindow SortWindow;
        internal RadDataBoundListBox SortList;
        internal RadModalWindow ShareWindow;
        internal RadListPicker ProviderPicker;
        internal RadDataBoundListBox ProviderList;
        internal Button PrimaryButton;
        internal Button SecondaryButton;
        internal Pivot LocationPivot;
        internal RadBusyIndicator BusyIndicator;
        internal ListBox lstSaveAlbums;
        internal Image pictureImage;
        internal CheckBox chkClearSharedDir;
        internal CheckBox chkConfigReadOnly;
        internal CheckBox chkConfigShowPhotoOnPhone;
        internal TextBox txtShareLogin;
        internal PasswordBox txtSharePassword;
        internal Slider shareFileLimit;
        internal ComboBox smbFileSizeCombobox;
        internal TextBox txtShareIP;
        internal CheckBox chkSetInternetState;

        private bool isBusy;

        #endregion

        #region Constructors
        /// <summary>
        /// The flags are read before InitializeComponent, but SortList is touched only after it,
        /// because the named controls exist only once the markup is loaded.
        /// </summary>
        public SharePage()
        {
            // Every flag read in this class follows the same rule: the stored integer counts as
            // true when it is not zero.
            isAutoLoadEnabled = EmbeddedDataReader.ReadInt32(820) != 0;
            showHiddenFiles = EmbeddedDataReader.ReadInt32(824) != 0;
            InitializeComponent();

            // Adding the item type to the Telerik InteractionEffectManager lets its tap effects
            // apply to RadDataBoundListBoxItem rows.
            Telerik.Windows.Controls.InteractionEffectManager.AllowedTypes.Add(typeof(RadDataBoundListBoxItem));

            clipboardManager = new FileTransferViewModel(this);

            SortList.ItemsSource = providerNames;
            // Selects by index into providerNames, so the stored value must lie in 0 to 5 or the
            // List indexer throws ArgumentOutOfRangeException.
            SortList.SelectedItem = providerNames[EmbeddedDataReader.ReadInt32(828)];

        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates the bar on first use, then clears it and rebuilds it from scratch on every call.
        /// With showFileCommands false, only Settings and About remain. While App.ShareOperation is
        /// set, Copy, Cut and the three file menu items are left out, but Paste and Refresh stay.
        /// </summary>
        public void UpdateAppBar(bool showFileCommands)
        {
            if (ApplicationBar == null)
                ApplicationBar = new ApplicationBar();

            AppBarUtil.ClearAppBar(ApplicationBar);
            if (showFileCommands)
            {
                if (ShareFolder.App.ShareOperation == null)
                {
                    AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1840), AppResources.AppBarCopyText, new EventHandler(btnCopy_Click));
                    AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1881), AppResources.AppBarCutText, new EventHandler(btnCut_Click));
                }
                AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1896), AppResources.AppBarPasteText, new EventHandler(pasteButton_Click));
                AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1939), AppResources.AppBarRefreshText, new EventHandler(refreshButton_Click));
                if (ShareFolder.App.ShareOperation == null)
                {
                    AppBarUtil.AddMenuItem(ApplicationBar, AppResources.AppBarMenuDeleteSelectedText, new EventHandler(MenuItem_Click));
                    AppBarUtil.AddMenuItem(ApplicationBar, AppResources.AppBarMenuLoadFromGalleryText, new EventHandler(mnuLoadFromGallery_Click));
                    AppBarUtil.AddMenuItem(ApplicationBar, AppResources.AppBarMenuSaveToLibraryText, new EventHandler(mnuSaveImageAudio_Click));
                }
            }
            AppBarUtil.AddMenuItem(ApplicationBar, AppResources.AppBarMenuSettingsText, new EventHandler(mnuSettings_Click));
            AppBarUtil.AddMenuItem(ApplicationBar, AppResources.AppBarMenuAboutText, new EventHandler(mnuAbout_Click));
        }

        /// <summary>
        /// Unlike UpdateAppBar, this does not create the bar, so UpdateAppBar must have run first.
        /// The handlers passed in become the only two buttons.
        /// </summary>
        public void ShowConfirmAppBar(EventHandler confirmHandler, EventHandler cancelHandler)
        {
            AppBarUtil.ClearAppBar(ApplicationBar);
            AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1980), ResourceStrings.GetString(2017), confirmHandler);
            AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1042), AppResources.AppBarCancelText, cancelHandler);
        }

        /// <summary>
        /// Replaces every command with a single cancel button bound to the given handler.
        /// </summary>
        public void ShowCancelAppBar(EventHandler cancelHandler)
        {
            AppBarUtil.ClearAppBar(ApplicationBar);
            AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1042), AppResources.AppBarCancelText, cancelHandler);
        }

        /// <summary>
        /// Gives every entry the same Checked value from offset 408. A null source is skipped.
        /// Every item is cast to FileEntry2, so any other item type throws InvalidCastException.
        /// </summary>
        private void SetItemsChecked(RadDataBoundListBox listBox)
        {
            if (listBox.ItemsSource == null)
                return;

            foreach (FileEntry2 fileEntry in listBox.ItemsSource)
                fileEntry.Checked = EmbeddedDataReader.ReadInt32(408) != 0;
        }
        /// <summary>
        /// Applies one check-mode flag, read from offset 412, to the file list of every registered
        /// provider view.
        /// </summary>
        public void SetCheckMode()
        {
            foreach (BaseProviderUI providerUI in providerViews)
                providerUI.FileListControl.IsCheckModeActive = EmbeddedDataReader.ReadInt32(412) != 0;
        }
        private void btnCopy_Click(object sender, EventArgs e)
        {
            // Passes the flag at offset 416 to the clipboard manager; cut is wired to its own
            // handler.
            clipboardManager.CopyToClipboard(EmbeddedDataReader.ReadInt32(416) != 0);
        }
        #endregion

        #region ThreadSafe

        /// <summary>
        /// Formats the copied and total counts into the status text. The bar moves only when
        /// TotalFiles is above the threshold at offset 420, which keeps the division away from a
        /// zero total when that threshold is not negative. Copied is multiplied by the value at 424
        /// before dividing by the total.
        /// </summary>
        private void OverallProgressChangedEvent(object sender, CopyProgressEventArgs args)
        {
            StatusText.Text = String.Format(AppResources.OverallProgressText, args.TotalCopied, args.TotalFiles);
            if (args.TotalFiles > EmbeddedDataReader.ReadInt32(420))
                StatusProgress.Value = args.TotalCopied * EmbeddedDataReader.ReadInt32(424) / args.TotalFiles;
        }
        #endregion

        #region Legacy

        private void OnPasteProgressChanged(object sender, DownloadProgress e)
        {
            // Mirrors the paste download percentage straight into the loading bar.
            LoadingProgress.Value = e.ProgressPercentage;
        }

        private void btnCancelPaste_Click(object sender, EventArgs e)
        {
            // Asks the clipboard manager to stop the running transfer.
            clipboardManager.CancelOperation();
        }
        #endregion

        #region Extras

        #region Load from gallery methods
        /// <summary>
        /// Event to raise when user press the "Add from gallery" button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuLoadFromGallery_Click(object sender, EventArgs e)
        {
            // When the selected provider cannot operate, the refusal text goes into the page title
            // and no picker is opened.
            if (!SelectedProvider().CanOperate)
            {
                SetTitle(ResourceStrings.GetString(2030));
                return;
            }

            // show pic albums in the listbox
            ShareWindow.IsOpen = EmbeddedDataReader.ReadInt32(432) != 0;
            // Clearing first stops names from earlier openings from piling up in the picker.
            ProviderPicker.Items.Clear();
            // The library is disposed when the block ends; only album name strings are kept.
            using (MediaLibrary library = new MediaLibrary())
            {
                PictureAlbumCollection albums = library.RootPictureAlbum.Albums;
                // Lists only the direct child albums of the root album, sorted by name through
                // GetAlbumName.
                foreach (PictureAlbum pictureAlbum in albums.OrderBy(GetAlbumName))
                {
                    ProviderPicker.Items.Add(pictureAlbum.Name);
                }
            }

        }
        #endregion

        /// <summary>
        /// Unregister the datatransfermanager's event handler, when switching views.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Detaching here stops the share manager from calling back into this page after it has
            // been left.
            shareManager.DataRequested -= OnDataRequested;
            base.OnNavigatedFrom(e);
        }
        #endregion

        #region Create Dir

        /// <summary>
        /// Event to raise when the user want to create a new directory
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddDirectory_Click(object sender, RoutedEventArgs e)
        {
            // The same CanOperate check as the gallery command, but here the refusal is shown in a
            // message box instead of the title.
            if (!SelectedProvider().CanOperate)
            {
                MessageBox.Show(ResourceStrings.GetString(2030));
                return;
            }

            FooterGrid.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(440);
            LocationPivot.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(444);

            ShowConfirmAppBar(new EventHandler(createDirectoryButton_Click), new EventHandler(btnCancelCreateDir_Click));
            // Clearing the box stops text from an earlier attempt from being submitted as the new
            // folder name.
            PathTextBox.Text = "";
            PathTextBox.Focus();
        }

        private void btnCancelCreateDir_Click(object sender, EventArgs e)
        {
            // show the ListBox
            FooterGrid.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(452);
            LocationPivot.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(456);

            // Rebuilds the normal bar with the file-command flag read from offset 460.
            UpdateAppBar(EmbeddedDataReader.ReadInt32(460) != 0);
        }
        #endregion

        #region Context Menus

        /// <summary>
        /// The confirm lambda ignores its sender and args and just calls RenameFile, which works on
        /// renamingFile. The box is pre-filled with the current name.
        /// </summary>
        private void ShowRenameBox(string name)
        {
            SortGrid.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(476);
            LocationPivot.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(480);


            ShowConfirmAppBar((sender, e) => RenameFile(), new EventHandler(btnCancelRename_Click));
            NameTextBox.Text = name;
            NameTextBox.Focus();
        }

        /// <summary>
        /// Method to raise when "Rename" Item is tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuRename_Click(object sender, ContextMenuItemSelectedEventArgs e)
        {
            // Copying contextFile keeps the renamed entry fixed even if contextFile changes while
            // the box is open.
            renamingFile = contextFile;
            ShowRenameBox(renamingFile.FileName);
        }

        private void btnCancelRename_Click(object sender, EventArgs e)
        {
            // show the ListBox
            SortGrid.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(484);
            LocationPivot.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(488);

            // Restores the normal bar with the flag at offset 492.
            UpdateAppBar(EmbeddedDataReader.ReadInt32(492) != 0);
        }
        #endregion

        /// <summary>
        /// Key selector that OrderBy uses to sort albums by name.
        /// </summary>
        private static string GetAlbumName(PictureAlbum pictureAlbum)
        {
            return pictureAlbum.Name;
        }

        #region IProviderView

        /// <summary>
        /// Despite the name, only rebuilds the app bar, showing or hiding the file commands.
        /// </summary>
        void IProviderView.SetBusy(bool showFileCommands)
        {
            UpdateAppBar(showFileCommands);
        }

        /// <summary>
        /// Lets the transfer view model install its own confirm and cancel handlers on the bar.
        /// </summary>
        void IProviderView.AttachHandlers(EventHandler confirmHandler, EventHandler cancelHandler)
        {
            ShowConfirmAppBar(confirmHandler, cancelHandler);
        }

        /// <summary>
        /// Leaves the view model's cancel handler as the only bar button.
        /// </summary>
        void IProviderView.DetachHandler(EventHandler cancelHandler)
        {
            ShowCancelAppBar(cancelHandler);
        }

        void IProviderView.ClearItems()
        {
            // Resets check mode on every provider list; it does not remove any items.
            SetCheckMode();
        }
        #endregion
    }
}
