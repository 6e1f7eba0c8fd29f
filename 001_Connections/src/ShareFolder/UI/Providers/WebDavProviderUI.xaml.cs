/*
 * Shows the saved WebDav connections from ConnectionRegistry and, when one is tapped or opened
 * from a pinned Start tile, builds a RemoteFileService from its settings and lists that server's
 * files. Three fields track separate selections: the connection being browsed, the connection
 * under the connection context menu (pin, delete, edit), and the file under the file context menu.
 * File actions are not done here; they are raised as Opening, Renaming and Deleting events for the
 * host to handle. Adding or editing a connection sets App.ViewModel.SelectedWebDavConnection and
 * then navigates to WebDavConnectionConfigPage.
 */
using AdDuplex;
using Connections;
using Microsoft.Live.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ShareFolder.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;

namespace ShareFolder.UI.Providers
{
    public partial class WebDavProviderUI : BaseProviderUI {
        /// <summary>
        /// The connection being browsed. It is set by a tap or by OpenPathAsync before
        /// LoadSelectedConnection runs. EnsureProvider reads its host, port, SSL flag, user,
        /// password and path, and RefreshAsync shows its Details.
        /// </summary>
        private SslConnectionSettings selectedWebDavConnection;
        /// <summary>
        /// The connection under the connection context menu, set when that menu opens and used by
        /// pin, delete and edit.
        /// </summary>
        private SslConnectionSettings m_SelectedConnection;
        /// <summary>
        /// The file under the file context menu, set when that menu opens and passed on by rename,
        /// delete and open.
        /// </summary>
        private FileEntry2 selectedWebFile;
        private ObservableCollection<SslConnectionSettings> m_Connections;

        /// <summary>
        /// Binds the file list to Files and the connection list to the registry's collection. The
        /// registry is initialized first so that Connections is read after loading.
        /// </summary>
        public WebDavProviderUI() {
            InitializeComponent();
            this.fileListBox.ItemsSource = Files;
            ConnectionRegistry.Initialize();
            Connections = ConnectionRegistry.Connections;
            this.connectionListBox.ItemsSource = Connections;
            this.FileListControl = fileListBox;
            Title = "WebDav";
            ProviderName = "WebDav";
            HasConnections = true;
            AllowSharing = true;
            this.mainPanel.Background = null;
        }

        public ObservableCollection<SslConnectionSettings> Connections
        {
            get { return m_Connections; }
            private set { m_Connections = value; }
        }

        #region [ Override Methods ]

        /// <summary>
        /// Raises Working, lists items through the current service using Filter, updates the status
        /// and statistics text, then hands the list to SetFileList. Ready is raised with
        /// ClearClipboard false even when no listing happens.
        /// </summary>
        public override async Task RefreshAsync() {
            RaiseWorking(new EventArgs());

            if (Provider != null) {
                string currentPath = this.currentProvider.GetAccountName();

                this.statusText.Text = AppResources.ReadingText;

                List<FileEntry2> fileList = await this.currentProvider.ListItemsAsync(this.Filter);

                // The account name is split into lines at commas, so "a,b" shows as "a" and "b" on
                // separate lines under the connection details.
                this.statusText.Text = this.selectedWebDavConnection.Details + "\n" + (currentPath != null ? currentPath.Replace(",", "\n") : "");
                // Counts exclude the parent entry: two files and three directories, one of them
                // "..", show as 2 files and 2 directories.
                this.statsText.Text = string.Format(AppResources.StatsText, fileList.Where(f => f.IsFile).Count(), fileList.Where(f => f.IsDirectory && (f.FileName != "..")).Count());
                CanOperate = true;

                SetFileList(fileList);
            }
            RaiseReady(new ClipboardClearEventArgs {ClearClipboard = false});
        }

        /// <summary>
        /// Loads nothing. It returns a completed task whose result says whether PinnedUrl contains
        /// "WebDav".
        /// </summary>
        public override Task LoadFilesAsync() {
            return Task.FromResult<bool>(AppSettings.PinnedUrl.Contains(ProviderName));
        } 

        #endregion

        #region [ Event Handlers ]

        /// <summary>
        /// Directories are opened in place, while files are passed to the host through the Opening
        /// event.
        /// </summary>
        private async void lstBoxMachine_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (this.fileListBox.SelectedItem != null) {
                object selItem = this.fileListBox.SelectedItem;
                FileEntry2 selectedFile = selItem as FileEntry2;
                if (selectedFile.IsDirectory) {
                    await this.OpenFolderAsync(selectedFile);
                }
                else {
                    this.RaiseOpening(new FileSelectedEventArgs {SelectedFile = selectedFile});
                }
            }
        }

