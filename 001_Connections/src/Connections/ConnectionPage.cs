/*
 * Shows a Windows Phone form for creating or editing one connection: its name, host, user name,
 * password and shared folder. On load, the form binds to App.ViewModel.SelectedConnection. If
 * there is no selected connection, it first creates one with a new GUID; if there is one, it
 * snapshots it so Cancel can undo edits. Save validates the name and host, adds a connection
 * created here to ServiceConnectionStore, persists the store and goes back. The shared-folder
 * button logs in through RemoteProvider and swaps the form for a sorted list of volumes; choosing
 * a volume or pressing Back swaps the form back. A host picked on the server list page comes back
 * through App.ViewModel.SelectedServer.
 */
namespace Connections
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using ShareFolder.Resources;
    using ShareFolder;
    using ShareFolder.UI;
    using System.ComponentModel;
    using System;
    using Telerik.Windows.Controls;
    
    
    public sealed class ConnectionPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// A new provider is created on each folder lookup; the Back key handler cancels it while
        /// the volume list is showing.
        /// </summary>
        private RemoteProvider remoteProvider;
        
        /// <summary>
        /// Set only when Loaded had to create the connection. It makes Save add the object to the
        /// store, and it stops later Loaded events from taking a snapshot of the unsaved new
        /// object.
        /// </summary>
        private bool bIsNewConnection;
        /// <summary>
        /// Copy of the existing connection taken on the first Loaded, so it holds the values from
        /// before this visit; it stays null for a new connection.
        /// </summary>
        private ConnectionSettings savedConnection;
        
        /// <summary>
        /// RootGrid control.
        /// </summary>
        internal System.Windows.Controls.Grid RootGrid;
        
        /// <summary>
        /// HeaderPanel control.
        /// </summary>
        internal System.Windows.Controls.StackPanel HeaderPanel;
        
        /// <summary>
        /// HeaderTextBlock control.
        /// </summary>
        internal System.Windows.Controls.TextBlock HeaderTextBlock;
        
        /// <summary>
        /// SubtitleTextBlock control.
        /// </summary>
        internal System.Windows.Controls.TextBlock SubtitleTextBlock;
        
        /// <summary>
        /// ConnectionFormGrid control.
        /// </summary>
        internal System.Windows.Controls.Grid ConnectionFormGrid;
        
        /// <summary>
        /// FooterTextBlock control.
        /// </summary>
        internal System.Windows.Controls.TextBlock FooterTextBlock;
        
        /// <summary>
        /// ConnectionNameTextBox control.
        /// </summary>
        internal Telerik.Windows.Controls.RadTextBox ConnectionNameTextBox;
        
        /// <summary>
        /// ConnectionNameLabel control.
        /// </summary>
        internal System.Windows.Controls.TextBlock ConnectionNameLabel;
        
        /// <summary>
        /// HostTextBox control.
        /// </summary>
        internal Telerik.Windows.Controls.RadTextBox HostTextBox;
        
        /// <summary>
        /// HostLabel control.
        /// </summary>
        internal System.Windows.Controls.TextBlock HostLabel;
        
        /// <summary>
        /// UserNameTextBox control.
        /// </summary>
        internal Telerik.Windows.Controls.RadTextBox UserNameTextBox;
        
        /// <summary>
        /// UserNameLabel control.
        /// </summary>
        internal System.Windows.Controls.TextBlock UserNameLabel;
        
        /// <summary>
        /// PasswordInput control.
        /// </summary>
        internal Telerik.Windows.Controls.RadPasswordBox PasswordInput;
        
        /// <summary>
        /// PasswordLabel control.
        /// </summary>
        internal System.Windows.Controls.TextBlock PasswordLabel;
        
        /// <summary>
        /// ResourceNameTextBox control.
        /// </summary>
        internal Telerik.Windows.Controls.RadTextBox ResourceNameTextBox;
        
        /// <summary>
        /// ResourcesGrid control.
        /// </summary>
        internal System.Windows.Controls.Grid ResourcesGrid;
        
        /// <summary>
        /// ResourcesHintTextBlock control.
        /// </summary>
        internal System.Windows.Controls.TextBlock ResourcesHintTextBlock;
        
        /// <summary>
        /// ResourcesListBox control.
        /// </summary>
        internal System.Windows.Controls.ListBox ResourcesListBox;
        
        /// <summary>
        /// LoadingIndicator control.
        /// </summary>
        internal Telerik.Windows.Controls.RadBusyIndicator LoadingIndicator;
        
        /// <summary>
        /// Makes InitializeComponent load the XAML and look up the named controls only once.
        /// </summary>
        private bool _contentLoaded;
        
        public ConnectionPage()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Runs on every Loaded, so an existing bar is cleared and reused rather than getting a
        /// second set of buttons.
        /// </summary>
        private void BuildApplicationBar()
        {
            // Set the page's ApplicationBar to a new instance of ApplicationBar.
            if (base.ApplicationBar != null)
                ShareFolder.UI.AppBarUtil.ClearAppBar(base.ApplicationBar);
            else
                this.ApplicationBar = new ApplicationBar();
            ShareFolder.UI.AppBarUtil.AddIconButton(this.ApplicationBar, AppBarIconPath.save, AppResources.btnSave, mnuSave_Click);

            // The Cancel button is wired to mnuDelete_Click. That handler puts the connection's
            // earlier values back and navigates back, so unsaved edits are not stored.
            ShareFolder.UI.AppBarUtil.AddIconButton(this.ApplicationBar, AppBarIconPath.close, AppResources.btnCancel, mnuDelete_Click);
        }
        
        /// <summary>
        /// Checks the connection name first, then the host. It reports and focuses only the first
        /// empty field and returns false; the other fields are not checked.
        /// </summary>
        private bool ValidateFields()
        {
            if (ConnectionNameTextBox.Text == "")
            {
                MessageBox.Show(AppResources.SpecifyConnectionNameMsgText);
                ConnectionNameTextBox.Focus();
                return false;
            }
            else if (HostTextBox.Text == "")
            {
                 MessageBoxResult result=MessageBox.Show(ShareFolder.Resources.AppResources.SpecifyHostNameMsgText);
                 HostTextBox.Focus();
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Only persists and reports success; mnuSave_Click does the navigation. Only a connection
        /// created by this page is added before the store is saved.
        /// </summary>
        private bool SaveAndNavigateToMainPage()
        {
            if (ValidateFields())
            {
                if (bIsNewConnection)
                {
                    ServiceConnectionStore.Connections.Add(App.ViewModel.SelectedConnection);
                }
                ServiceConnectionStore.SaveConnections();
                return true;
            }
            else return false;
        }
        
        private void mnuSave_Click(object sender, EventArgs e)
        {
            // Focusing the page takes focus from any text box being edited, which for default text
            // bindings writes its text to the bound object. BeginInvoke queues the save so it runs
            // after that.
            this.Focus();
            Dispatcher.BeginInvoke(() =>
            {
                if (SaveAndNavigateToMainPage())
                    NavigationService.GoBack();
            });
        }
        
        /// <summary>
        /// Loaded fires again on return from the server list. For a new connection, the first pass
        /// creates the object and later passes only rebind. For an existing one, savedConnection is
        /// already set after the first pass, so the original snapshot is kept.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.ViewModel.SelectedConnection == null)
            {
                bIsNewConnection = true;
                App.ViewModel.SelectedConnection = new ConnectionSettings();
                App.ViewModel.SelectedConnection.ConnectionGuid = Guid.NewGuid().ToString();
            }
            else if (!bIsNewConnection && savedConnection == null)
            {
                savedConnection = App.ViewModel.SelectedConnection.Copy();
            }
            this.DataContext = App.ViewModel.SelectedConnection;
            BuildApplicationBar();
        }
        
        /// <summary>
        /// The server list page leaves its choice in SelectedServer. Clearing it after copying
        /// means the host is filled in only once, not on every later return.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (!(String.IsNullOrEmpty(App.ViewModel.SelectedServer)))
            {
                HostTextBox.Text = App.ViewModel.SelectedServer;
                App.ViewModel.SelectedServer = null;
            }
            base.OnNavigatedTo(e);
        }
        
        /// <summary>
        /// Null is skipped because clearing ItemsSource before a new lookup can raise this event
        /// with no selection.
        /// </summary>
        private void lstBoxResources_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ResourcesListBox.SelectedItem != null)
            {
                ResourceNameTextBox.Text = ResourcesListBox.SelectedItem.ToString();
                ConnectionFormGrid.Visibility = Visibility.Visible;
                ResourcesGrid.Visibility = Visibility.Collapsed;
                ApplicationBar.IsVisible = true;
            }
        }
        
        /// <summary>
        /// While the volume list is showing, Back closes the list, cancels the remote work and
        /// keeps the page open. Otherwise the default back navigation runs, and the snapshot is not
        /// restored.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (ResourcesGrid.Visibility == Visibility.Visible)
            {
                ConnectionFormGrid.Visibility = Visibility.Visible;
                ResourcesGrid.Visibility = Visibility.Collapsed;
                ApplicationBar.IsVisible = true;
                remoteProvider.Cancel();
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// A new connection has no snapshot and is never added to the store here, so cancelling
        /// just leaves it unsaved.
        /// </summary>
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            if (savedConnection != null)
                App.ViewModel.SelectedConnection.Restore(savedConnection);
            NavigationService.GoBack();
        }
        
        /// <summary>
        /// Needs a name and host before it connects. The form is hidden and the app bar disabled
        /// during the lookup, so Save and Cancel cannot run while the async calls are pending.
        /// </summary>
        private async void txtSharedFolder_ActionButtonTap(object sender, EventArgs e)
        {
            if (ValidateFields())
            {
                ResourcesListBox.ItemsSource = null;

                ConnectionFormGrid.Visibility = System.Windows.Visibility.Collapsed;
                ResourcesGrid.Visibility = System.Windows.Visibility.Visible;
                ResourcesHintTextBlock.Visibility = System.Windows.Visibility.Visible;
                LoadingIndicator.IsRunning = true;
                ApplicationBar.IsVisible = false;

                // A fresh provider per tap, so a Back press cancels only the current lookup.
                remoteProvider = new RemoteProvider();

                try
                {
                    await remoteProvider.ConnectAsync(HostTextBox.Text, UserNameTextBox.Text, PasswordInput.Password);
                    var l = await remoteProvider.GetVolumesAsync();
                    // Sorting in place gives the list alphabetical order for strings before it is
                    // bound.
                    l.Sort();
                    ResourcesListBox.ItemsSource = l;
                }
                catch (Exception ex)
                {
                    // Any failure, including a cancellation by the Back key if it throws, shows
                    // its message and returns to the form.
                    MessageBox.Show(ex.Message);
                    ConnectionFormGrid.Visibility = System.Windows.Visibility.Visible;
                    ResourcesGrid.Visibility = System.Windows.Visibility.Collapsed;
                    ApplicationBar.IsVisible = true;
                }
                // Runs after success or failure, so the hint and busy indicator always stop.
                ResourcesHintTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                LoadingIndicator.IsRunning = false;
            }
        }
        
        private void txtHost_ActionButtonTap(object sender, EventArgs e)
        {
            // The chosen host comes back through App.ViewModel.SelectedServer and is applied in
            // OnNavigatedTo.
            NavigationService.Navigate(new Uri("/Views/SMBServers.xaml", UriKind.Relative));
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/ConnectionLogin.xaml", System.UriKind.Relative));
            this.RootGrid = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.HeaderPanel = ((System.Windows.Controls.StackPanel)(this.FindName("ContentPanel")));
            this.HeaderTextBlock = ((System.Windows.Controls.TextBlock)(this.FindName("TitlePanel")));
            this.SubtitleTextBlock = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ConnectionFormGrid = ((System.Windows.Controls.Grid)(this.FindName("gridConnection")));
            this.FooterTextBlock = ((System.Windows.Controls.TextBlock)(this.FindName("txtSharedFolderLabel")));
            this.ConnectionNameTextBox = ((Telerik.Windows.Controls.RadTextBox)(this.FindName("txtName")));
            this.ConnectionNameLabel = ((System.Windows.Controls.TextBlock)(this.FindName("txtConnectionLabel")));
            this.HostTextBox = ((Telerik.Windows.Controls.RadTextBox)(this.FindName("txtHost")));
            this.HostLabel = ((System.Windows.Controls.TextBlock)(this.FindName("txtHostLabel")));
            this.UserNameTextBox = ((Telerik.Windows.Controls.RadTextBox)(this.FindName("txtLogin")));
            this.UserNameLabel = ((System.Windows.Controls.TextBlock)(this.FindName("txtLoginLabel")));
            this.PasswordInput = ((Telerik.Windows.Controls.RadPasswordBox)(this.FindName("txtPassword")));
            this.PasswordLabel = ((System.Windows.Controls.TextBlock)(this.FindName("txtPasswordLabel")));
            this.ResourceNameTextBox = ((Telerik.Windows.Controls.RadTextBox)(this.FindName("txtSharedFolder")));
            this.ResourcesGrid = ((System.Windows.Controls.Grid)(this.FindName("gridResource")));
            this.ResourcesHintTextBlock = ((System.Windows.Controls.TextBlock)(this.FindName("txtResource")));
            this.ResourcesListBox = ((System.Windows.Controls.ListBox)(this.FindName("lstBoxResources")));
            this.LoadingIndicator = ((Telerik.Windows.Controls.RadBusyIndicator)(this.FindName("PageBusyIndicator")));
        }
    }
}
