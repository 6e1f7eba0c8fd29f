/*
 * When Start is pressed, this page connects a local storage service and a share provider, lists
 * the local root, and hands that list to a FileCopier in cut mode to transfer the files to the
 * share. Progress reports from the copier drive the page's progress bar through OnProgressChanged.
 * Idle detection is turned off for the transfer and turned back on in both the success and error
 * paths. If the local listing is empty afterwards, the Shared/Media folder in isolated storage is
 * deleted, a message is shown and the page navigates back.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Connections
{
    public sealed partial class DownloadPage : PhoneApplicationPage
    {
        public DownloadPage()
        {
            InitializeComponent();
        }

        // Moves the files from local storage into the shared folder
        private async void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Determine which files are in the local folder and move them.
            LocalStorageService service = new LocalStorageService();
            VfsShareProvider cacheService = new VfsShareProvider();
            // The panels are swapped before the first await so progress shows at once; the catch
            // block swaps them back.
            ProgressGrid.Visibility = Visibility.Visible;
            StartPanel.Visibility = Visibility.Collapsed;
            try
            {
                // Both services are connected before any listing or copying, and a failure here
                // lands in the catch block.
                await service.ConnectAsync();
                await cacheService.ConnectAsync();

                List<FileEntry2> files;
                files = await service.ListItemsAsync("");
                FileCopier copier = new FileCopier(files, service, cacheService);
                // Cut mode is set here, and the second listing after DoWork checks whether the
                // local root came out empty.
                copier.IsCut = true;
                copier.StatusLabel = StatusLabel;
                // Progress<T> captures the UI context it is created on, so OnProgressChanged can
                // touch controls directly.
                Progress<DownloadProgress> progress = new Progress<DownloadProgress>();
                progress.ProgressChanged += OnProgressChanged;

                // With idle detection disabled, the app keeps running if the screen would
                // otherwise lock during a long transfer.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;

                await copier.DoWork(progress);
                files = await service.ListItemsAsync("");
                // Shared/Media is removed only when no local entries remain, and kept if even one
                // is left.
                if (files.Count == 0)
                {
                    using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        isoStore.DeleteDirectory(@"Shared/Media");
                    }
                }

                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                MessageBoxResult result = MessageBox.Show("SkyDrive upload complete.");
                this.NavigationService.GoBack();
            }
            catch (Exception ex)
            {
                // The start panel is shown again, so the user can select Start again.
                MessageBoxResult result = MessageBox.Show("Upload error, select Start again: " + ex.Message);
                ProgressGrid.Visibility = Visibility.Collapsed;
                StartPanel.Visibility = Visibility.Visible;
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            }
        }
        /// <summary>  Updates the progress bar </summary>
        ///<param name="sender">sender object</param>
        ///<param name="e">Progress event arguments</param>  
        private void OnProgressChanged(object sender, DownloadProgress e)
        {
            DownloadProgress.Value = e.ProgressPercentage;
        }
    }
}
