/*
 * Drives the app's pages through the root frame as a user would and checks what they show, save
 * and print: the main page's buttons and trial upgrade, the provider settings page's moves,
 * switch-off, save and cancel, the SMB connection editor's checks, share list and cancelled edit,
 * and the server list's discovery and pick. Console output is captured after start-up, so shown
 * messages and launched tasks are checked as printed lines. Saved settings and SMB connections are
 * removed around each test, so each starts from the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using Connections;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ShareFolder.Resources;
using Telerik.Windows.Controls;
using Xunit;

namespace ShareFolder.Tests
{
    /// <summary>
    /// The screens behind the start: the app is started (it stops at the licence check, which
    /// stays in force) and its root frame is then navigated as the app navigates it.
    /// </summary>
    public class ScreenTests : IDisposable
    {
        private readonly IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();

        public ScreenTests()
        {
            // The files go first so App starts from the defaults; new App() is expected to throw
            // at the licence check, yet the frame is left able to navigate.
            RemoveSavedFiles();
            Assert.Throws<TypeInitializationException>(() => new App());
            App.RootFrame.Navigate(new Uri("/Main/MainPage.xaml", UriKind.Relative));
            // The console is captured only after the start, so output holds just what the test's
            // own steps print.
            Console.SetOut(output);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            RemoveSavedFiles();
        }

        private void RemoveSavedFiles()
        {
            // Only the two files these tests make: the provider settings and the SMB connections.
            foreach (var file in new[] { "settingsP.xml", "sbm_con.xml" }.Where(store.FileExists))
            {
                store.DeleteFile(file);
            }
        }

        /// <summary>
        /// Navigates and fails the test unless the frame then shows a page of type T.
        /// </summary>
        private static T Open<T>(string view) where T : PhoneApplicationPage
        {
            App.RootFrame.Navigate(new Uri(view, UriKind.Relative));
            return Assert.IsType<T>(App.RootFrame.Content);
        }

        /// <summary>
        /// Polls every 50 ms for up to 10 seconds (200 polls), then checks once more so that a
        /// timeout fails the test.
        /// </summary>
        private static void Until(Func<bool> done)
        {
            for (var waited = 0; !done() && waited < 10000; waited += 50)
            {
                Thread.Sleep(50);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Buttons count from 0; on the pages below, 0 saves and 1 cancels.
        /// </summary>
        private static void Tap(PhoneApplicationPage page, int appBarButton)
        {
            ((ApplicationBarIconButton)page.ApplicationBar.Buttons[appBarButton]).RaiseClick();
        }

        [Fact]
        public void About_ShowsTheVersion_OffersUpgradeInTrial_AndOpensItsTasks()
        {
            Assert.Equal(Visibility.Collapsed, Open<MainPage>("/Main/MainPage.xaml").UpgradeButton.Visibility);
            // The page settles the upgrade button when it opens, so IsTrial is true only for that
            // opening and is reset at once so it does not carry into other tests.
            TrialState.IsTrial = true;
            var page = Open<MainPage>("/Main/MainPage.xaml");
            TrialState.IsTrial = false;

            page.FeedBackButton.RaiseClick();
            page.UpgradeButton.RaiseClick();
            page.FollowButton.RaiseClick();
            page.RateButton.RaiseClick();

            Assert.Equal("v" + typeof(App).Assembly.GetName().Version, page.HeaderText.Text);
            Assert.Equal(Visibility.Visible, page.UpgradeButton.Visibility);
            // Only lines naming a task are kept, each cut before its subject and before any text
            // after ': this', leaving the task and where it goes, in the order the buttons were
            // clicked.
            Assert.Equal(new[] { "EmailComposeTask: to=feedback@mail.example", "MarketplaceDetailTask", "WebBrowserTask: uri=https://social.example/app-page", "MarketplaceReviewTask" },
                output.ToString().Split('\n').Where(line => line.Contains("Task")).Select(line => line.Split(" subject=")[0].Split(": this")[0].Trim()));
        }

        private static void Move(ProviderSettingsPage page, int index, string direction)
        {
            // Clicks the button whose content is "up" or "down" in the visible row at index.
            page.ProviderList.ViewportItems[index].ChildrenOfType<RadImageButton>().Single(button => (string)button.Content == direction).RaiseClick();
        }

        private static void SwitchOff(ProviderSettingsPage page, int index)
        {
            page.ProviderList.ViewportItems[index].ChildrenOfType<System.Windows.Controls.CheckBox>().Single().IsChecked = false;
        }

        private static IEnumerable<string> Shown(ProviderSettingsPage page)
        {
            return ((IEnumerable<ProviderSetting>)page.ProviderList.ItemsSource).Select(p => p.ClassName).ToList();
        }

        [Fact]
        public void ProviderSettings_MoveAndSwitchOffProviders_SaveTheOrderAndActive_OrCancel()
        {
            var saved = App.Settings.ProviderSettings.Select(p => p.ClassName).ToList();
            var page = Open<ProviderSettingsPage>("/Settings.xaml");
            Assert.Equal(saved, Shown(page));
            // Free space is shown in whole megabytes: 5,242,880 bytes / 1024 / 1024 gives 5.
            Assert.Equal(string.Format(AppResources.msgFreeSpace, store.AvailableFreeSpace / 1024 / 1024), page.FreeSpaceText.Text);

            SwitchOff(page, 0);
            // Moving the first row up and the last row down must change nothing.
            Move(page, 0, "up");
            Move(page, 5, "down");
            Assert.Equal(saved, Shown(page));
            Move(page, 0, "down");
            Move(page, 5, "up");
            // Down on row 0 swaps rows 0 and 1, and up on row 5 swaps rows 4 and 5.
            var moved = new[] { saved[1], saved[0], saved[2], saved[3], saved[5], saved[4] };
            Assert.Equal(moved, Shown(page));

            // Cancel returns to the main page with the order, every Active flag and the absent
            // settings file all untouched.
            Tap(page, 1);
            Assert.IsType<MainPage>(App.RootFrame.Content);
            Assert.Equal(saved, App.Settings.ProviderSettings.Select(p => p.ClassName));
            Assert.All(App.Settings.ProviderSettings, p => Assert.True(p.Active));
            Assert.False(store.FileExists("settingsP.xml"));

            page = Open<ProviderSettingsPage>("/Settings.xaml");
            // The same moves on the reopened page give the same order; the switched-off provider,
            // saved[0], ends in row 1.
            SwitchOff(page, 0);
            Move(page, 0, "down");
            Move(page, 5, "up");
            Tap(page, 0);
            Assert.IsType<MainPage>(App.RootFrame.Content);
            Assert.Equal(moved, App.Settings.ProviderSettings.Select(p => p.ClassName));
            var loaded = ProviderConfig.Load().ProviderSettings;
            Assert.Equal(moved, loaded.Select(p => p.ClassName));
            // Only saved[0], the one switched off, must be saved inactive.
            Assert.Equal(moved.Select(name => name != saved[0]), loaded.Select(p => p.Active));
            Assert.True(App.NeedToReloadProviders);
        }

        private static ConnectionPage NewConnection()
        {
            // With no selected connection, the editor opens for a new one.
            App.ViewModel.SelectedConnection = null;
            return Open<ConnectionPage>("/ConnectionLogin.xaml");
        }

        [Fact]
        public void SmbConnectionEditor_SavesANewConnection_RefusesAnEmptyNameOrHost_ListsTheServersShares_AndDropsACancelledEdit()
        {
            ServiceConnectionStore.LoadConnections();
            var page = NewConnection();
            page.ConnectionNameTextBox.Text = "office";
            // A name without a host, then a host without a name, must each print its message, save
            // nothing and keep the editor open.
            Tap(page, 0);
            Assert.Contains(AppResources.SpecifyHostNameMsgText, output.ToString());
            page.ConnectionNameTextBox.Text = "";
            page.HostTextBox.Text = Environment.GetEnvironmentVariable("SMB_HOST");
            Tap(page, 0);
            Assert.Contains(AppResources.SpecifyConnectionNameMsgText, output.ToString());
            Assert.Empty(ServiceConnectionStore.Connections);
            Assert.IsType<ConnectionPage>(App.RootFrame.Content);

            page.ConnectionNameTextBox.Text = "office";
            page.UserNameTextBox.Text = Environment.GetEnvironmentVariable("SMB_USER");
            page.PasswordInput.Password = Environment.GetEnvironmentVariable("SMB_PASSWORD");
            // The resource box's action button lists the server's shares; the test waits for the
            // loading indicator to stop, then expects them sorted.
            page.ResourceNameTextBox.RaiseActionButtonTap();
            Until(() => !page.LoadingIndicator.IsRunning);
            var shares = ((IEnumerable<string>)page.ResourcesListBox.ItemsSource).ToList();
            Assert.Equal(shares.OrderBy(s => s), shares);
            Assert.Contains(Environment.GetEnvironmentVariable("SMB_SHARE"), shares);
            page.ResourcesListBox.SelectedItem = Environment.GetEnvironmentVariable("SMB_SHARE");
            Assert.Equal(Visibility.Visible, page.ConnectionFormGrid.Visibility);
            Tap(page, 0);

            Assert.IsType<MainPage>(App.RootFrame.Content);
            ServiceConnectionStore.LoadConnections();
            var saved = Assert.Single(ServiceConnectionStore.Connections);
            Assert.Equal(("office", Environment.GetEnvironmentVariable("SMB_HOST"), Environment.GetEnvironmentVariable("SMB_USER"), Environment.GetEnvironmentVariable("SMB_PASSWORD"), Environment.GetEnvironmentVariable("SMB_SHARE")),
                (saved.Name, saved.Host, saved.User, saved.Password, saved.Service));

            App.ViewModel.SelectedConnection = saved;
            page = Open<ConnectionPage>("/ConnectionLogin.xaml");
            page.ConnectionNameTextBox.Text = "renamed";
            // Button 1 cancels the rename; the save and reload after it would keep the new name
            // had the cancel left it on the in-memory connection.
            Tap(page, 1);
            ServiceConnectionStore.SaveConnections();
            ServiceConnectionStore.LoadConnections();
            Assert.Equal("office", Assert.Single(ServiceConnectionStore.Connections).Name);
        }

        [Fact]
        public void ServerList_FromTheHostButton_FindsThisMachinesServer_AndATapReturnsIt()
        {
            // Points discovery at the test server's address.
            RemoteProvider.DiscoveryAddress = Environment.GetEnvironmentVariable("SMB_HOST");
            var editor = NewConnection();
            editor.HostTextBox.RaiseActionButtonTap();
            var list = Assert.IsType<ServerListPage>(App.RootFrame.Content);
            var name = Environment.GetEnvironmentVariable("SMB_SERVER_NAME");
            // Names arrive after the page opens, so the test waits up to 10 seconds for this one.
            Until(() => App.ViewModel.ServerList.Contains(name));

            list.ServerListBox.RaiseItemTap(name);

            // The tap must return to the same editor instance, fill its host box and the selected
            // connection's host, and clear SelectedServer.
            Assert.Same(editor, App.RootFrame.Content);
            Assert.Equal(name, editor.HostTextBox.Text);
            Assert.Equal(name, App.ViewModel.SelectedConnection.Host);
            Assert.Null(App.ViewModel.SelectedServer);
        }
    }
}
