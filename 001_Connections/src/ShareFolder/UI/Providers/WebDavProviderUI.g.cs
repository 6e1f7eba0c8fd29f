#pragma warning disable 1591

namespace ShareFolder.UI.Providers {
    
    
    /// <summary>
    /// The part of WebDavProviderUI that its view (WebDavProviderUI.xaml) gives.
    /// </summary>
    public partial class WebDavProviderUI {
        
        internal global::System.Windows.Controls.Grid mainPanel;
        
        internal global::System.Windows.Controls.Grid progressGrid;
        
        internal global::System.Windows.Controls.TextBlock statusText;
        
        internal global::System.Windows.Controls.TextBlock statsText;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox fileListBox;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem fileOnlyMenuItem;
        
        internal global::System.Windows.Controls.Grid emptyGrid;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox connectionListBox;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/UI/Providers/WebDavProviderUI.xaml", System.UriKind.Relative));
            this.mainPanel = ((global::System.Windows.Controls.Grid)(this.FindName("mainPanel")));
            this.progressGrid = ((global::System.Windows.Controls.Grid)(this.FindName("progressGrid")));
            this.statusText = ((global::System.Windows.Controls.TextBlock)(this.FindName("statusText")));
            this.statsText = ((global::System.Windows.Controls.TextBlock)(this.FindName("statsText")));
            this.fileListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("fileListBox")));
            this.fileOnlyMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("fileOnlyMenuItem")));
            this.emptyGrid = ((global::System.Windows.Controls.Grid)(this.FindName("emptyGrid")));
            this.connectionListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("connectionListBox")));
        }
    }
}

#pragma warning restore 1591
