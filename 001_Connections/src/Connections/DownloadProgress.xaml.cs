/*
 * A user control that loads its XAML layout once, when constructed, and then looks up the element
 * named imgSernder to fill LogoImage.
 */
#pragma warning disable 1591

namespace Connections {
    
    
    public sealed class LogoControl : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Image LogoImage;
        
        private bool _contentLoaded;
        
        public LogoControl() {
            this.InitializeComponent();
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/UI/DownloadProgress.xaml", System.UriKind.Relative));
            this.LogoImage = ((System.Windows.Controls.Image)(this.FindName("imgSernder")));
        }
    }
}

#pragma warning restore 1591
