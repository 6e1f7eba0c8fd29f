/*
 * Page actions that hand file work to clipboardManager: opening a file, renaming one, saving the
 * checked album items, refreshing the current provider, and downloading the selected provider's
 * files to share. Each action awaits the manager, passing TitleText and OnPasteProgressChanged
 * where progress is shown. Shared state includes contextFile, renamingFile and pendingShareFiles,
 * which PickAndShare fills before the system share UI opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;
using ShareFolder.Resources;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace Connections
{
    public sealed partial class SharePage : PhoneApplicationPage, IProviderView
    {
        private async void OpenContextFile()
        {
            await clipboardManager.OpenFileAsync(contextFile, TitleText, OnPasteProgressChanged);
        }

        private async void RenameFile()
        {
            // Only an exactly empty name is rejected; the rename is skipped and the layout and app
            // bar are left unchanged.
            if (NameTextBox.Text == "")
            {
                MessageBox.Show(AppResources.EnterNewFileNameMsgText);
                return;
            }
            await clipboardManager.RenameFileAsync(renamingFile, NameTextBox.Text);
            // These run only after the rename completes, so if RenameFileAsync throws, the layout
            // is not restored.
            SortGrid.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(3596);
            LocationPivot.Visibility = (Visibility)EmbeddedDataReader.ReadInt32(3600);
            UpdateAppBar(EmbeddedDataReader.ReadInt32(3604) != 0);
        }

        private async void SaveCheckedItems()
        {
            ObservableCollection<AlbumItem> items = (ObservableCollection<AlbumItem>)ProviderList.ItemsSource;
            // The share window's state is set before the checks, so it changes even when nothing
            // ends up being saved.
            ShareWindow.IsOpen = EmbeddedDataReader.ReadInt32(3624) != 0;
            if (items == null)
            {
                return;
            }
            IEnumerable<AlbumItem> checkedItems = items.Where(IsChecked);
            // With no checked items the manager is not called at all.
            if (checkedItems.Count() == 0)
            {
                return;
            }
            await clipboardManager.SavePicturesFromAlbumsAsync(checkedItems.ToList(), TitleText, OnPasteProgressChanged, OverallProgressChangedEvent);
        }

        private static bool IsChecked(AlbumItem item)
        {
            return item.Checked;
        }

        private async void Refresh()
        {
            await clipboardManager.RefreshCurrentProviderAsync();
        }

        /// <summary>
        /// The selected provider's current folder, ending with the separator so a name can follow.
        /// </summary>
        private string FullPath
        {
            get { return SelectedProvider().Provider.GetAccountName() + ResourceStrings.GetString(1709); }
        }

        private async void PickAndShare()
        {
            // A failed download is reported, and no files from an earlier share are left pending.
            try
            {
                pendingShareFiles = await clipboardManager.GetStorageFilesAsync(SelectedProvider(), TitleText, OnPasteProgressChanged);
            }
            catch (Exception ex)
            {
                pendingShareFiles = null;
                SetTitle(ex.Message);
            }
            // The share UI opens only when files were obtained, so a failed download never opens
            // it.
            if (pendingShareFiles != null)
            {
                DataTransferManager.ShowShareUI();
            }
        }

        private async void OnFileSelected(object sender, FileSelectedEventArgs e)
        {
            // Works like OpenContextFile but opens the file carried by the event instead of
            // contextFile.
            await clipboardManager.OpenFileAsync(e.SelectedFile, TitleText, OnPasteProgressChanged);
        }
    }
}
