/*
 * Sets up isolated storage and handles the share page's app bar commands, handing the file work to
 * clipboardManager. Storage setup makes sure two directories exist. It connects a new
 * VfsShareProvider only when the first directory is created. If the second directory already
 * exists, it deletes the files in it that match a resource pattern. On navigation the page
 * registers for share requests and, if auto-load is off, reloads providers along one of two paths
 * chosen by a flag on App. The handlers check input or ask for confirmation before calling
 * clipboardManager.
 */
#pragma warning disable 0116

using System;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Notification;
using ShareFolder;
using ShareFolder.Resources;
using System.Text;

using Telerik.Windows.Controls;
using System.Windows.Controls;

using System.Xml.Serialization;
using System.IO;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using Microsoft.Phone.BackgroundAudio;
using System.Windows.Controls.Primitives;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;


namespace Connections
{
    public sealed partial class SharePage : PhoneApplicationPage, IProviderView
    {
        private async Task InitializeStorageAsync()
        {
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!storage.DirectoryExists(ResourceStrings.GetString(12394)))
                {
                    // The provider is connected only on this first-creation path, so later runs
                    // skip connecting here.
                    storage.CreateDirectory(ResourceStrings.GetString(12394));
                    VfsShareProvider provider = new VfsShareProvider();
                    await provider.ConnectAsync();
                }

                if (!storage.DirectoryExists(ResourceStrings.GetString(12415)))
                    storage.CreateDirectory(ResourceStrings.GetString(12415));
                else
                {
                    // GetFileNames returns bare names without the directory, so each name is
                    // joined to the resource 12441 prefix to build the path to delete.
                    foreach (string fileName in storage.GetFileNames(ResourceStrings.GetString(12424)))
                        storage.DeleteFile(ResourceStrings.GetString(12441) + fileName);
                }
            }
        }

        private async void pasteButton_Click(object sender, EventArgs e)
        {
            // Two handlers are passed: one gets per-file download progress and the other gets
            // overall copy progress.
            await clipboardManager.PasteFilesAsync(TitleText,
                new EventHandler<DownloadProgress>(OnPasteProgressChanged),
                new EventHandler<CopyProgressEventArgs>(OverallProgressChangedEvent));
        }

        /// <summary>
        /// Обработчик события навигации на страницу.
        /// </summary>
        /// <param name="e">Событие навигации.</param>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            shareManager = DataTransferManager.GetForCurrentView();
            shareManager.DataRequested += new TypedEventHandler<DataTransferManager,
                DataRequestedEventArgs>(this.OnDataRequested);
            base.OnNavigatedTo(e);

            if (!isAutoLoadEnabled)
            {
                if (App.NeedToReloadProviders)
                {
                    await clipboardManager.RefreshProvidersAsync();
                    // The selection handler is called with null event args to rebuild the current
                    // location view from the refreshed providers.
                    pivotLocation_SelectionChanged(LocationPivot, null);
                    // The flag is cleared only after the refresh, so later navigations take the
                    // plain reload path.
                    App.NeedToReloadProviders = false;
                }
                else
                    await clipboardManager.ReloadAllProvidersAsync();
            }
        }

        private async void createDirectoryButton_Click(object sender, EventArgs e)
        {
            // An empty name shows a message and returns with the footer still open, so the user
            // can type a name.
            if (PathTextBox.Text == "")
            {
                MessageBox.Show(AppResources.EnterDirectoryNameMsgText);
                return;
            }
            else
            {
                await clipboardManager.CreateFolderAsync(PathTextBox.Text);
            }

            // These steps run only after the folder is created: the footer is hidden and the pivot
            // and app bar come back.
            FooterGrid.Visibility = Visibility.Collapsed;
            LocationPivot.Visibility = Visibility.Visible;
            UpdateAppBar(true);
        }

        private async void refreshButton_Click(object sender, EventArgs e)
        {
            await clipboardManager.RefreshCurrentProviderAsync();
        }

        private async void MenuItem_Click(object sender, EventArgs e)
        {
            int count = clipboardManager.CountSelectedFiles();
            // With no selection there is nothing to delete, so no confirmation is shown.
            if (count == 0)
                return;
            else
            {
                if (MessageBox.Show(AppResources.DeleteFilesMsgText, AppResources.MsgBoxAtenttionTitleText, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    await clipboardManager.DeleteFilesAsync(TitleText);
                else
                    return;
            }
        }
    }
}