        /// <summary>
        /// Returns true only if the service was built and the first refresh finished. Any exception
        /// clears currentProvider and returns false. The message box appears only if
        /// currentProvider was non-null when the exception was thrown: for example, the constructor
        /// succeeded but the refresh failed, or an earlier service was still held.
        /// </summary>
        private async Task<bool> EnsureProvider() {
            try {
                this.currentProvider = new RemoteFileService(
                    selectedWebDavConnection.Host,
                    selectedWebDavConnection.Port,
                    selectedWebDavConnection.IsSSL,
                    selectedWebDavConnection.User,
                    selectedWebDavConnection.Password,
                    selectedWebDavConnection.Path);

                await this.RefreshAsync();
            }
            catch (Exception e) {
                if (this.currentProvider != null)
                    MessageBox.Show(e.Message);
                this.currentProvider = null;

                return false;
            }

            return true;
        }
       
        private void btnConfig_Click(object sender, RoutedEventArgs e) {
            // The button sits inside a list item, so the code walks up the visual tree to that
            // item and takes its bound data item as the connection to edit.
            App.ViewModel.SelectedWebDavConnection = (ElementTreeHelper.FindVisualAncestor<RadDataBoundListBoxItem>(sender as DependencyObject, null) as RadVirtualizingDataControlItem).AssociatedDataItem.Value as SslConnectionSettings;
            this.NavigateToPage(new Uri("/WebDavConnectionConfigPage.xaml", UriKind.Relative), "FromMainPage");
        }

        /// <summary>
        /// Cancels the menu when it opens outside a list item, on the ".." entry, or on an entry
        /// whose IsMenuEnabled is false. File-only items are shown only for files.
        /// </summary>
        private void RadContextMenu_Opening(object sender, ContextMenuOpeningEventArgs e) {
            RadDataBoundListBoxItem mnuItem = e.FocusedElement as RadDataBoundListBoxItem;
            
            if (mnuItem == null) {
                e.Cancel = true;
                return;
            }

            this.selectedWebFile = (mnuItem as FrameworkElement).DataContext as FileEntry2;

            if ((selectedWebFile.FileName == "..") || !selectedWebFile.IsMenuEnabled)
            {
                e.Cancel = true;
            }

            this.fileOnlyMenuItem.Visibility = this.selectedWebFile.IsFile ? Visibility.Visible : Visibility.Collapsed;
        }

        private void mnuRenameRemote_Tapped(object sender, ContextMenuItemSelectedEventArgs e) {
            RaiseRenaming(new FileSelectedEventArgs {
                SelectedFile = this.selectedWebFile
            });
        }

        private void mnuDeleteRemote_Tapped(object sender, ContextMenuItemSelectedEventArgs e) {
            RaiseDeleting(new FileSelectedEventArgs {
                SelectedFile = this.selectedWebFile
            });
        }

        private void mnuOpenRemote_Tapped(object sender, ContextMenuItemSelectedEventArgs e) {
            RaiseOpening(new FileSelectedEventArgs {
                SelectedFile = this.selectedWebFile
            });
        }

        /// <summary>
        /// Resets to the loading state: the progress grid is shown, operations are disabled, and
        /// the host is asked to clear the clipboard.
        /// </summary>
        public override void ClearView() {
            this.progressGrid.Visibility = Visibility.Visible;
            this.emptyGrid.Visibility = Visibility.Collapsed;
            this.CanOperate = false;
            this.RaiseReady(new ClipboardClearEventArgs {ClearClipboard = true});
        } 

        #endregion

        /// <summary>
        /// A null selection tells the config page there is no existing connection to edit.
        /// </summary>
        private void btnAddConnection_Click(object sender, RoutedEventArgs e) {
            App.ViewModel.SelectedWebDavConnection = null;
            this.NavigateToPage(new Uri("/WebDavConnectionConfigPage.xaml", UriKind.Relative), "FromMainPage");
        }

        #region ConnectionLoad 

