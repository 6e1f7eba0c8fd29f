#pragma warning disable 1591

namespace Connections {
    
    
    /// <summary>
    /// The part of LetterPicker that its view (LetterPicker.xaml) gives.
    /// </summary>
    public sealed partial class LetterPicker {
        
        internal global::Telerik.Windows.Controls.RadModalWindow letterWindow;
        
        internal global::System.Windows.Controls.Grid layoutGrid;
        
        internal global::System.Windows.Controls.Button clearButton;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/LetterPicker.xaml", System.UriKind.Relative));
            this.letterWindow = ((global::Telerik.Windows.Controls.RadModalWindow)(this.FindName("letterWindow")));
            this.layoutGrid = ((global::System.Windows.Controls.Grid)(this.FindName("layoutGrid")));
            this.clearButton = ((global::System.Windows.Controls.Button)(this.FindName("clearButton")));
        }
    }
    
    /// <summary>
    /// The part of FileNameView that its view (FileNameView.xaml) gives.
    /// </summary>
    public sealed partial class FileNameView {
        
        internal global::System.Windows.Controls.Canvas canvasRoot;
        
        internal global::System.Windows.Controls.TextBlock fileNameText;
        
        internal global::System.Windows.Controls.TextBlock statusText;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/FileNameView.xaml", System.UriKind.Relative));
            this.canvasRoot = ((global::System.Windows.Controls.Canvas)(this.FindName("canvasRoot")));
            this.fileNameText = ((global::System.Windows.Controls.TextBlock)(this.FindName("fileNameText")));
            this.statusText = ((global::System.Windows.Controls.TextBlock)(this.FindName("statusText")));
        }
    }
}

#pragma warning restore 1591
