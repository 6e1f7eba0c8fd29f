/*
 * Runs the page's one-time setup when it loads. If the app was opened to receive shared items, the
 * shared files become a copy transfer on the clipboard and the user is asked to pick a
 * destination. It then binds and refreshes the storage providers and adds an ad in trial mode.
 * Finally it reads the query string: a folder opens in its provider's pivot, a file opens through
 * its provider or a local one, and otherwise the rating and trial reminders are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls;
using Windows.Storage;
using AdDuplex;
using ShareFolder;
using ShareFolder.Resources;
using ShareFolder.UI.Providers;

namespace Connections
{
    public sealed partial class SharePage : PhoneApplicationPage, IProviderView
    {
        private async void Page_Loaded(object sender, RoutedEventArgs args)
        {
            // The flag is cleared further down, so later Loaded events skip this setup. It is only
            // cleared after the share-handling awaits have finished.
            if (!isAutoLoadEnabled)
            {
                return;
            }
            // Set to false once a share is handled, so the rating reminder never follows the
            // destination prompt.
            bool showReminder = true;
            await InitializeStorageAsync();
            if (App.ShareOperation != null)
            {
                var ff = await App.ShareOperation.Data.GetStorageItemsAsync();
                // Replaces any earlier clipboard content with a Copy transfer holding the shared
                // files.
                clipboardManager.ClipBoard = new TransferItem(ScanResult.Copy);
                clipboardManager.ClipBoard.Files = new List<FileEntry2>();
                // Only the shared files are taken; a shared folder in the list is skipped.
                foreach (StorageFile item in ff.OfType<StorageFile>())
                {
                    var prop = await item.GetBasicPropertiesAsync();
                    var ss = new StorageFileEntry();
                    ss.FileName = item.Name;
                    // BasicProperties.Size is an unsigned 64-bit value, so it is cast here to the
                    // entry's signed long.
                    ss.FileSize = (long)prop.Size;
                    ss.Path = item.Path;
                    ss.File = item;
                    ss.LastWriteTime = prop.ItemDate.DateTime;
                    clipboardManager.ClipBoard.Files.Add(ss);
                }
                // Only an OK button is offered, so the code carries on whatever the user does with
                // the box.
                var res = await RadMessageBox.ShowAsync(AppResources.SelectDestinationTitle, MessageBoxButtons.OK, AppResources.SelectDestinationMsgText, null, true, false, System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Top);
                showReminder = false;
            }
            isAutoLoadEnabled = false;
            ProviderList.ItemsSource = displayedItems;
            ProviderList.DataVirtualizationMode = DataVirtualizationMode.Manual;

            // Providers are refreshed, and RefreshProvider runs, before providerViews is searched
            // for the query-string provider.
            await clipboardManager.RefreshProvidersAsync();

            RefreshProvider();
            if (TrialState.IsTrial)
            {
                var ad = new AdControl();
                ad.AppId = "46-011-17";
                ad.SetValue(Grid.RowProperty, 2);
                LayoutGrid.Children.Add(ad);
            }
            if (NavigationContext.QueryString.ContainsKey("folder") && NavigationContext.QueryString.ContainsKey("provider"))
            {
                string folder = NavigationContext.QueryString["folder"];
                string uid = NavigationContext.QueryString["provider"];
                // SingleOrDefault throws if two provider views share one ProviderName; none matching gives
                // null.
                BaseProviderUI prvd = providerViews.SingleOrDefault(px => px.ProviderName == uid);
                if (prvd != null)
                {
                    var idx = providerViews.IndexOf(prvd);
                    // This relies on the pivot items being in the same order as providerViews.
                    LocationPivot.SelectedIndex = idx;
                    // A folder is opened with an empty mode string, while a file further down is
                    // opened with the "file" mode.
                    await prvd.OpenPathAsync(folder, "");
                }
                else
                {
                    SetTitle("no provider available");
                }
            }
            else
            {
                if (NavigationContext.QueryString.ContainsKey("file") && NavigationContext.QueryString.ContainsKey("provider"))
                {
                    string file = NavigationContext.QueryString["file"];
                    string uid = NavigationContext.QueryString["provider"];
                    BaseProviderUI prvd = providerViews.SingleOrDefault(px => px.ProviderName == uid);
                    if (prvd == null)
                    {
                        // If no provider view matches, the file is opened through a new
                        // LocalProviderUI. That instance is not added to providerViews or to the
                        // pivot.
                        prvd = new LocalProviderUI();
                    }
                    await prvd.OpenPathAsync(file, "file");
                }
                else
                {
                    if (showReminder)
                    {
                        var reminder = new RadRateApplicationReminder();
                        // The rating prompt recurs every 25 uses, and the user may turn further
                        // prompts off.
                        reminder.RecurrencePerUsageCount = 25;
                        reminder.AllowUsersToSkipFurtherReminders = true;
                        reminder.MessageBoxInfo.Content = AppResources.RateReminderText;
                        reminder.MessageBoxInfo.SkipFurtherRemindersMessage = AppResources.RateIgnoreMsgText;
                        reminder.MessageBoxInfo.Title = AppResources.RateTitleText;
                        reminder.Showing += SetReminderShown;
                        reminder.Notify();
                        if (TrialState.IsTrial)
                        {
                            // This is an app-wide flag, so the trial reminder is sent once while
                            // the flag stays set.
                            if (!App.ReminderShowed)
                            {
                                App.ReminderShowed = true;
                                App.Reminder.Notify();
                            }
                        }
                    }
                }
            }
        }
    }
}
