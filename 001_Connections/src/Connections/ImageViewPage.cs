/*
 * Shows one image at a time from a list of file entries and a storage provider taken from App,
 * downloading each image and displaying it in a pan-and-zoom control. On first arrival,
 * OnNavigatedTo reads the start index from the query string, builds the application bar and loads
 * that image. The back and next buttons move currentIndex by one and reload, and the Save menu
 * item writes the current image to the phone's media library. Every path gets its image bytes
 * through GetImageStreamAsync, which builds the address from currentIndex, images and provider.
 */
namespace Connections
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Microsoft.Xna.Framework.Media;
    using ShareFolder;
    using ShareFolder.Resources;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.SlideView;
    
    
    public sealed class ImageViewPage : PhoneApplicationPage
    {
        
        /// <summary>
        /// Position in images of the image on screen. UpdateNavigationButtons disables the buttons
        /// at either end, which keeps it in range: with 3 images, index 2 disables next.
        /// </summary>
        private int currentIndex;
        
        /// <summary>
        /// Stays null until the first navigation, so OnNavigatedTo uses null to tell a first
        /// arrival from a return to the page.
        /// </summary>
        private IStorageProvider provider;
        
        private System.Collections.Generic.List<FileEntry2> images;
        
        private Microsoft.Phone.Shell.ApplicationBarIconButton backButton;
        
        private Microsoft.Phone.Shell.ApplicationBarIconButton nextButton;
        
        internal System.Windows.Controls.Grid RootGrid;
        
        internal Telerik.Windows.Controls.RadBusyIndicator BusyIndicator;
        
        internal System.Windows.Controls.TextBlock StatusText;
        
        internal System.Windows.Controls.Grid ImageContainer;
        
        internal Telerik.Windows.Controls.SlideView.PanAndZoomImage ZoomImage;

        private bool contentLoaded;

        /// <summary>
        /// The same BitmapImage is reused for every image: LoadImageAsync clears its UriSource and
        /// then gives it the new stream.
        /// </summary>
        private BitmapImage bitmap = new BitmapImage();
        
        public ImageViewPage()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// The two buttons are kept in fields so UpdateNavigationButtons can enable or disable them
        /// after each load.
        /// </summary>
        private void BuildApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar();

            backButton = new ApplicationBarIconButton(new System.Uri(("/Images/appbar.arrow.left.rest.png"), UriKind.Relative));
            backButton.Text = AppResources.AppBarBackText;
            backButton.Click += new System.EventHandler(this.btnBack_Click);
            int i = base.ApplicationBar.Buttons.Add(backButton);

            nextButton = new ApplicationBarIconButton(new System.Uri(("/Images/appbar.arrow.right.rest.png"), UriKind.Relative));
            nextButton.Text = AppResources.AppBarNextText;
            nextButton.Click += new System.EventHandler(this.btnNext_Click);
            int ii = base.ApplicationBar.Buttons.Add(nextButton);

            ApplicationBarMenuItem mnuSave = new ApplicationBarMenuItem();
            mnuSave.Text = AppResources.AppBarMenuSaveText;
            mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
            int iii = base.ApplicationBar.MenuItems.Add(mnuSave);
        }

        /// <summary>
        /// While saving, the busy indicator shows and the bar and image are hidden. Any exception
        /// is caught into the local and reported after the await, or the success text is shown
        /// instead. The UI is restored only after the message box is closed.
        /// </summary>
        private async void mnuSave_Click(object sender, System.EventArgs e)
        {
            Exception exception = null;

            this.BusyIndicator.IsRunning = true;

            this.ApplicationBar.IsVisible = false;

            this.ZoomImage.Visibility = System.Windows.Visibility.Collapsed;

            await Task.Run(async () =>
            {
                try
                {
                    using (MediaLibrary library = new MediaLibrary())
                    {
                        using (Stream stream = await this.GetImageStreamAsync())
                        {
                            //Save photo
                            stream.Seek(0, System.IO.SeekOrigin.Begin);

                            library.SavePicture(images[currentIndex].FileName, stream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    //Error
                    exception = ex;
                }
            });

            //Message
            MessageBox.Show((exception != null ? exception.Message : AppResources.SuccesfullySavedText));

            this.BusyIndicator.IsRunning = false;

            this.ApplicationBar.IsVisible = true;

            this.ZoomImage.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Builds the address in one of three ways. Not connected: account name, "/" and file name,
        /// opened with OpenReadAsync. OneDriveService: the entry's Id plus "?type=large".
        /// Otherwise: path "/photos" and file "a.jpg" give "/photos/a.jpg", downloaded with no
        /// cancellation.
        /// </summary>
        private async System.Threading.Tasks.Task<Stream> GetImageStreamAsync()
        {
            string imageURL;

            if (!provider.IsConnected)
            {
                imageURL = provider.GetAccountName() + "/" + images[currentIndex].FileName;
                return await provider.OpenReadAsync(imageURL, TransferMode.Read, null);
            }

            if (provider.GetType() == typeof(OneDriveService))
            {
                imageURL = images[currentIndex].Id;
                imageURL += "?type=large";
            }
            else
                imageURL = images[currentIndex].Path + "/" + images[currentIndex].FileName;

            var stream = await provider.DownloadAsync(imageURL, null, CancellationToken.None, true);
            return stream;
        }

        private async System.Threading.Tasks.Task LoadImageAsync()
        {
            Exception exception = null;
            try
            {
                if (this.bitmap != null)
                    this.bitmap.UriSource = null;

                // Replaces the zoom control with a new one, so each image starts at fit-screen
                // zoom with a 5x maximum.
                this.ImageContainer.Children.Remove(this.ZoomImage);
                this.ZoomImage = null;

                //Zoom control
                this.ZoomImage = new PanAndZoomImage();
                this.ZoomImage.ZoomMode = ImageZoomMode.FitScreen;
                this.ZoomImage.MaximumZoom = 5.0;
                this.ImageContainer.Children.Add(this.ZoomImage);

                this.StatusText.Text = AppResources.LoadingImageText;

                // Disabling the page and hiding the bar stop a second load from starting while
                // this one downloads.
                this.IsEnabled = false;

                this.ApplicationBar.IsVisible = false;

                this.BusyIndicator.IsRunning = true;

                using (Stream streamImageExternal = await GetImageStreamAsync())
                {
                    //Show
                    BitmapImage image = this.bitmap;

                    // SetSource reads the stream synchronously, so the stream is disposed only
                    // after decoding, or when decoding fails; disposing earlier would leave the
                    // bitmap without data.
                    image.SetSource(streamImageExternal);
                }

                // Set the image as the Source for the PanAndZoomImage control.                   
                this.ZoomImage.Source = this.bitmap;
            }
            catch (Exception ex)
            {
                // On failure the control is left empty. After the error message, the status and
                // buttons are still updated below.
                this.ZoomImage.Source = null;

                exception = ex;
            }

            if (exception != null)
            {
                var r = MessageBox.Show(AppResources.ErrorGettingImageMsgText);
            }

            //Flags
            this.UpdateNavigationButtons();

            // For index 0 of 5 images where the file is "a.jpg", this shows "1 of 5 • a.jpg".
            this.StatusText.Text = string.Format("{0} of {1} • {2}", this.currentIndex + 1, images.Count(), images[currentIndex].FileName);

            this.IsEnabled = true;

            this.ApplicationBar.IsVisible = true;

            this.BusyIndicator.IsRunning = false;
        }

        /// <summary>
        /// With a single image, both buttons end up disabled.
        /// </summary>
        private void UpdateNavigationButtons()
        {
            if (this.currentIndex == 0)
                this.backButton.IsEnabled = false;
            else
                this.backButton.IsEnabled = true;

            if (this.currentIndex == (images.Count() - 1))
            {
                this.nextButton.IsEnabled = false;
            }
            else
                //Next
                this.nextButton.IsEnabled = true;
        }

        /// <summary>
        /// When the page is returned to, provider is already set, so nothing reloads. Only a
        /// RemoteFileService2 provider reconnects.
        /// </summary>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (provider == null)
            {
                // int.Parse throws if ImageIndex is missing or is not a number.
                this.currentIndex = int.Parse(this.NavigationContext.QueryString["ImageIndex"]);

                //Get from app
                provider = App.SelectedProvider;

                images = App.SelectedImages;

                this.BuildApplicationBar();

                await this.LoadImageAsync();
            }
            else if (provider.GetType() == typeof(RemoteFileService2))
            {
                await provider.ConnectAsync();
            }
        }

        private async void btnBack_Click(object sender, System.EventArgs e)
        {
            // The index changes before the load so LoadImageAsync reads the new entry. It relies
            // on the back button being disabled at index 0.
            this.currentIndex = this.currentIndex - 1;
            await this.LoadImageAsync();
        }

        private async void btnNext_Click(object sender, System.EventArgs e)
        {
            // Relies on the next button being disabled at the last index.
            this.currentIndex = this.currentIndex + 1;
            await this.LoadImageAsync();
        }

        /// <summary>
        /// Loads the XAML once, guarded by contentLoaded, and then binds the fields to elements
        /// whose XAML names differ from the field names.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (contentLoaded)
                return;
            this.contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri(("/ShareFolder;component/ImageViewer/ImageViewer.xaml"), System.UriKind.Relative));
            this.RootGrid = (System.Windows.Controls.Grid)(this.FindName(("LayoutRoot")));
            this.BusyIndicator = (Telerik.Windows.Controls.RadBusyIndicator)(this.FindName(("busyMain")));
            this.StatusText = (System.Windows.Controls.TextBlock)(this.FindName(("txtTop")));
            this.ImageContainer = (System.Windows.Controls.Grid)(this.FindName(("ContentPanel")));
            this.ZoomImage = (Telerik.Windows.Controls.SlideView.PanAndZoomImage)(this.FindName(("imgMain")));
        }
    }
}
