#pragma warning disable 1591

namespace Connections {
    
    
    /// <summary>
    /// The part of WebDavConnectionPage that its view (ChooseWebDavPage.xaml) gives.
    /// </summary>
    public sealed partial class WebDavConnectionPage {
        
        internal global::Telerik.Windows.Controls.RadTextBox ConnectionNameBox;
        
        internal global::Telerik.Windows.Controls.RadTextBox HostNameBox;
        
        internal global::Telerik.Windows.Controls.RadTextBox RemotePathBox;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/WebDavConnectionConfigPage.xaml", System.UriKind.Relative));
            this.ConnectionNameBox = ((global::Telerik.Windows.Controls.RadTextBox)(this.FindName("ConnectionNameBox")));
            this.HostNameBox = ((global::Telerik.Windows.Controls.RadTextBox)(this.FindName("HostNameBox")));
            this.RemotePathBox = ((global::Telerik.Windows.Controls.RadTextBox)(this.FindName("RemotePathBox")));
        }
    }
}

#pragma warning restore 1591
