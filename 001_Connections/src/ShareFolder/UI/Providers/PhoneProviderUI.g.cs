#pragma warning disable 1591

namespace ShareFolder.UI.Providers {
    
    
    /// <summary>
    /// The part of PhoneProviderUI that its view (PhoneProviderUI.xaml) gives.
    /// </summary>
    public partial class PhoneProviderUI {
        
        internal global::System.Windows.Controls.Grid RootPanel;
        
        internal global::System.Windows.Controls.Grid ContentPanel;
        
        internal global::System.Windows.Controls.TextBlock StatusText;
        
        internal global::System.Windows.Controls.TextBlock StatsText;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox FileListBox;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem FileActionMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem FolderActionMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem FileInfoMenuItem;
        
        internal global::System.Windows.Controls.Grid PlaceholderPanel;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox ConnectionListBox;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/UI/Providers/PhoneProviderUI.xaml", System.UriKind.Relative));
            this.RootPanel = ((global::System.Windows.Controls.Grid)(this.FindName("RootPanel")));
            this.ContentPanel = ((global::System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.StatusText = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatusText")));
            this.StatsText = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatsText")));
            this.FileListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("FileListBox")));
            this.FileActionMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("FileActionMenuItem")));
            this.FolderActionMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("FolderActionMenuItem")));
            this.FileInfoMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("FileInfoMenuItem")));
            this.PlaceholderPanel = ((global::System.Windows.Controls.Grid)(this.FindName("PlaceholderPanel")));
            this.ConnectionListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("ConnectionListBox")));
        }
    }
}

#pragma warning restore 1591
