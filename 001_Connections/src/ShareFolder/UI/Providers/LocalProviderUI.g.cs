#pragma warning disable 1591

namespace ShareFolder.UI.Providers {
    
    
    /// <summary>
    /// The part of LocalProviderUI that its view (LocalProviderUI.xaml) gives.
    /// </summary>
    public partial class LocalProviderUI {
        
        internal global::System.Windows.Controls.Grid ContentGrid;
        
        internal global::System.Windows.Controls.TextBlock StatusText;
        
        internal global::System.Windows.Controls.TextBlock StatsText;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox FileListBox;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem OpenMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem SaveToGalleryMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem SaveRingtoneMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem DeleteMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem RenameMenuItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem EmailMenuItem;
        
        internal global::System.Windows.Controls.Grid LoadingGrid;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/UI/Providers/LocalProviderUI.xaml", System.UriKind.Relative));
            this.ContentGrid = ((global::System.Windows.Controls.Grid)(this.FindName("ContentGrid")));
            this.StatusText = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatusText")));
            this.StatsText = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatsText")));
            this.FileListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("FileListBox")));
            this.OpenMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("OpenMenuItem")));
            this.SaveToGalleryMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("SaveToGalleryMenuItem")));
            this.SaveRingtoneMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("SaveRingtoneMenuItem")));
            this.DeleteMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("DeleteMenuItem")));
            this.RenameMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("RenameMenuItem")));
            this.EmailMenuItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("EmailMenuItem")));
            this.LoadingGrid = ((global::System.Windows.Controls.Grid)(this.FindName("LoadingGrid")));
        }
    }
}

#pragma warning restore 1591
