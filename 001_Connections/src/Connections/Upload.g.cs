#pragma warning disable 1591

namespace Connections {
    
    
    /// <summary>
    /// The part of DownloadPage that its view (Upload.xaml) gives.
    /// </summary>
    public sealed partial class DownloadPage {
        
        internal global::System.Windows.Controls.Grid ProgressGrid;
        
        internal global::System.Windows.Controls.StackPanel StartPanel;
        
        internal global::System.Windows.Controls.TextBlock StatusLabel;
        
        internal global::System.Windows.Controls.ProgressBar DownloadProgress;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/Upload.xaml", System.UriKind.Relative));
            this.ProgressGrid = ((global::System.Windows.Controls.Grid)(this.FindName("ProgressGrid")));
            this.StartPanel = ((global::System.Windows.Controls.StackPanel)(this.FindName("StartPanel")));
            this.StatusLabel = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatusLabel")));
            this.DownloadProgress = ((global::System.Windows.Controls.ProgressBar)(this.FindName("DownloadProgress")));
        }
    }
}

#pragma warning restore 1591