        /// <summary>
        /// Acts only on "pinToStartPage", where the target's string form is a connection GUID. A
        /// missing GUID throws, and SingleOrDefault also throws if more than one connection has
        /// that GUID.
        /// </summary>
        public override async Task OpenPathAsync(object navigationTarget, string command) {
            if (command == "pinToStartPage") {
                string connectionGuid = navigationTarget.ToString();
                selectedWebDavConnection = Connections.SingleOrDefault(c => c.ConnectionGuid == connectionGuid);
                if (selectedWebDavConnection == null)
                    throw new Exception("Connection not found");
                await LoadSelectedConnection();
            }
        }

        /// <summary>
        /// Wraps EnsureProvider between Working and Ready. Success hides the progress grid and
        /// shows the empty grid; failure does the reverse.
        /// </summary>
        private async Task LoadSelectedConnection() {
            RaiseWorking(new EventArgs());
            if (await EnsureProvider()) {
                this.progressGrid.Visibility = Visibility.Collapsed;
                this.emptyGrid.Visibility = Visibility.Visible;
            }
            else {
                this.progressGrid.Visibility = Visibility.Visible;
                this.emptyGrid.Visibility = Visibility.Collapsed;
            }
            RaiseReady(new ClipboardClearEventArgs());
        }
        #endregion

        #region ConnectionsControl

        /// <summary>
        /// Only acts when the list has a selection, which becomes the connection to browse.
        /// </summary>
        private async void lstConnections_ItemTap(object sender, ListBoxItemTapEventArgs e) {
            if (this.connectionListBox.SelectedItem != null) {
                selectedWebDavConnection = this.connectionListBox.SelectedItem as SslConnectionSettings;
                await LoadSelectedConnection();
            }
        }

        /// <summary>
        /// Cancels the menu when it opens outside a list item; otherwise remembers that item's
        /// connection for the menu commands.
        /// </summary>
        private void mnuConnection_Openning(object sender, ContextMenuOpeningEventArgs e) {
            RadDataBoundListBoxItem mnuItem = e.FocusedElement as RadDataBoundListBoxItem;
            if (mnuItem == null) {
                e.Cancel = true;
                return;
            }
            this.m_SelectedConnection = (mnuItem as FrameworkElement).DataContext as SslConnectionSettings;
        }

        /// <summary>
        /// Pone la conexión seleccionada en la pantalla de inicio del teléfono
        /// </summary>
        private void mnuPinToStart_Click(object sender, ContextMenuItemSelectedEventArgs e) {
            //Busca si está incluida en el inicio
            ShellTile item = ShellTile.ActiveTiles.FirstOrDefault(tile => tile.NavigationUri.ToString().Contains("Provider=" + this.ProviderName + "&connectionGuid=" + this.m_SelectedConnection.ConnectionGuid));
            //Si está en el inicio, la remueve
            if (item != null) {
                // The search matches the same "Provider=…&connectionGuid=…" pair that the new
                // tile's URI carries, so an existing tile for this connection is removed and
                // replaced. This way the tile picks up the current name.
                item.Delete();
            }

            //Prepara los datos para actualizar el pinned
            StandardTileData data = new StandardTileData() {
                BackBackgroundImage = null,
                BackgroundImage = new Uri("/Assets/Images/pinedPage.png", UriKind.Relative),
                BackTitle = "WebDav",
                Title = this.m_SelectedConnection.Name,
                BackContent = this.m_SelectedConnection.Name
            };

            //y la incluye en la lista
            ShellTile.Create(new Uri(string.Format("/MainPage.xaml?IsTileLoad=True&Provider={0}&connectionGuid={1}", this.ProviderName, this.m_SelectedConnection.ConnectionGuid), UriKind.Relative), data);
        }

        private void mnuDelete_Click(object sender, ContextMenuItemSelectedEventArgs e) {
            // The connection is removed only after OK is pressed. The registry is then saved, so
            // the deletion persists and the bound list updates.
            if (MessageBox.Show(string.Format(AppResources.DeleteConnectionMsgText, this.m_SelectedConnection.Name), AppResources.MsgBoxAtenttionTitleText, MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
                bool result = Connections.Remove(this.m_SelectedConnection);
                ConnectionRegistry.SaveConnections();
            }
        }

        /// <summary>
        /// The config page receives the connection the menu was opened on as the one to edit.
        /// </summary>
        private void mnuEdit_Click(object sender, ContextMenuItemSelectedEventArgs e) {
            App.ViewModel.SelectedWebDavConnection = this.m_SelectedConnection;
            this.NavigateToPage(new Uri("/WebDavConnectionConfigPage.xaml", UriKind.Relative), "FromMainPage");
        }

        #endregion

       
    }
}
