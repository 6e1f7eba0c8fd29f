/*
 * Browses the phone's storage through folders the user has picked and saved as locations. Tapping
 * a location or opening one by its GUID sets CurrentLocation, and ReloadAsync then calls
 * CheckAvailably, which builds a LocalFileStore for that folder, connects, and lists its items
 * through RefreshAsync. Thumbnails are loaded after each sort for the first files, and for the
 * visible files after a flick ends. The context menus store the tapped entry in SelectedFile or
 * SelectedLocation when they open, and each menu item handler acts on that stored value. New
 * locations come from the system folder picker, whose result arrives through ContractActivated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Windows.ApplicationModel.Activation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Telerik.Windows.Controls;
using Microsoft.Phone.Shell;
using Connections;
using ShareFolder.Business;
using ShareFolder.Resources;

namespace ShareFolder.UI.Providers
{
   public partial class PhoneProviderUI : BaseProviderUI
   {
      /// <summary>
      /// The location being browsed, set by a tap or by the OPEN command; RefreshAsync,
      /// CheckAvailably and file tile pinning read it without a null check.
      /// </summary>
      private FolderInfo CurrentLocation;
      /// <summary>
      /// Set when the location context menu opens; read by the pin and delete handlers.
      /// </summary>
      private FolderInfo SelectedLocation;
      /// <summary>
      /// Set when the file context menu opens; read by the rename, delete, open, email, pin and
      /// info handlers.
      /// </summary>
      private FileEntry2 SelectedFile;

      public PhoneProviderUI()
      {
         InitializeComponent();

         FileListBox.ItemsSource = Files;

         // Locations is the store's own collection, so adding or removing through it updates
         // ConnectionListBox, and SaveLocations then persists the change.
         LocationStore.LoadLocations();
         Locations = LocationStore.Locations;

         ConnectionListBox.ItemsSource = Locations;

         this.FileListControl = FileListBox;

         this.Title = "Phone";

         this.ProviderName = "Phone";

         this.HasConnections = Config.Default.UseLocationList;

         this.AllowSharing = Config.Default.EZShare;

         this.RootPanel.Background = null;

         // After each sort, thumbnails are loaded for the new first entries.
         this.AfterSort += new EventHandler(PhoneProviderUI_AfterSort);
      }

      public ObservableCollection<FolderInfo> Locations { get; private set; }

      private void PhoneProviderUI_AfterSort(object sender, EventArgs e)
      {
         // The task is not awaited, so thumbnails appear one by one after the handler returns;
         // with MaximumTumbnails = 20, only the first 20 sorted entries are looked up.
         Task a = LookupThumbnalils(Files.Take(Config.Default.MaximumTumbnails));
      }

      public override async Task RefreshAsync()
      {
         List<FileEntry2> files = null;

         RaiseWorking(new EventArgs());

         // With no provider only Working and Ready are raised, and the list and status texts are
         // left as they were.
         if (Provider != null)
         {
            var file = currentProvider.GetAccountName();

            StatusText.Text = AppResources.ReadingText;

            files = await currentProvider.ListItemsAsync(Filter);

            // Backslashes in the account name are padded for display, so a location "Pictures"
            // with name "a\b" shows "Pictures\a \ b".
            StatusText.Text = CurrentLocation.FolderName + @"\" + (file != null ? file.Replace(@"\", @" \ ") : "");
            // The ".." entry is left out of the folder count: 3 files plus 2 folders and ".."
            // report 3 and 2.
            StatsText.Text = string.Format(AppResources.StatsText
               , files.Where(i => i.IsFile).Count()
               , files.Where(i => i.IsDirectory && i.FileName != "..").Count());

            CanOperate = true;

            SetFileList(files);
         }

         RaiseReady(new ClipboardClearEventArgs());
      }

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      private async Task LookupThumbnalils(IEnumerable<FileEntry2> files)
      {
         // Items are handled one after another, each awaited, and entries that already have a
         // thumbnail are skipped.
         foreach (var item in files)
         {
            if ((item.IsImage || item.IsVideo) && item.Thumbnail == null)
            {
               // Check for file cached thumbnail
               try
               {
                  StorageFile file = await Provider.GetStorageFileAsync(item.Path + @"\" + item.FileName);

                  StorageItemThumbnail thumb = await file.GetThumbnailAsync(ThumbnailMode.PicturesView);

                  // The thumbnail stream is copied into memory and rewound so SetSource reads it
                  // from the start.
                  MemoryStream m = new MemoryStream();
                  thumb.GetInputStreamAt(0).AsStreamForRead().CopyTo(m);
                  m.Position = 0;

                  if (thumb != null)
                  {
                     BitmapImage thumbnail = new BitmapImage();
                     thumbnail.SetSource(m);
                     item.Thumbnail = thumbnail;
                  }
               }
               catch (Exception)
               {
                  // If failed cache thumbnail, or load direct from device image
                  BitmapImage thumbnail = new BitmapImage();
                  thumbnail.UriSource = new Uri(item.ImageSrc, UriKind.Absolute);
                  item.Thumbnail = thumbnail;
               }
            }
            else
            {
               // Entries other than images and videos also get their ImageSrc as the thumbnail,
               // once.
               if (item.Thumbnail == null)
               {
                  BitmapImage thumbnail = new BitmapImage();
                  thumbnail.UriSource = new Uri(item.ImageSrc, UriKind.Absolute);
                  item.Thumbnail = thumbnail;
               }
            }
         }
      }

      /// <summary>
      /// Nothing is loaded here; listing happens in RefreshAsync when a location is opened.
      /// </summary>
      public override Task LoadFilesAsync()
      {
         return Task.FromResult<bool>(true);
      }

      private async void lstBoxMachine_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         if (FileListBox.SelectedItem == null)
            return;

         var file = FileListBox.SelectedItem as FileEntry2;

         // Folders are navigated into, while files are passed on to whoever handles Opening.
         if (file.IsDirectory)
         {
            await OpenFolderAsync(file);
            return;
         }

         RaiseOpening(new FileSelectedEventArgs() { SelectedFile = file });
      }

      /// <summary>
      /// Builds a new store for CurrentLocation on each call, connects it and refreshes the list,
      /// returning true. On any exception a message is shown if currentProvider is non-null at that
      /// point, currentProvider is set to null, and false is returned.
      /// </summary>
      private async Task<bool> CheckAvailably()
      {
         try
         {
            currentProvider = new LocalFileStore(CurrentLocation.FolderPath);
            await currentProvider.ConnectAsync();

            await RefreshAsync();

            return true;
         }
         catch (Exception exp)
         {
            if (currentProvider != null)
            {
               MessageBoxResult r = MessageBox.Show(exp.Message);
            }
            currentProvider = null;
         }

         return false;
      }

      /// <summary>
      /// Flyout menu for local browsed files (not remote connections)
      /// </summary>
      private void RadContextMenu_Opening(object sender, ContextMenuOpeningEventArgs e)
      {
         // Only list items get the menu; taps elsewhere cancel it.
         RadDataBoundListBoxItem element = e.FocusedElement as RadDataBoundListBoxItem;
         if (element == null)
         {
            e.Cancel = true;
            return;
         }

         SelectedFile = element.DataContext as FileEntry2;

         // The parent entry ".." and entries with the menu disabled cancel the menu, though the
         // visibility lines below still run.
         if (SelectedFile.FileName == ".." || !SelectedFile.IsMenuEnabled)
         {
            e.Cancel = true;
         }

         // File-only items are shown for files and hidden for folders, and the info item follows
         // the same visibility.
         FileActionMenuItem.Visibility = FolderActionMenuItem.Visibility = SelectedFile.IsFile ? Visibility.Visible : Visibility.Collapsed;
         FileInfoMenuItem.Visibility = FileActionMenuItem.Visibility;
      }

      private void mnuRenameRemote_Tapped(object sender, ContextMenuItemSelectedEventArgs e)
      {
         RaiseRenaming(new FileSelectedEventArgs() { SelectedFile = SelectedFile });
      }

      private void mnuDeleteRemote_Tapped(object sender, ContextMenuItemSelectedEventArgs e)
      {
         RaiseDeleting(new FileSelectedEventArgs() { SelectedFile = SelectedFile });
      }

      private void mnuOpenRemote_Tapped(object sender, ContextMenuItemSelectedEventArgs e)
      {
         RaiseOpening(new FileSelectedEventArgs() { SelectedFile = SelectedFile });
      }

      #region Location Management

      public override void ClearView()
      {
         ContentPanel.Visibility = Visibility.Visible;
         PlaceholderPanel.Visibility = Visibility.Collapsed;

         CanOperate = true;

         // Unlike RefreshAsync and ReloadAsync, this Ready event asks for the clipboard to be
         // cleared.
         RaiseReady(new ClipboardClearEventArgs() { ClearClipboard = true });
      }

      /// <summary>
      /// Adds a new location to the locations list (uses a shared system folder picker)
      /// </summary>
      private void btnAddConnection_Click(object sender, System.Windows.RoutedEventArgs e)
      {
         var picker = new FolderPicker();

         picker.SuggestedStartLocation = PickerLocationId.ComputerFolder;

         // Pass through the callee context into the picker's ContinuationData
         picker.ContinuationData["Operation"] = "AddNewRepositoryPage";

         // The app is suspended while the picker is open and the chosen folder comes back through
         // ContractActivated, so the handler must be attached before the picker starts.
         PhoneApplicationService.Current.ContractActivated += Application_ContractActivated;

         picker.PickFolderAndContinue();
      }

      private void Application_ContractActivated(object sender, IActivatedEventArgs e)
      {
         FolderPickerContinuationEventArgs args = e as FolderPickerContinuationEventArgs;
         if (args != null)
         {
            //Acquire the folder selected by the user.
            StorageFolder folder = args.Folder;

            if (folder != null)
            {
               FolderInfo newLocation = new FolderInfo();
               newLocation.FolderPath = folder.Path;
               newLocation.FolderName = folder.Name;
               // The new GUID keys both the FutureAccessList entry and the saved location, and is
               // the id used by OPEN and the location tile URI.
               newLocation.FolderGuid = Guid.NewGuid().ToString();

               //Give this future-access right to the folderguid.
               Windows.Storage.AccessCache.StorageApplicationPermissions.FutureAccessList.AddOrReplace(newLocation.FolderGuid, folder);

               Locations.Add(newLocation);
               LocationStore.SaveLocations();
            }
         }

         // Detached whatever the activation was, so one pick runs this handler at most once.
         PhoneApplicationService.Current.ContractActivated -= Application_ContractActivated;
      }

      #endregion

      /// <summary>
      /// Opens a saved location by its id, or launches a file by its full path
      /// </summary>
      public override async Task OpenPathAsync(object parameter, string command)
      {
         // OPEN takes a location GUID; SingleOrDefault throws if two saved locations share that
         // GUID.
         if (command == "OPEN")
         {
            var folderGuid = parameter.ToString();

            CurrentLocation = Locations.SingleOrDefault(l => l.FolderGuid == folderGuid);

            if (CurrentLocation == null)
               throw new Exception("The location could not be found.");

            await ReloadAsync();
         }
         else if (command == "REMOTE")
         {
            var filePath = parameter.ToString();

            // A temporary store with no folder is made only to resolve the full path, and the
            // open location's store, if any, is put back after the launch.
            IStorageProvider openProvider = currentProvider;
            if (currentProvider == null)
               currentProvider = new LocalFileStore();

            var file = await Provider.GetStorageFileAsync(filePath);

            // The launch is not awaited, so the earlier store is put back without waiting for it.
            Windows.System.Launcher.LaunchFileAsync(file);

            currentProvider = openProvider;
         }
      }

      private async Task ReloadAsync()
      {
         RaiseWorking(new EventArgs());

         // The panel visibility chosen here is the reverse of ClearView's when the location opens.
         if (await CheckAvailably())
         {
            ContentPanel.Visibility = Visibility.Collapsed;
            PlaceholderPanel.Visibility = Visibility.Visible;
         }
         else
         {
            ContentPanel.Visibility = Visibility.Visible;
            PlaceholderPanel.Visibility = Visibility.Collapsed;
         }

         RaiseReady(new ClipboardClearEventArgs());
      }

      private async void lstConnections_ItemTap(object sender, ListBoxItemTapEventArgs e)
      {
         if (ConnectionListBox.SelectedItem == null)
            return;

         CurrentLocation = ConnectionListBox.SelectedItem as FolderInfo;

         await ReloadAsync();
      }

      private void mnuConnection_Openning(object sender, ContextMenuOpeningEventArgs e)
      {
         RadDataBoundListBoxItem element = e.FocusedElement as RadDataBoundListBoxItem;
         if (element != null)
         {
            SelectedLocation = element.DataContext as FolderInfo;

            return;
         }

         e.Cancel = true;
      }

      private void mnuPinToStart_Click(object sender, ContextMenuItemSelectedEventArgs e)
      {
         FolderInfo item = SelectedLocation;

         // Any tile already pinned for this location, e.g.
         // "/MainPage.xaml?Phone&Mode=ReturnHome&LocationGuid=<guid>", is deleted first, so
         // pinning again replaces it instead of adding a second one.
         var sec = (from i in ShellTile.ActiveTiles
                    where i.NavigationUri.ToString().Contains("/MainPage.xaml?" + ProviderName
                          + "&Mode=ReturnHome&LocationGuid="
                          + item.FolderGuid)
                    select i).FirstOrDefault();

         if (sec != null)
            sec.Delete();

         var tile = new StandardTileData
         {
            BackBackgroundImage = null,
            BackgroundImage = new Uri("Resources\\File\\folder.png", UriKind.Relative),
            BackTitle = "Phone",
            Title = item.FolderName,
            BackContent = item.FolderName
         };

         ShellTile.Create(new Uri("/MainPage.xaml?" + ProviderName
                          + "&Mode=ReturnHome&LocationGuid="
                          + item.FolderGuid, UriKind.Relative), tile);
      }

      /// <summary>
      /// Will delete selected location from  settings
      /// </summary>
      private void mnuDelete_Click(object sender, ContextMenuItemSelectedEventArgs e)
      {
         FolderInfo x = SelectedLocation;
         // Only on OK is the folder's access entry removed, then the location, and the list saved.
         if (MessageBox.Show(string.Format(AppResources.DeleteConnectionMsgText, x.FolderName), AppResources.MsgBoxAtenttionTitleText, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
         {
            //Remove the future-access right to the folderguid.
            Windows.Storage.AccessCache.StorageApplicationPermissions.FutureAccessList.Remove(x.FolderGuid);

            Locations.Remove(x);
            LocationStore.SaveLocations();
         }
      }

      private async void mnuEmail_Tapped(object sender, ContextMenuItemSelectedEventArgs e)
      {
         // The path is built as Path\FileName, as in the thumbnail lookup.
         var file = await Provider.GetStorageFileAsync(SelectedFile.Path + @"\" + SelectedFile.FileName);

         await EmailSender.ComposeEmailWithFile(file);
      }

      private void mnuPinToStartFile_Click(object sender, ContextMenuItemSelectedEventArgs e)
      {
         // A null Path gives just the file name; with FolderPath "D:\Music", Path "Rock" and
         // FileName "a.mp3" the result is "D:\Music\Rock\a.mp3", which is escaped into the tile
         // URI.
         var fileName = (SelectedFile.Path == null ? "" : SelectedFile.Path + @"\") + SelectedFile.FileName;
         fileName = CurrentLocation.FolderPath + @"\" + fileName;

         var location = new Uri("/MainPage.xaml?" + ProviderName +
            @"Shortcut&FileName="
            + Uri.EscapeDataString(fileName),
               UriKind.Relative);

         var tileData = new RadFlipTileData
         {
            VisualElement = new FileNameView
            {
               FileName = SelectedFile.FileName
            },
            IsTransparencySupported = Config.Default.TransparentTile
         };

         // Replaces an existing tile for the same file instead of adding a second one.
         var existing = LiveTileHelper.GetTile(location);
         if (existing != null)
            existing.Delete();

         LiveTileHelper.CreateTile(tileData, location, Config.Default.TileBackgroundImageBorder);
      }

      private async void mnuFileInfo_Tapped(object sender, ContextMenuItemSelectedEventArgs e)
      {
         // Reads size and date from storage, then fills a temporary FileEntry2 so the message
         // shows its Size and LastWriteTime members.
         var file = await currentProvider.GetStorageFileAsync(SelectedFile.Path + @"\" + SelectedFile.FileName);
         var item = await file.GetBasicPropertiesAsync();

         FileEntry2 f = new FileEntry2();
         f.FileName = SelectedFile.FileName;
         f.FileSize = (long)item.Size;
         f.LastWriteTime = item.ItemDate.LocalDateTime;

         string meg = string.Format(AppResources.ViewInfoMsgText
                                    , f.FileName
                                    , f.Size
                                    , f.LastWriteTime);
         MessageBoxResult r = MessageBox.Show(meg, AppResources.MsgBoxAtenttionTitleText
            , MessageBoxButton.OK);
      }

      /// <summary>
      /// Thumbnails are loaded only for the first files of the list.
      /// When the user stops scrolling, the thumbnails of the files
      /// visible on screen are loaded as well
      /// </summary>
      private void lstBoxMachine_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
      {
         // Only the change from flicking to stopped triggers a lookup; the task is not awaited.
         if (e.OldState == ScrollState.Flicking)
         {
            if (e.NewState == ScrollState.NotScrolling)
            {
               var item = FileListBox.ViewportItems;

               LookupThumbnalils(item.Select(p => (p.DataContext as FileEntry2)));
            }
         }
      }
   }
}
