/*
 * A user control that loads its layout from a packaged XAML resource once and keeps a reference to
 * the image element that markup defines.
 */
namespace Connections {
    using System;
    using System.Diagnostics;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;

    public sealed class LogoControl2 : UserControl {
        internal Image LogoImage;

        private bool contentLoaded;

        public LogoControl2() {
            this.InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri(@"/ShareFolder;component/Controls/ucStackPanelBackground.xaml", System.UriKind.Relative));
            this.LogoImage = ((System.Windows.Controls.Image)(this.FindName(@"pvImage")));
        }
    }
}
