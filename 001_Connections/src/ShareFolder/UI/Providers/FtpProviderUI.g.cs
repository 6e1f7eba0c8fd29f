#pragma warning disable 1591

namespace ShareFolder.UI.Providers {
    
    
    /// <summary>
    /// The part of FtpProviderUI that its view (FtpProviderUI.xaml) gives.
    /// </summary>
    public partial class FtpProviderUI {
        
        internal global::System.Windows.Controls.Grid RootGrid;
        
        internal global::System.Windows.Controls.Grid ProgressGrid;
        
        internal global::System.Windows.Controls.TextBlock StatusText;
        
        internal global::System.Windows.Controls.TextBlock FileStatsText;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox FileListBox;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem OpenMenuItem;
        
        internal global::System.Windows.Controls.Grid MessageGrid;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox ConnectionListBox;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/UI/Providers/FtpProviderUI.xaml", System.UriKind.Relative));
            this.RootGrid = ((global::System.Windows.Controls.Grid)(this.FindName("RootGrid")));
            this.ProgressGrid = ((global::System.Windows.Controls.Grid)(this.FindName("ProgressGrid")));
            this.StatusText = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatusText")));
            this.FileStatsText = ((global::System.Windows.Controls.TextBlock)(this.FindName("FileStatsText")));
            this.FileListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("FileListBox")));
            this.OpenMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("OpenMenuItem")));
            this.MessageGrid = ((global::System.Windows.Controls.Grid)(this.FindName("MessageGrid")));
            this.ConnectionListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("ConnectionListBox")));
        }
    }
}

#pragma warning restore 1591
