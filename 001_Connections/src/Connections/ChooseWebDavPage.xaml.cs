/*
 * Edits a single WebDAV connection held in App.ViewModel.SelectedWebDavConnection. When none is
 * selected it creates an SslConnectionSettings with port 80 and a fresh GUID, otherwise it
 * snapshots the existing one for Cancel. Save checks the name and host, normalises the remote
 * path, adds new connections to ConnectionRegistry, persists it and goes back. Checking the SSL
 * box switches the port to 443, and a host picked on another page arrives through
 * App.ViewModel.SelectedServer.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ShareFolder;
using ShareFolder.Resources;
using ShareFolder.UI;
using System.Windows.Threading;

namespace Connections
{
    public sealed partial class WebDavConnectionPage : PhoneApplicationPage
    {
        // Constructor
        public WebDavConnectionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing an existing bar keeps repeated Loaded events from adding the Save and Cancel
        /// buttons twice.
        /// </summary>
        private void BuildLocalizedApplicationBar()
        {
            if (ApplicationBar != null)
            {
                AppBarUtil.ClearAppBar(ApplicationBar);
            }
            else
            {
                ApplicationBar = new ApplicationBar();
            }

            // Create a new button and set the text value to the localized string from AppResources.
            AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1001), AppResources.btnSave, this.mnuSave_Click);


            // Create a new button and set the text value to the localized string from AppResources.
            AppBarUtil.AddIconButton(ApplicationBar, ResourceStrings.GetString(1042), AppResources.btnCancel, this.mnuDelete_Click);

        }


        /// <summary>
        /// Empty name or host stops here with a message and focus on the offending box, name first.
        /// The remote path is only rewritten once both have passed.
        /// </summary>
        private bool Validate()
        {
            if (ConnectionNameBox.Text == "")
            {
                MessageBox.Show(AppResources.SpecifyConnectionNameMsgText);
                ConnectionNameBox.Focus();
                return false;
            }
          
            else if (HostNameBox.Text == "")
            {
                MessageBox.Show(AppResources.SpecifyHostNameMsgText);
                HostNameBox.Focus();
                return false;
            }
            if (!string.IsNullOrEmpty(RemotePathBox.Text))
            {
                // Each pair of slashes becomes one, then leading and trailing slashes go. For
                // example, "/docs//files/" becomes "/docs/files/" and then "docs/files".
                RemotePathBox.Text = RemotePathBox.Text.Replace(@"//", @"/");
                RemotePathBox.Text = RemotePathBox.Text.TrimStart('/').TrimEnd('/');

            }

            return true;
        }

        /// <summary>
        /// A connection is added to the registry only when created on this page. Edits are saved in
        /// place by SaveConnections.
        /// </summary>
        private bool SaveIfValid()
        {
            if (Validate())
            {
                if (_Add) // if this is a new connection
                {
                    ConnectionRegistry.Connections.Add(App.ViewModel.SelectedWebDavConnection);
                }

                ConnectionRegistry.SaveConnections();

                return true;
            }
            else
            {
                return false;
            }
        }

        private void mnuSave_Click(object sender, EventArgs e)
        {
            // Taking focus before the deferred save means the save runs after the focus change, so
            // the check reads the boxes as they stand once focus has left them.
            this.Focus();

            Dispatcher.BeginInvoke(() =>
            {
                if (SaveIfValid())
                {
                    NavigationService.GoBack();
                }
            }
            );
        }
        private bool _Add;
        private ConnectionSettings _Saved;

        void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // On a second Loaded, for example after returning from the server list, the connection
            // already exists. The _Add and _Saved checks then keep the original snapshot.
            if (App.ViewModel.SelectedWebDavConnection == null)
            {
                _Add = true;
                App.ViewModel.SelectedWebDavConnection = new SslConnectionSettings();
                App.ViewModel.SelectedWebDavConnection.Port = 80; // default port; may be changed from the GUI
                App.ViewModel.SelectedWebDavConnection.ConnectionGuid = Guid.NewGuid().ToString();
            }
            else if (!_Add && _Saved == null)
            {
                _Saved = App.ViewModel.SelectedWebDavConnection.Copy();
            }
            this.DataContext = App.ViewModel.SelectedWebDavConnection;

            BuildLocalizedApplicationBar();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // SelectedServer is cleared once copied, so a host chosen earlier does not overwrite
            // later typing on the next visit.
            if (!string.IsNullOrEmpty(App.ViewModel.SelectedServer))
            {
                HostNameBox.Text = App.ViewModel.SelectedServer;
                App.ViewModel.SelectedServer = null;
            }
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Cancel restores the snapshot only for edited connections. A new one was never added to
        /// the registry.
        /// </summary>
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            // The edited connection gets back its values from before the edit.
            if (_Saved != null)
                App.ViewModel.SelectedWebDavConnection.Restore(_Saved);
            NavigationService.GoBack();
        }

        private void chkSSL_Checked(object sender, RoutedEventArgs e)
        {
            // Only checking the box sets the port. For example, a connection on port 80 becomes
            // 443, and the user can still change it afterwards.
            App.ViewModel.SelectedWebDavConnection.Port = 443; // secure port
        }
    }
}
