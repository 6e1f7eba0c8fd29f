/*
 * Event handlers and view callbacks for a page that browses file providers, pages through phone
 * picture albums and saves or shares pictures. Provider controls report back through Working,
 * Ready, Openning, Renaming and Deleting events and through the callback methods, which toggle the
 * busy indicator, the loading panel and the application bar. Picture browsing keeps album,
 * pageIndex and displayedItems in step: choosing an album resets them, and each data request from
 * the list appends the next page. Rename and context-menu handlers store the chosen entry in the
 * renamingFile and contextFile fields for later steps to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ShareFolder.UI;
using System.IO.IsolatedStorage;
using System.IO;
using SMBLib;
using ShareFolder.Cache;
using ShareFolder.Infrastructure;
using ShareFolder.Resources;
using ShareFolder.Classes;
using ShareFolder.UI.Providers;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Media.PhoneExtensions;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ShareFolder.UI.Converters;
using Telerik.Windows.Controls;
//Telerik
using ShareFolder.UI.Storage;
using Microsoft.Phone.Tasks;
using ShareFolder;
using ShareFolder.UI.Home;
using ShareFolder.UI.Menus;

namespace Connections
{
    public sealed partial class SharePage : PhoneApplicationPage, IProviderView
    {
		/// <summary>
		/// Acts only when the selected provider allows operations and its list selection is a
		/// FileEntry2; the entry is kept in renamingFile and its current name is put in the text
		/// box, shown and focused for editing.
		/// </summary>
		private async void btnRename_Click(object sender, EventArgs e)
		{
			if (this.SelectedProvider().CanOperate)
			{
				FileEntry2 itemSelected = this.SelectedProvider().FileListControl.SelectedItem as FileEntry2;
				if (itemSelected != null)
				{
					this.renamingFile = itemSelected;
					this.NameTextBox.Text = itemSelected.FileName;
					this.SortGrid.Visibility = System.Windows.Visibility.Visible;
					this.NameTextBox.Focus();
				}
			}
		}
		private void mnuRemoteOptions_Opened(object sender, RoutedEventArgs e)
		{
			ContextMenu menu = sender as ContextMenu;
			FileEntry2 item = (menu as FrameworkElement).DataContext as FileEntry2;
			// The "." entry gets no context menu, so the menu is closed as soon as it opens.
			if (item.FileName == ".")
				menu.IsOpen = false;
		}
		//Checked mode or not
		private void SetCheckMode(bool p_Value){
			// Turns check mode on whatever p_Value is; with p_Value true only non-directory
			// entries are checked, with false every entry is checked.
			RadDataBoundListBox listBox = this.SelectedProvider().FileListControl;
			listBox.IsCheckModeActive = true;
			if (listBox.ItemsSource != null)
			{
				foreach (FileEntry2 item in listBox.ItemsSource)
				{
					if (!p_Value || (p_Value && !item.IsDirectory))
						item.Checked = true;
				}
			}
		}
        private void btnCut_Click(object sender, EventArgs e)
        {
			// Passing true to CopyToClipboard is what distinguishes a cut from a copy.
			this.clipboardManager.CopyToClipboard(true);
		}
        private void FillPicturesCollection(int p_MaxItem)
        {
            // No album has been chosen yet, so there is nothing to page through.
            if (album == null)
                return;


            // Pictures are ordered newest first, and pageIndex counts those already shown, so each
            // call appends the next p_MaxItem of them. With 40 pictures and pages of 15, pageIndex
            // goes 0, 15, 30, 40.
            List<AlbumItem> itemsToAdd = album.Pictures.Cast<Microsoft.Xna.Framework.Media.Picture>()
                                                                 .OrderByDescending(p => p.Date)
                                                                 .Select(p => new AlbumItem(){ Name = p.Name, Thumbnail = p.GetThumbnail()})
                                                                 .Skip(pageIndex)
                                                                 .Take(p_MaxItem)
                                                                 .ToList();
            
            int nbpictures = 0;
            foreach (AlbumItem p in itemsToAdd)
            {
                displayedItems.Add(p);
                nbpictures += 1;
            }

            // An empty page means the album is exhausted; turning data virtualization off stops
            // the list asking for more, while a non-empty page moves pageIndex on.
            if (nbpictures == 0)
                this.ProviderList.DataVirtualizationMode = DataVirtualizationMode.None;
            else
                pageIndex += nbpictures;
        }
        private void cmbAlbum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            if (e.AddedItems[0] == null)
                return;

            string selectedItem = e.AddedItems[0].ToString();

            using (MediaLibrary library = new MediaLibrary())
            {
                // The album is matched on the selection's ToString; no match leaves album null,
                // which makes FillPicturesCollection return at once, and two albums with the same
                // name make SingleOrDefault throw.
                album = library.RootPictureAlbum.Albums.SingleOrDefault(p => p.Name == selectedItem);

                //fill the grid with picture
                pageIndex = 0;

                displayedItems.Clear();

                // Switching virtualization back to Manual lets the emptied list request data
                // again, which reaches FillPicturesCollection through lstPictures_DataRequested.
                this.ProviderList.DataVirtualizationMode = DataVirtualizationMode.Manual;
            }
        }

		private async void btnSaveImages_Click(object sender, RoutedEventArgs e)
		{
			//Select album
			if (ProviderPicker.SelectedItem == null)
			{
				MessageBox.Show(AppResources.PlaceHolderAlbums);
				return;
			}

			//Ensure that one file has been selected before asking where to save
			if (ProviderList.SelectedItems.Count == 0)
				return;

			//Get where saving picture
			List<string> collAlbums = new List<string>();

			// The camera roll is always offered first; the cloud target is added only when the
			// stored session type is Sky and its status setting is true.
			collAlbums.Add(AppResources.MenuOption_SaveToLocalMedia);

			if (UserSettings.GetSetting<AccountType>(SettingsConstants.USERSETTINGSESSION) == AccountType.Sky && UserSettings.GetSetting<bool>(SettingsConstants.SkyStatus) == true)
			{
				collAlbums.Add(AppResources.MenuOption_SaveTosky);
			}

			//Show pending message and disable application
			this.ContentGrid.Visibility = System.Windows.Visibility.Visible;
			this.TitleText.Text = AppResources.LoadingMessage;
			this.IsEnabled = false;

			try
			{
				using (MediaLibrary library = new MediaLibrary())
				{
					// lstSaveAlbums.SelectedIndex is read against the list built above; any
					// exception in the branches below ends in the catch and shows the save error
					// instead of the success message.
					if (collAlbums[lstSaveAlbums.SelectedIndex] == AppResources.MenuOption_SaveToLocalMedia)
					{
						WriteableBitmap bitmap = this.pictureImage.Source as WriteableBitmap;
						using (MemoryStream imageStream = new MemoryStream())
						{
							bitmap.SaveJpeg(imageStream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
							// SaveJpeg leaves the stream positioned at its end, so it is rewound
							// before the library reads it.
							imageStream.Seek(0, SeekOrigin.Begin);
							library.SavePictureToCameraRoll(this.ProviderList.SelectedItem + ".jpg", imageStream);
						}
					}
					else if (collAlbums[lstSaveAlbums.SelectedIndex] == AppResources.MenuOption_SaveTosky)
					{
						// The cloud client's base address is set from the saved setting before
						// every upload.
						CloudContext _skydrive = IoCContainer.Resolve<CloudContext>();
						_skydrive.BaseUri = new Uri(UserSettings.GetSetting<string>(SettingsConstants.SkyURI), UriKind.RelativeOrAbsolute);

						await _skydrive.Client.StreamUploadAsync(this.ProviderList.SelectedItem + ".jpg", this.pictureImage.Source as WriteableBitmap);

					}
					else
					{
						// Uploads the bitmap into the current folder as the selected name plus
						// ".jpg", then refreshes the listing and closes the save window before the
						// result is checked.
						bool saved = await TransfertManager.Copy(new UploadTransfert { DestinationFile = this.FullPath + this.ProviderList.SelectedItem + ".jpg"}, this.pictureImage.Source as WriteableBitmap);
						this.Refresh();
						ShareWindow.IsOpen = false;
						// A failed upload goes to the error message below.
						if (!saved)
							throw new IOException();
					}
				}

				//Save success message
				MessageBox.Show(AppResources.ImageSaved, string.Empty, MessageBoxButton.OK);

			}
			catch
			{
				MessageBox.Show(AppResources.ImageSavedError, string.Empty, MessageBoxButton.OK);
			}
			finally
			{
				//Enable application and hide pending message 
				this.ContentGrid.Visibility = System.Windows.Visibility.Collapsed;
				// Runs on success and on failure alike, so the page is never left disabled behind
				// the pending message.
				this.IsEnabled = true;
				this.TitleText.Text = string.Empty;
			}
		}
		private void btnCancelSaveImages_Click(object sender, RoutedEventArgs e)
		{
			// Closes the save window opened by mnuSaveImageAudio_Click without saving anything.
			this.ShareWindow.IsOpen = false;
		}
		#region Callback
		public void Close()
		{
			//Show pending message
			this.BusyIndicator.IsRunning = true;
			// Marks the page busy: the indicator starts spinning while the page and application
			// bar stay available. ProviderUI_Working calls this.
			this.IsEnabled = true;
			if (ApplicationBar != null)
				ApplicationBar.IsVisible = true;
		}
		public void SetStatus(string message)
		{
			//Hide the control
			this.IsEnabled = true;
			// Ends the busy state started by Close; a null or empty message only stops the
			// indicator and shows nothing.
			this.BusyIndicator.IsRunning = false;
			if (ApplicationBar != null)
				ApplicationBar.IsVisible = true;

			//Show message
			if (!string.IsNullOrEmpty(message))
				MessageBox.Show(message);
		}
		#endregion
		private void mnuSettings_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Main/MainPage.xaml", UriKind.Relative));
        }


		private async void mnuSaveImageAudio_Click(object sender, EventArgs e)
		{
			ShareWindow.IsOpen = true;
		}
        private void lstPictures_DataRequested(object sender, EventArgs e)
        {
            // Each request from the list adds up to 15 more pictures.
            this.FillPicturesCollection(15);
        }
		private void RadContextMenuSky_Opening(object sender, ContextMenuOpeningEventArgs e)
		{
			RadDataBoundListBoxItem item = e.FocusedElement as RadDataBoundListBoxItem;
			// The focused entry is kept in contextFile; the "." entry cancels the menu.
			contextFile = item.DataContext as FileEntry2;

			if (contextFile.FileName == ".")
				e.Cancel = true;
		}

		private void RadContextMenuLocal_Opening(object sender, ContextMenuOpeningEventArgs e)
		{
			RadDataBoundListBoxItem item = e.FocusedElement as RadDataBoundListBoxItem;
			contextFile = item.DataContext as FileEntry2;

			if (contextFile.FileName == ".")
				e.Cancel = true;
		}
		private void RadContextMenuRemote_Opening(object sender, ContextMenuOpeningEventArgs e)
        {
			RadDataBoundListBoxItem item = e.FocusedElement as RadDataBoundListBoxItem;
			contextFile = item.DataContext as FileEntry2;

			// Remote entries also cancel the menu when their IsMenuEnabled flag is false.
			if (contextFile.FileName == "." || !contextFile.IsMenuEnabled)
				e.Cancel = true;
        }

		private void btnSort_Click(object sender, RoutedEventArgs e)
		{
            // providerNames is indexed by the integer value of the provider's current sort type,
            // so the list opens with that entry selected.
            SortList.SelectedItem = providerNames[(int)SelectedProvider().GetSortType()];
            SortWindow.IsOpen = true;
		}

		private void btnConnections_Click(object sender, RoutedEventArgs e)
		{	
			// Clears the provider's view and shows the StartUpView child of the selected panel,
			// which returns to the connection list.
			SelectedProvider().ClearView();
			this.FindSelectedPanel().Children[(int)ViewID.StartUpView].Visibility = System.Windows.Visibility.Visible;
		}

		private void btnSelectAll_Click(object sender, RoutedEventArgs e)
		{
			SetCheckMode(true);
		}

		private void btnSelectNone_Click(object sender, RoutedEventArgs e)
		{
			// Check mode is turned off before SetItemsChecked is applied to the list.
			RadDataBoundListBox listBox = this.SelectedProvider().FileListControl;
			listBox.IsCheckModeActive = false;
			SetItemsChecked(listBox);
		}

		private async void btnShare_Click(object sender, RoutedEventArgs e)
		{
			//Show pending message and disable application
			this.ContentGrid.Visibility = System.Windows.Visibility.Visible;
			this.TitleText.Text = AppResources.LoadingMessage;
			this.IsEnabled = false;

			//Create and save the sharing
            ShareInformation m_ShareOption = new ShareInformation();

            m_ShareOption.ClearDir = chkClearSharedDir.IsChecked;
            m_ShareOption.ConfigReadOnly = chkConfigReadOnly.IsChecked;
            m_ShareOption.ConfigShowPhotoOnPhone = chkConfigShowPhotoOnPhone.IsChecked;
            m_ShareOption.Cred = new System.Net.NetworkCredential(txtShareLogin.Text, txtSharePassword.Password,"");
            // The size limit is converted to kilobytes from the entered value and the unit chosen
            // by index in the combo box, then cut to an int.
            m_ShareOption.FileSizeLimit = (int)ConvertFileSize.ConvertToKByteSize(shareFileLimit.Value, smbFileSizeCombobox.SelectedIndex);
            m_ShareOption.IP = txtShareIP.Text;
            m_ShareOption.SetInternetState = chkSetInternetState.IsChecked;

            try
            {
                // A failure is shown through SetTitle, which is a message box; the restore steps
                // after the try run whether the share succeeds or throws.
                await m_ShareOption.ApplyShareAsync();
            }
            catch (Exception ex)
            {
                this.SetTitle(ex.Message);
            }
			
            //Redisplay the application
			this.ContentGrid.Visibility = System.Windows.Visibility.Collapsed;
			this.IsEnabled = true;
			this.TitleText.Text = string.Empty;

		}

		#region Callback
		public void SetTitle(string message)
		{
			MessageBox.Show(message);
		}

		public void ShowLoading()
		{
			// Both progress bars are reset to zero so that ProviderUI_Openning, which waits for
			// StatusProgress to be zero, stays blocked only until new progress is reported.
			this.LoadingProgress.Value = 0;
			this.StatusProgress.Value = 0;
			this.TitleText.Text = ResourceStrings.GetString(2124);
			this.StatusText.Text = "";
			this.ContentGrid.Visibility = System.Windows.Visibility.Visible;
			this.LocationPivot.Visibility = System.Windows.Visibility.Collapsed;
			// Idle detection is turned off so the phone does not lock during a long transfer;
			// HideLoading turns it back on.
			PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
			// While loading, the application bar offers only a cancel button wired to
			// btnCancelPaste_Click.
			this.ShowCancelAppBar(btnCancelPaste_Click);
		}

		public void HideLoading()
		{
			this.ContentGrid.Visibility = System.Windows.Visibility.Collapsed;
			this.LocationPivot.Visibility = System.Windows.Visibility.Visible;
			this.LoadingProgress.Value = 0;
			PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
			this.UpdateAppBar(true);
		}

		public void NavigateTo(Uri uri)
		{
			this.NavigationService.Navigate(uri);
		}

		public void ShowMessage(string message)
		{
			this.BusyIndicator.Content = message;
		}

		public void SetEnabled(bool value)
		{
			if (ApplicationBar != null)
				ApplicationBar.IsVisible = value;
			else if (value)
				this.UpdateAppBar(true);
			// The same value is also stored in showHiddenFiles.
			showHiddenFiles = value;
		}
		#endregion

		private void SmbProviderUI_Renaming(object sender, FileSelectedEventArgs e)
		{
			MessageBoxResult result = MessageBox.Show(e.SelectedFile.FileName);
		}

		private void ProviderUI_Working(object sender, EventArgs e)
		{
			this.Close();
		}
		
		private void ProviderUI_Ready(object sender, ClipboardClearEventArgs e)
		{
			// Passing null stops the busy indicator without showing a message.
			this.SetStatus(null);
			if (this.ApplicationBar != null)
			{
				// The application bar is rebuilt only when more than two provider views exist and
				// the provider reporting ready is the one selected.
				if (this.providerViews.Count > 2)
				{
                    BaseProviderUI selectedUI = SelectedProvider();
					if (selectedUI == sender)
					{
						ActivateAplicationBar(selectedUI);
					}
				}
			}
			if (e.ClearClipboard)
			{
				// Providers ask for the clipboard to be cleared, for example after a paste,
				// through the event arguments.
				clipboardManager.ClipBoard = null;
			}
		}

		private void ActivateAplicationBar(BaseProviderUI p_CurrentProvider)
		{
			bool provide = p_CurrentProvider.CanOperate;
			StackPanel list = FindSelectedPanel();
			this.UpdateAppBar(provide);
			if (!provide)
			{
				// When the provider cannot operate, the panel children from index 1 are hidden, or
				// from index 2 when the provider has connections, so the first one or two stay
				// visible.
				int index = p_CurrentProvider.HasConnections ? 2 : 1;
				for (; index < list.Children.Count; index += 1)
				{
					list.Children[index].Visibility = System.Windows.Visibility.Collapsed;
				}
			}
			else
			{
				if (list != null)
				{
					// When the provider can operate, every child from index 1 on is shown again;
					// child 0 is left as it is.
					for (int index = 1; index < list.Children.Count; index += 1)
					{
						list.Children[index].Visibility = System.Windows.Visibility.Visible;
					}
				}
			}
		}
		/// <summary>
		/// When the progressing bar is visible, you can't decide to reset the index
		/// </summary>
		private async void ProviderUI_Openning(object sender, FileSelectedEventArgs e)
		{
			// Polls every 500 ms until the loading bar is hidden and the status progress is back
			// at zero, then waits a further 500 ms before switching views.
			while (this.LoadingProgress.Visibility == System.Windows.Visibility.Visible)
			{
				await Task.Delay(500);
			}

			while (this.StatusProgress.Value != 0)
			{
				await Task.Delay(500);
			}

			await Task.Delay(500);

			// Only the LayoutGrid child whose position equals the event's SelectedIndex stays
			// visible; an index outside the range hides every child.
			for (int i = 0; i < LayoutGrid.Children.Count; i++)
			{
				var child = LayoutGrid.Children[i];
				if (i == e.SelectedIndex)
				{
					child.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					child.Visibility = System.Windows.Visibility.Collapsed;
				}
			}
		}
		private void ProviderUI_Renaming(object sender, FileSelectedEventArgs e)
		{
			// The entry is kept in renamingFile so the rename box can later act on it.
			renamingFile = e.SelectedFile;
			ShowRenameBox(renamingFile.FileName);
		}

		private async void ProviderUI_Deleting(object sender, FileSelectedEventArgs e)
		{
			MessageBoxResult result = MessageBox.Show("when deleting a picture, it will generate an exception in your console, don't worry , that is the normal behaviour", "", MessageBoxButton.OKCancel);
			if (result == MessageBoxResult.OK)
			{
				var provider = e.Provider as BaseProviderUI;
				// The provider call gets the file type and the entry's name; a non-empty
				// ErrorMessage in the result is shown, otherwise the page is refreshed.
				var asyncErr = await provider.SwitchToAsync(FileType.File, e.SelectedFile.FileName);
				if (!string.IsNullOrEmpty(asyncErr.ErrorMessage))
				{
					MessageBox.Show(asyncErr.ErrorMessage);
				}
				else
				{
					Refresh();
				}
			}
		}

		public int GetSelectedIndex()
		{
			// The provider index is the pivot's selected index.
			return LocationPivot.SelectedIndex;
		}
	}
}
