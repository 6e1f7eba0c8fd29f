#pragma warning disable 1591

namespace ShareFolder.UI.Providers {
    
    
    /// <summary>
    /// The part of SmbProviderUI that its view (SmbProviderUI.xaml) gives.
    /// </summary>
    public partial class SmbProviderUI {
        
        internal global::System.Windows.Controls.Grid LayoutRoot;
        
        internal global::System.Windows.Controls.Grid ProgressPanel;
        
        internal global::System.Windows.Controls.TextBlock StatusText;
        
        internal global::System.Windows.Controls.TextBlock StatsText;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox FileListBox;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem MenuRenameItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem MenuDeleteItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem MenuOpenItem;
        
        internal global::System.Windows.Controls.Grid EmptyStatePanel;
        
        internal global::Telerik.Windows.Controls.RadDataBoundListBox ConnectionListBox;
        
        internal global::Telerik.Windows.Controls.RadContextMenu ConnectionContextMenu;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem MenuEditItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem MenuPinItem;
        
        internal global::Telerik.Windows.Controls.RadContextMenuItem MenuRemoveItem;
        
        internal global::Telerik.Windows.Controls.RadImageButton RefreshButton;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/UI/Providers/SmbProviderUI.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((global::System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.ProgressPanel = ((global::System.Windows.Controls.Grid)(this.FindName("ProgressPanel")));
            this.StatusText = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatusText")));
            this.StatsText = ((global::System.Windows.Controls.TextBlock)(this.FindName("StatsText")));
            this.FileListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("FileListBox")));
            this.MenuRenameItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("MenuRenameItem")));
            this.MenuDeleteItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("MenuDeleteItem")));
            this.MenuOpenItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("MenuOpenItem")));
            this.EmptyStatePanel = ((global::System.Windows.Controls.Grid)(this.FindName("EmptyStatePanel")));
            this.ConnectionListBox = ((global::Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("ConnectionListBox")));
            this.ConnectionContextMenu = ((global::Telerik.Windows.Controls.RadContextMenu)(this.FindName("ConnectionContextMenu")));
            this.MenuEditItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("MenuEditItem")));
            this.MenuPinItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("MenuPinItem")));
            this.MenuRemoveItem = ((global::Telerik.Windows.Controls.RadContextMenuItem)(this.FindName("MenuRemoveItem")));
            this.RefreshButton = ((global::Telerik.Windows.Controls.RadImageButton)(this.FindName("RefreshButton")));
        }
    }
}

#pragma warning restore 1591
