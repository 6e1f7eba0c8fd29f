/*
 * Lists servers found by network discovery and lets the user pick one. Loading clears the shared
 * server list and starts discovery. Each ServerFound report is added on the UI thread without
 * duplicates and kept sorted. A tap records the choice, stops discovery and navigates back.
 */
namespace Connections {
    using Microsoft.Phone.Controls;
    using ShareFolder;
    using System;
    using System.Diagnostics;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using Telerik.Windows.Controls;

    public sealed class ServerListPage : PhoneApplicationPage {
        private RemoteProvider provider;

        internal Grid ContentGrid;
        internal Grid EmptyStateGrid;
        internal Telerik.Windows.Controls.RadDataBoundListBox ServerListBox;

        private bool contentLoaded;

        public ServerListPage() {
            this.InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e) {
            // The list is cleared on every load, so results from an earlier visit are not shown
            // again.
            App.ViewModel.ServerList.Clear();
            // The provider is created only once, so repeated Loaded events do not subscribe the
            // handler twice.
            if (this.provider == null) {
                this.provider = new RemoteProvider();
                this.provider.ServerFound += Smb_ServerFound;
            }

            this.DataContext = App.ViewModel;
            // The task is not awaited; results arrive through ServerFound events.
            Task discoveryTask = this.provider.DiscoverServersAsync();
        }

        private void Smb_ServerFound(System.Object sender, ServerFoundEventArgs e) {
            // Contains is checked again on the UI thread, so two quick reports of one name are
            // added once.
            if (!App.ViewModel.ServerList.Contains(e.ServerName)) {
                Microsoft.Phone.Controls.PhoneApplicationPage page = this;
                page.Dispatcher.BeginInvoke(() => {
                        if (App.ViewModel.ServerList.Contains(e.ServerName)) return;
                        App.ViewModel.ServerList.Add(e.ServerName);
                        // Sorting after each add keeps the list in name order.
                        CollectionExtensions.Sort(App.ViewModel.ServerList, server => server);
                    });
            }
        }

        private void lstServers_ItemTap(object sender, ListBoxItemTapEventArgs e) {
            // The tapped item's data value is the server name, stored on the view model for the
            // page being returned to.
            App.ViewModel.SelectedServer = ((RadVirtualizingDataControlItem)e.Item).AssociatedDataItem.Value.ToString();
            // Discovery is stopped first so no further names are added after leaving.
            this.provider.StopDiscovery();
            this.NavigationService.GoBack();
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri(@"/ShareFolder;component/Views/SMBServers.xaml", System.UriKind.Relative));
            this.ContentGrid = ((System.Windows.Controls.Grid)(this.FindName(@"LayoutRoot")));
            this.EmptyStateGrid = ((System.Windows.Controls.Grid)(this.FindName(@"ContentPanel")));
            this.ServerListBox = ((Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName(@"lstServers")));
        }
    }
}
