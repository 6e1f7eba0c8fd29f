#pragma warning disable 1591

namespace Connections {
    
    
    /// <summary>
    /// The part of VideoPlayerPage that its view (View.xaml) gives.
    /// </summary>
    public sealed partial class VideoPlayerPage {
        
        internal global::System.Windows.Controls.Grid ContentGrid;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/View.xaml", System.UriKind.Relative));
            this.ContentGrid = ((global::System.Windows.Controls.Grid)(this.FindName("ContentGrid")));
        }
    }
}

#pragma warning restore 1591
