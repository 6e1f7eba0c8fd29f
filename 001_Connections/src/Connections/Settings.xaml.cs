/*
 * A settings page that lists the configured providers, lets the user move them up or down, and on
 * Save writes them back to the application settings in the new order. The constructor copies each
 * stored provider setting into a page-local observable collection bound to the list, so moves
 * change only that collection until Save. Save clears the stored list, refills it from the
 * collection, persists it, raises the reload flag and navigates back. Cancel only navigates back,
 * so the copies are dropped. When the page loads, it shows free isolated-storage space and
 * rebuilds the application bar.
 */
#pragma warning disable 1591

namespace Connections {
    
    
    /// <summary>
    /// Settings
    /// </summary>
    public sealed class ProviderSettingsPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutGrid;
        
        internal Telerik.Windows.Controls.RadDataBoundListBox ProviderList;
        
        internal System.Windows.Controls.TextBlock FreeSpaceText;
        
        private bool _contentLoaded;

        /// <summary>
        /// Page-local working list; its order at Save time becomes the stored order.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ProviderSetting> _providers = new System.Collections.ObjectModel.ObservableCollection<ProviderSetting>();

        public ProviderSettingsPage() {
            InitializeComponent();
            // Builds new objects instead of adding the stored ones, so changes on this page do not
            // reach the settings unless Save copies them back.
            foreach (var item in ShareFolder.App.Settings.ProviderSettings)
            {
                var newItem = new ProviderSetting();
                newItem.ClassName = item.ClassName;
                newItem.ProviderName = item.ProviderName;
                newItem.Active = item.Active;
                this._providers.Add(newItem);
            }
            this.ProviderList.ItemsSource = _providers;
        }

        private void PhoneApplicationPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

            using (var storageFile = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication()) {
                var freeSpace = storageFile.AvailableFreeSpace;
                // Integer division turns bytes into whole megabytes, truncating; for example,
                // 5,767,168 bytes gives 5, not 5.5.
                this.FreeSpaceText.Text = string.Format(ShareFolder.Resources.AppResources.msgFreeSpace, freeSpace / 1024 / 1024);
            }

            BuildApplicationBar();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        private void BuildApplicationBar()
        {
            // Loaded can run again on this page, so an existing bar is cleared before the buttons
            // are re-added, which keeps them from doubling.
            if (this.ApplicationBar != null)
            {
               ShareFolder.UI.AppBarUtil.ClearAppBar(this.ApplicationBar);
            }
            else
            {
                this.ApplicationBar = new Microsoft.Phone.Shell.ApplicationBar();
            }

            ShareFolder.UI.AppBarUtil.AddIconButton(
                this.ApplicationBar,
                "appbar.save.rest.png",
                ShareFolder.Resources.AppResources.btnSave,
                btnSave_Click);

            ShareFolder.UI.AppBarUtil.AddIconButton(
                this.ApplicationBar,
                "appbar.cancel.rest.png",
                ShareFolder.Resources.AppResources.btnCancel,
                btnCancel_Click);
        }

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            // Clear-then-add makes the stored list match the page list exactly, in its current
            // order.
            ShareFolder.App.Settings.ProviderSettings.Clear();
            foreach (var item in this._providers)
            {
                ShareFolder.App.Settings.ProviderSettings.Add(item);
            }

            ShareFolder.App.Settings.Save();
            // Set only here, not on Cancel, so the flag is raised only after the new settings have
            // been persisted.
            ShareFolder.App.NeedToReloadProviders = true;
            this.NavigationService.GoBack();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void btnDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var button = sender as Telerik.Windows.Controls.RadImageButton;
            // The button sits inside a list row template, so the row and its index are found by
            // walking up the visual tree from the button.
            var item = Telerik.Windows.Controls.ElementTreeHelper.FindVisualAncestor<Telerik.Windows.Controls.RadDataBoundListBoxItem>(button, null);

            if (item != null)
            {
                int curPlace = item.AssociatedDataItem.Index;
                // The last row has nowhere to go down; with 3 items, index 2 does nothing.
                if (curPlace < this._providers.Count - 1)
                {
                    var current = this._providers[curPlace];
                    // Removing and reinserting one place later swaps the item with its neighbour;
                    // for example, [A,B,C] at index 0 becomes [B,C], then [B,A,C].
                    this._providers.RemoveAt(curPlace);
                    this._providers.Insert(curPlace + 1, current);
                }
            }
        }

        private void btnUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var button = sender as Telerik.Windows.Controls.RadImageButton;
            var item = Telerik.Windows.Controls.ElementTreeHelper.FindVisualAncestor<Telerik.Windows.Controls.RadDataBoundListBoxItem>(button, null);

            if (item != null)
            {
                int curPlace = item.AssociatedDataItem.Index;
                // The first row cannot move up, so index 0 does nothing.
                if (curPlace > 0)
                {
                    var current = this._providers[curPlace];
                    this._providers.RemoveAt(curPlace);
                    this._providers.Insert(curPlace - 1, current);
                }
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/Settings.xaml", System.UriKind.Relative));
            this.LayoutGrid = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.ProviderList = ((Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("lstProviders")));
            this.FreeSpaceText = ((System.Windows.Controls.TextBlock)(this.FindName("lbFreeSpace")));
        }
    }
}

#pragma warning restore 1591
