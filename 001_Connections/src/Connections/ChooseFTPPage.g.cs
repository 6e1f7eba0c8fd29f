#pragma warning disable 1591

namespace Connections {
    
    
    /// <summary>
    /// The part of FtpConnectionPage that its view (ChooseFTPPage.xaml) gives.
    /// </summary>
    public sealed partial class FtpConnectionPage {
        
        internal global::Telerik.Windows.Controls.RadTextBox ConnectionNameBox;
        
        internal global::Telerik.Windows.Controls.RadTextBox HostNameBox;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/BasicProtocol/FtpConnectionDetails.xaml", System.UriKind.Relative));
            this.ConnectionNameBox = ((global::Telerik.Windows.Controls.RadTextBox)(this.FindName("ConnectionNameBox")));
            this.HostNameBox = ((global::Telerik.Windows.Controls.RadTextBox)(this.FindName("HostNameBox")));
        }
    }
}

#pragma warning restore 1591
