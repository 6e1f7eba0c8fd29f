/*
 * Lists saved connections and, once one is chosen, browses its remote files through a
 * FileShareSession held in currentProvider. Picking a connection, by tapping it or through
 * OpenPathAsync with a GUID, sets curConnection. EnsureConnectedAsync then builds and connects the
 * session in SetConnection and fills the file list through RefreshAsync. Context menus on files
 * record menuedItem and raise rename, delete or open events, while menus on connections record
 * menuedConnection for pinning, editing or deleting. ClearView drops the session and shows the
 * connection view again.
 */
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Threading.Tasks;

using Telerik.Windows.Controls;
using ShareFolder.Resources;
using Connections;

namespace ShareFolder.UI.Providers
{
	public partial class FtpProviderUI : BaseProviderUI
	{
		/// <summary>
		/// Connection being opened. It must be set before EnsureConnectedAsync, and RefreshAsync
		/// reads its Details for the status line.
		/// </summary>
		ConnectionSettings2 curConnection;
		/// <summary>
		/// Set by mnuConnection_Openning and read by the pin, delete and edit handlers that follow
		/// it.
		/// </summary>
		ConnectionSettings2 menuedConnection;
		/// <summary>
		/// Set by RadContextMenu_Opening and passed on by the rename, delete and open menu
		/// handlers.
		/// </summary>
		FileEntry2 menuedItem;
		ObservableCollection<ConnectionSettings2> _connections;

		public FtpProviderUI()
		{
			InitializeComponent();
			
			this.FileListBox.ItemsSource = this.Files;
			
			// Connections must be loaded before ConnectionStore.Connections is read. The same
			// collection instance is later edited by mnuDelete_Click and saved back through
			// ConnectionStore.
			ConnectionStore.LoadConnections();
			this.Connections = ConnectionStore.Connections;
			this.ConnectionListBox.ItemsSource = this.Connections;

			this.FileListControl = this.FileListBox;
			this.Title = ResourceStrings.GetString(10711);
			this.ProviderName = ResourceStrings.GetString(10711);
			// Any nonzero embedded value counts as true.
			this.HasConnections = EmbeddedDataReader.ReadInt32(2268) != 0;
			this.AllowSharing = EmbeddedDataReader.ReadInt32(2272) != 0;
            
			this.RootGrid.Background = null;
		}

		public ObservableCollection<ConnectionSettings2> Connections
		{
			get
			{
				return _connections;
			}

			private set
			{
				_connections = value;
			}
		}

        /// <summary>
        /// If ListItemsAsync throws, RaiseReady is skipped and the exception propagates. When the
        /// call comes from SetConnection, that catch drops the session and reports failure.
        /// </summary>
        public override async Task RefreshAsync()
        {
            List<FileEntry2> items = null;
            RaiseWorking(new EventArgs());

            if (this.Provider != null)
            {
                string currentDirectory = this.currentProvider.GetAccountName();
                this.StatusText.Text = AppResources.ReadingText;

                items = await this.currentProvider.ListItemsAsync(this.Filter);

                // Joins the connection's Details, a separator string and the account name, with
                // one resource string in the name replaced by the separator. A null account name
                // adds nothing.
                this.StatusText.Text = curConnection.Details
                + ResourceStrings.GetString(1712)
                + (currentDirectory != null ?
                currentDirectory.Replace(ResourceStrings.GetString(1709), ResourceStrings.GetString(1712)) : "");

                // The directory count leaves out the entry whose name equals resource string 2067,
                // which RadContextMenu_Opening also blocks. For 3 files, 2 folders and that entry,
                // the counts are 3 and 2.
                FileStatsText.Text = string.Format(AppResources.StatsText,
                    items.Where(c => c.IsFile).Count(),
                    items.Where(c => c.IsDirectory && c.FileName != ResourceStrings.GetString(2067)).Count());

                this.CanOperate = true;
                SetFileList(items);
            }

            RaiseReady(new ClipboardClearEventArgs());
        }

