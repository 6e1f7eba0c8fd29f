/*
 * Edits a single FTP connection held in App.ViewModel.SelectedFtpConnection, creating a new one
 * with port 21 and a fresh GUID when none is selected. Editing an existing connection snapshots it
 * first, so Cancel can restore the old values. Save validates the name and host fields, adds new
 * connections to ConnectionStore, persists the store and navigates back. The host field can also
 * be filled from App.ViewModel.SelectedServer after returning from the server list page.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ShareFolder;
using ShareFolder.UI;
using ShareFolder.Resources;
using System.Windows.Threading;

namespace Connections
{
    public sealed partial class FtpConnectionPage : PhoneApplicationPage
    {
        // Constructor
        public FtpConnectionPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Reuses the page's existing bar after clearing it, so calling this on every Loaded never
        /// stacks duplicate Save and Cancel buttons.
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
        /// Only exactly empty text fails, so whitespace passes. The name is checked first, so with
        /// both fields empty only the name message shows and the name box gets focus.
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
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Existing connections are only persisted, not added again. For example, _Add is false
        /// when editing, so the store is saved without Connections.Add.
        /// </summary>
        private bool SaveIfValid()
        {
            if (Validate())
            {
                if (_Add) // if this is a new connection
                {
                    ConnectionStore.Connections.Add(App.ViewModel.SelectedFtpConnection);
                }
                ConnectionStore.SaveConnections();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// _Add marks a connection created on this page. _Saved holds the pre-edit snapshot and
        /// stays null for new connections.
        /// </summary>
        private bool _Add;
        private ConnectionSettings _Saved;

        private void mnuSave_Click(object sender, EventArgs e)
        {
            // Focus moves to the page first, and the save is queued on the dispatcher, so it runs
            // only after the focus change has been handled.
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


        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can run again on returning from the server list. The connection is then no
            // longer null, and the _Add and _Saved checks keep the first snapshot from being
            // overwritten.
            if (App.ViewModel.SelectedFtpConnection == null)
            {
                _Add = true;
                App.ViewModel.SelectedFtpConnection = new ConnectionSettings2();
                App.ViewModel.SelectedFtpConnection.Port = 21; // default port; may be changed from the GUI
                App.ViewModel.SelectedFtpConnection.ConnectionGuid = Guid.NewGuid().ToString();
            }
            else if (!_Add && _Saved == null)
            {
                _Saved = App.ViewModel.SelectedFtpConnection.Copy();
            }
          
            this.DataContext = App.ViewModel.SelectedFtpConnection;
         BuildLocalizedApplicationBar();
        }


        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Clearing SelectedServer after copying it means the chosen host is applied once, not
            // on every later return to this page.
            if (!string.IsNullOrEmpty(App.ViewModel.SelectedServer))
            {
                HostNameBox.Text = App.ViewModel.SelectedServer;
                App.ViewModel.SelectedServer = null;
            }
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// A new connection has no snapshot and was never added to the store, so leaving is all
        /// Cancel does for it.
        /// </summary>
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            // The edited connection gets back its values from before the edit.
            if (_Saved != null)
                App.ViewModel.SelectedFtpConnection.Restore(_Saved);
            NavigationService.GoBack();
        }

        private void txtHost_ActionButtonTap(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/SMBServers.xaml", UriKind.RelativeOrAbsolute));
        }
    }
}
