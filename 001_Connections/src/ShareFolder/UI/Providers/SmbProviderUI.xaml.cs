/*
 * Code-behind for a page that lists saved remote connections, opens one through a
 * RemoteFileService2 built from its host, user and password, and shows that remote folder's
 * entries. Choosing a connection, by tap or by OpenPathAsync, sets activeConnection and runs
 * Connect, then InternalRemote, then RefreshAsync. RefreshAsync fills the file list and status
 * texts from the provider held in currentProvider. Context menus first store the long-pressed item
 * in selectedFile or selectedConnection, and the menu item handlers then act on that stored item.
 * Most flags, visibility values and enum values are read as integers from EmbeddedDataReader,
 * where a nonzero value means true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;
using Connections;
using Microsoft.Phone.Shell;
using ShareFolder.Resources;

namespace ShareFolder.UI.Providers
{
    public partial class SmbProviderUI : BaseProviderUI
    {
        /// <summary>
        /// Connection whose host and credentials InternalRemote uses. It is set before every
        /// Connect call, and RefreshAsync reads its Host for the status line.
        /// </summary>
        ConnectionSettings activeConnection;
        /// <summary>
        /// Connection under the last opened connection context menu, used by the pin, delete and
        /// edit handlers.
        /// </summary>
        ConnectionSettings selectedConnection;
        /// <summary>
        /// File entry under the last opened file context menu. The rename, delete and open handlers
        /// raise their events with this entry.
        /// </summary>
        FileEntry2 selectedFile;
        string service;
        public string Service { get { return service; } set { service = value; } }

        ObservableCollection<ConnectionSettings> connections;
        public ObservableCollection<ConnectionSettings> Connections { get { return connections; } private set { connections = value; } }

        public SmbProviderUI()
        {
            InitializeComponent();


            this.FileListBox.ItemsSource = Files;
            // Connections are loaded before the collection is read on the next line and bound to
            // the list.
            ServiceConnectionStore.LoadConnections();
            Connections = ServiceConnectionStore.Connections;
            this.ConnectionListBox.ItemsSource = Connections;
            FileListControl = this.FileListBox;
            this.Title = ResourceStrings.GetString(10640);
            this.ProviderName = ResourceStrings.GetString(10657);
            // Both flags come from embedded integers, where any nonzero value gives true.
            this.HasConnections = EmbeddedDataReader.ReadInt32(2156) != 0;
            this.AllowSharing = EmbeddedDataReader.ReadInt32(2160) != 0;
            this.LayoutRoot.Background = null;
        }

        /// <summary>
        /// Raises Working, lists the provider's items through Filter, updates the status and count
        /// texts and the list, then raises Ready. If ListItemsAsync throws, Ready is not raised
        /// here, and the exception reaches the caller.
        /// </summary>
        public override async Task RefreshAsync()
        {
            List<FileEntry2> files = null;
            this.RaiseWorking(new EventArgs());
            if (Provider != null)
            {
                this.StatusText.Text = AppResources.ReadingText;
                files = await currentProvider.ListItemsAsync(Filter);
                // Reads activeConnection.Host, so a connection must be chosen before this runs.
                this.StatusText.Text = string.Format("{0}{1}{2}{3}", ResourceStrings.GetString(11594), this.activeConnection.Host, ResourceStrings.GetString(1709), currentProvider.GetAccountName());
                // Directory count leaves out the entry whose name equals resource 2067. For
                // example, 3 files plus 4 directories, one of them that entry, show as 3 and 3.
                this.StatsText.Text = String.Format(AppResources.StatsText, files.Where(f => f.IsFile).Count(), files.Where(f => f.IsDirectory && f.FileName != ResourceStrings.GetString(2067)).Count());
                // The empty-account test gives 1 for an empty name and 0 otherwise. CanOperate is
                // true only when that value equals the embedded integer.
                CanOperate = (String.IsNullOrEmpty(currentProvider.GetAccountName()) ? 1 : 0) == EmbeddedDataReader.ReadInt32(8508);
                this.SetFileList(files);

            }
            this.RaiseReady(new ClipboardClearEventArgs());
        }

        /// <summary>
        /// Flushes the provider's cache and then reconnects. Nothing is listed here; RefreshAsync
        /// does that.
        /// </summary>
        public override async Task LoadFilesAsync()
        {
            if (currentProvider != null)
            {
                await (currentProvider as RemoteFileService2).FlushCacheAsync();
                await currentProvider.ConnectAsync();
            }
        }

        private async void lstBoxMachine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection also raises this event, so a null selection is skipped.
            if (FileListBox.SelectedItem != null)
            {
                var selectedItem = FileListBox.SelectedItem;
                var item = selectedItem as FileEntry2;
                if (item.IsDirectory)
                {
                    await this.OpenFolderAsync(item);
                }
                else
                {
                    this.RaiseOpening(new FileSelectedEventArgs() { SelectedFile = item });
                }
            }
        }

        /// <summary>
        /// Replaces currentProvider with a new service for activeConnection, connects and
        /// refreshes. The boolean it returns on either path comes from embedded data, and Connect
        /// uses it to decide whether to switch the panels.
        /// </summary>
        private async Task<bool> InternalRemote()
        {
            try
            {
                currentProvider = new RemoteFileService2(activeConnection.Host, activeConnection.User, activeConnection.Password);
                await currentProvider.ConnectAsync();
                // When the connection names a service, an entry with that name is passed to
                // RemoveItem before the refresh.
                if (!string.IsNullOrEmpty(activeConnection.Service))
                {
                    currentProvider.RemoveItem(new FileEntry2() { FileName = activeConnection.Service });
                }
                await this.RefreshAsync();
                return EmbeddedDataReader.ReadInt32(8616) != 0;
            }
            catch (Exception ex)
            {
                // The message shows only when the service object was built, meaning the failure
                // came during connect or refresh. The provider is then dropped, so later refreshes
                // do nothing.
                if (currentProvider != null)
                {
                    MessageBoxResult r = MessageBox.Show(ex.Message);
                }
                currentProvider = null;
                return EmbeddedDataReader.ReadInt32(8612) != 0;
            }

        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as DependencyObject;
            // Walks up the visual tree from the tapped button to its row, so the row's bound
            // ConnectionSettings is edited instead of the list's selection.
            var listItem = Telerik.Windows.Controls.ElementTreeHelper.FindVisualAncestor<Telerik.Windows.Controls.RadDataBoundListBoxItem>(button);
            var listvItem = ((RadVirtualizingDataControlItem)listItem);
            ConnectionSettings itemToEdit = listvItem.AssociatedDataItem.Value as ConnectionSettings;
            App.ViewModel.SelectedConnection = itemToEdit;
            this.NavigateToPage(new Uri(ResourceStrings.GetString(10394), (UriKind)EmbeddedDataReader.ReadInt32(2068)), ResourceStrings.GetString(10435));
        }

        private void RadContextMenu_Opening(object sender, Telerik.Windows.Controls.ContextMenuOpeningEventArgs e)
        {
            var item = e.FocusedElement as RadDataBoundListBoxItem;
            if (item == null)
            {
                // Pressing outside any row sets Cancel from embedded data.
                e.Cancel = EmbeddedDataReader.ReadInt32(2072) != 0;
            }
            else
            {
                var selectedItem = item.DataContext;
                selectedFile = selectedItem as FileEntry2;
                // The entry named by resource 2067 and entries with IsMenuEnabled false set Cancel
                // from embedded data.
                if (selectedFile.FileName == ResourceStrings.GetString(2067) || selectedFile.IsMenuEnabled == false)
                {
                    e.Cancel = EmbeddedDataReader.ReadInt32(2076) != 0;
                }
                {
                    // The block runs for every focused row. It picks the Open item's visibility
                    // from one of two embedded integers, depending on IsFile.
                    this.MenuOpenItem.Visibility = (System.Windows.Visibility)(selectedFile.IsFile ? EmbeddedDataReader.ReadInt32(2084) : EmbeddedDataReader.ReadInt32(2080));
                }
            }
        }

        private void mnuRenameRemote_Tapped(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
        {
            this.RaiseRenaming(new FileSelectedEventArgs() { SelectedFile = selectedFile });
        }


        private void mnuDeleteRemote_Tapped(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
        {
            this.RaiseDeleting(new FileSelectedEventArgs() { SelectedFile = selectedFile });
        }

        private void mnuOpenRemote_Tapped(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
        {
            this.RaiseOpening(new FileSelectedEventArgs() { SelectedFile = selectedFile });
        }

        /// <summary>
        /// Resets the panels and CanOperate, drops the provider and raises Ready with the clipboard
        /// flag.
        /// </summary>
        public override void ClearView()
        {
            this.EmptyStatePanel.Visibility = (System.Windows.Visibility)EmbeddedDataReader.ReadInt32(2088);
            this.ProgressPanel.Visibility = (System.Windows.Visibility)EmbeddedDataReader.ReadInt32(2092);
            CanOperate = EmbeddedDataReader.ReadInt32(2096) != 0;
            if (currentProvider != null)
            {
                try
                {
                    // The flush task is started but not awaited. The try covers only exceptions
                    // thrown before the task returns.
                    var o = currentProvider.FlushCacheAsync();
                }
                catch (Exception e) { ;}
                currentProvider = null;
            }
            this.RaiseReady(new ClipboardClearEventArgs() { ClearClipboard = EmbeddedDataReader.ReadInt32(2100) != 0 });

        }

        private void btnAddConnection_Click(object sender, RoutedEventArgs e)
        {
            // Clearing SelectedConnection before going to the same page as Edit, with a different
            // second argument, marks a new entry.
            App.ViewModel.SelectedConnection = null;
            this.NavigateToPage(new Uri(ResourceStrings.GetString(10394), (UriKind)EmbeddedDataReader.ReadInt32(2104)), ResourceStrings.GetString(10464));
        }

        /// <summary>
        /// Acts only for the navigation key from resource 12255. The target's string form is
        /// matched against ConnectionGuid, and no match throws.
        /// </summary>
        public override async Task OpenPathAsync(object navigationTarget, string navigationKey)
        {
            if (navigationKey == ResourceStrings.GetString(12255))
            {
                var connectionId = navigationTarget.ToString();
                // SingleOrDefault also throws if two stored connections share a GUID.
                activeConnection = (this.Connections.SingleOrDefault(h => h.ConnectionGuid == connectionId));
                if (activeConnection == null)
                {
                    throw new Exception(ResourceStrings.GetString(14070));
                }
                await this.Connect();
            }
        }

        /// <summary>
        /// Wraps InternalRemote in Working and Ready events. RefreshAsync raises its own pair
        /// inside this one.
        /// </summary>
        private async Task Connect()
        {
            this.RaiseWorking(new EventArgs());
            if (await this.InternalRemote())
            {
                // Panels switch only when InternalRemote returned true.
                this.EmptyStatePanel.Visibility = (System.Windows.Visibility)EmbeddedDataReader.ReadInt32(8676);
                this.ProgressPanel.Visibility = (System.Windows.Visibility)EmbeddedDataReader.ReadInt32(8680);
            }
            this.RaiseReady(new ClipboardClearEventArgs());
        }

        private async void lstConnections_ItemTap(object sender, Telerik.Windows.Controls.ListBoxItemTapEventArgs e)
        {
            if (this.ConnectionListBox.SelectedItem == null) return;
            activeConnection = this.ConnectionListBox.SelectedItem as ConnectionSettings;
            await this.Connect();
        }

        private void mnuConnection_Openning(object sender, Telerik.Windows.Controls.ContextMenuOpeningEventArgs e)
        {
            var item = e.FocusedElement as RadDataBoundListBoxItem;
            if (item == null)
            {
                e.Cancel = EmbeddedDataReader.ReadInt32(2120) != 0;
            }
            else
            {
                var selectedItem = item.DataContext;
                selectedConnection = selectedItem as ConnectionSettings;
            }
        }

        private void mnuPinToStart_Click(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
        {
            // Looks for an existing tile whose URI contains the built prefix, provider name and
            // connection GUID, and deletes the first match before creating the new tile.
            ShellTile existingTile = ShellTile.ActiveTiles.FirstOrDefault(tile => tile.NavigationUri.ToString().Contains(ResourceStrings.GetString(13955) + ProviderName + ResourceStrings.GetString(9919) + selectedConnection.ConnectionGuid));
            if (existingTile != null)
            {
                existingTile.Delete();
            }
            StandardTileData StandardTileData = new StandardTileData
            {
                BackBackgroundImage = null,
                BackgroundImage = new Uri(ResourceStrings.GetString(9877), (UriKind)EmbeddedDataReader.ReadInt32(2124)),
                BackTitle = ResourceStrings.GetString(10491),
                Title = selectedConnection.Name,
                BackContent = selectedConnection.Name,
            };
            // The tile's own URI starts with resource 9201 rather than 13955 and ends with the
            // connection GUID.
            ShellTile.Create(new Uri(ResourceStrings.GetString(9201) + ProviderName + ResourceStrings.GetString(9919) + selectedConnection.ConnectionGuid, (UriKind)EmbeddedDataReader.ReadInt32(2128)), StandardTileData);

        }

        private void mnuDelete_Click(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(string.Format(AppResources.DeleteConnectionMsgText,
            this.selectedConnection.Name),
            AppResources.MsgBoxAtenttionTitleText, (MessageBoxButton)EmbeddedDataReader.ReadInt32(2132));
            // The button result is compared as an integer with an embedded value. Only a match
            // removes the connection and saves the store.
            if ((int)result == EmbeddedDataReader.ReadInt32(2136))
            {
                var removed = Connections.Remove(this.selectedConnection);
                ServiceConnectionStore.SaveConnections();
            }
        }

        private void mnuEdit_Click(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
        {
            App.ViewModel.SelectedConnection = selectedConnection;
            this.NavigateToPage(new Uri(ResourceStrings.GetString(10394), (UriKind)EmbeddedDataReader.ReadInt32(2140)), ResourceStrings.GetString(10435));
        }
    }
}