        /// <summary>
        /// Loads nothing. It returns an already completed task whose bool comes from embedded data.
        /// </summary>
        public override Task LoadFilesAsync()
        {
            return Task.FromResult<bool>(EmbeddedDataReader.ReadInt32(2168) != 0);
        }

        private async void lstBoxMachine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, so a null item is
            // ignored.
            if (FileListBox.SelectedItem != null)
            {
                FileEntry2 selectedItem = FileListBox.SelectedItem as FileEntry2;

                if (selectedItem.IsDirectory)
                {
                    await OpenFolderAsync(selectedItem);
                }
                else
                {
                    RaiseOpening(new FileSelectedEventArgs() { SelectedFile = selectedItem });
                }
            }
        }

        /// <summary>
        /// Builds a new session from curConnection on each call, then connects and refreshes. Any
        /// failure along the way clears currentProvider and returns false.
        /// </summary>
        private async Task<bool> SetConnection() {
            try
            {
                currentProvider = new FileShareSession(curConnection.Host, curConnection.Port, curConnection.User, curConnection.Password);
                await currentProvider.ConnectAsync();
                await this.RefreshAsync();
            }
            catch (Exception ex)
            {
                // The message box appears only if currentProvider is set at this point. If the
                // FileShareSession constructor itself throws, the field still holds whatever it
                // held before.
                if (this.currentProvider != null)
                {
                    MessageBoxResult box = MessageBox.Show(ex.Message);
                }

                this.currentProvider = null;
                return false;
            }

            return true;
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            // The button sits inside the item template, so the enclosing list item is found to
            // reach the bound connection.
            App.ViewModel.SelectedFtpConnection = (ElementTreeHelper.FindVisualAncestor<RadDataBoundListBoxItem>(sender as DependencyObject, null)).AssociatedDataItem.Value as ConnectionSettings2;
            NavigateToPage(new Uri("/BasicProtocol/FtpConnectionDetails.xaml", UriKind.Relative), ResourceStrings.GetString(10435));
        }
       
		private void RadContextMenu_Opening(object sender, ContextMenuOpeningEventArgs e)
		{
			RadDataBoundListBoxItem r = e.FocusedElement as RadDataBoundListBoxItem;
			if (r == null)
			{
				e.Cancel = true;
				return;
			}

			menuedItem = r.DataContext as FileEntry2;
			// Cancelling still lets the Open item's visibility be set below.
			if ((menuedItem.FileName == ResourceStrings.GetString(2067)) || (menuedItem.IsMenuEnabled == false))
				e.Cancel = true;

            // Open is offered only for files.
            OpenMenuItem.Visibility = menuedItem.IsFile ? Visibility.Visible : Visibility.Collapsed;
        }

