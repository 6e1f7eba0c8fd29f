#pragma warning disable 1591

namespace ShareFolder.UI.Providers {
    
    
    /// <summary>
    /// The part of OneDriveProviderUI that its view (OneDriveProviderUI.xaml) gives.
    /// </summary>
    public partial class OneDriveProviderUI {
        
        internal global::Microsoft.Live.Controls.SignInButton SignInButton;
        
        internal global::System.Windows.Controls.TextBlock PathText;
        
        internal global::System.Windows.Controls.Grid LoadingGrid;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox FileListBox;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem OpenMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem RenameMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem DeleteLocalMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem ShareSkyMenuItem;
        
        internal global::System.Windows.Controls.Grid FooterGrid;
        
        internal global::System.Windows.Controls.TextBlock StatsText;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/UI/Providers/OneDriveProviderUI.xaml", System.UriKind.Relative));
            this.SignInButton = ((global::Microsoft.Live.Controls.SignInButton)(this.FindName("SignInButton")));
            this.PathText = ((global::System.Windows.Controls.TextBlock)(this.FindName("PathText")));
            this.LoadingGrid = ((global::System.Windows.Controls.Grid)(this.FindName("LoadingGrid")));
            this.FileListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("FileListBox")));
            this.OpenMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("OpenMenuItem")));
            this.RenameMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("RenameMenuItem")));
            this.DeleteLocalMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("DeleteLocalMenuItem")));
            this.ShareSkyMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("ShareSkyMenuItem")));
            this.FooterGrid = ((global::System.Windows.Controls.Grid)(this.FindName("FooterGrid")));
            this.StatsText = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatsText")));
        }
    }
}

#pragma warning restore 1591