		private void mnuRenameRemote_Tapped(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
		{
            RaiseRenaming(new FileSelectedEventArgs() { SelectedFile = menuedItem });
        }

		private void mnuDeleteRemote_Tapped(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
		{
            RaiseDeleting(new FileSelectedEventArgs() { SelectedFile = menuedItem });
        }

		private void mnuOpenRemote_Tapped(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
		{
			RaiseOpening(new FileSelectedEventArgs() { SelectedFile = menuedItem });
		}

		/// <summary>
		/// Shows ProgressGrid and hides MessageGrid, the reverse of a successful
		/// EnsureConnectedAsync. It also blocks operations until a new connection is made.
		/// </summary>
		public override void ClearView()
		{
			this.ProgressGrid.Visibility = Visibility.Visible;
			this.MessageGrid.Visibility = Visibility.Collapsed;
            this.CanOperate = false;

            if (currentProvider != null)
			{
				try
				{
                    // The flush is started but not awaited, and the reference is released right
                    // after.
                    Task task = currentProvider.FlushCacheAsync();
				}
				catch (Exception)
				{
				}

                currentProvider = null;
			}

            // Only this Ready event asks for the clipboard to be cleared.
            RaiseReady(new ClipboardClearEventArgs() { ClearClipboard = true });
        }

		private void btnAddConnection_Click(object sender, RoutedEventArgs e)
		{
			// Unlike the edit and config handlers, this one passes no connection to the details
			// page.
			App.ViewModel.SelectedFtpConnection = null;
            NavigateToPage(new Uri("/BasicProtocol/FtpConnectionDetails.xaml", UriKind.Relative), ResourceStrings.GetString(10464));
		}

		public override async Task OpenPathAsync(object value, string key)
		{
			// Keys that do not match this resource string are ignored.
			if (key == ResourceStrings.GetString(12255))
			{
				string connectionGuid = value.ToString();
				// SingleOrDefault throws if two connections share the GUID. No match yields null,
				// which leads to the exception below.
				curConnection = this.Connections.SingleOrDefault(x => x.ConnectionGuid == connectionGuid);

				if (curConnection == null)
					throw new Exception(ResourceStrings.GetString(14070));

				await EnsureConnectedAsync();
			}
		}

		private async Task EnsureConnectedAsync()
		{
			RaiseWorking(new EventArgs());

			// On failure ProgressGrid stays visible, the same layout ClearView leaves.
			if (await SetConnection())
			{
				this.ProgressGrid.Visibility = Visibility.Collapsed;
				this.MessageGrid.Visibility = Visibility.Visible;
			}
			else
			{
				this.ProgressGrid.Visibility = Visibility.Visible;
				this.MessageGrid.Visibility = Visibility.Collapsed;
			}

			RaiseReady(new ClipboardClearEventArgs());
		}

		private async void lstConnections_ItemTap(object sender, Telerik.Windows.Controls.ListBoxItemTapEventArgs e)
		{
            if (ConnectionListBox.SelectedItem != null)
            {
                curConnection = ConnectionListBox.SelectedItem as ConnectionSettings2;
                await EnsureConnectedAsync();
            }
        }

        private void mnuConnection_Openning(object sender, Telerik.Windows.Controls.ContextMenuOpeningEventArgs e)
		{
			// The menu is cancelled when it opens over something other than a list item.
			RadDataBoundListBoxItem r = e.FocusedElement as RadDataBoundListBoxItem;
			if (r != null)
			{
				this.menuedConnection = r.DataContext as ConnectionSettings2;
			}
			else
			{
				e.Cancel = true;
				return;
			}
		}

		private void mnuPinToStart_Click(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
		{
            ConnectionSettings2 connection = menuedConnection;

            // Delete old tile
            ShellTile tileToDelete = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("?TypeName=" + this.ProviderName + "&ConnectionGuid=" + connection.ConnectionGuid));
			if (tileToDelete != null)
			{
				tileToDelete.Delete();
			}

			StandardTileData newTileData = new StandardTileData
			{
				BackBackgroundImage = null,
				BackgroundImage = new Uri("ApplicationIcon.png", UriKind.Relative),
				BackTitle = ResourceStrings.GetString(10711),
				Title = connection.Name,
				BackContent = connection.Name
			};

			// The query string contains the same substring searched above, so pinning a connection
			// again replaces its earlier tile instead of adding a second one.
			ShellTile.Create(new Uri("/BasicProtocol/FtpMainPage.xaml?TypeName=" + this.ProviderName + "&ConnectionGuid=" + connection.ConnectionGuid, UriKind.Relative), newTileData);
		}

		private void mnuDelete_Click(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
		{
            ConnectionSettings2 connection = menuedConnection;

            // The connection is removed and the store saved only when the user confirms with OK.
            if (MessageBox.Show(string.Format(AppResources.DeleteConnectionMsgText, connection.Name), AppResources.MsgBoxAtenttionTitleText, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                this.Connections.Remove(connection);
                ConnectionStore.SaveConnections();
            }
        }

        private void mnuEdit_Click(object sender, Telerik.Windows.Controls.ContextMenuItemSelectedEventArgs e)
		{
			// Edit and config both pass the chosen connection and open the same details page with
			// the same title string.
			App.ViewModel.SelectedFtpConnection = menuedConnection;
            NavigateToPage(new Uri("/BasicProtocol/FtpConnectionDetails.xaml", UriKind.Relative), ResourceStrings.GetString(10435));
		}
    }
}
