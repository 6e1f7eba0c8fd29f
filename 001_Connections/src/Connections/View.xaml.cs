/*
 * This page plays a video from the selected remote provider by starting a local HTTP server over
 * it and pointing a MediaPlayer at that server through the device's Wi-Fi address. On the first
 * navigation it starts a FileServerHost for App.SelectedVideo, builds the stream URL, and adds the
 * player to the grid. Later arrivals at the same page instance go back instead. When leaving the
 * page, a running server is stopped along with the player, and the provider cache is flushed.
 */
using Microsoft.Phone.Controls;
using Microsoft.PlayerFramework;
using ShareFolder;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace Connections
{
    public sealed partial class VideoPlayerPage : PhoneApplicationPage
    {
        RemoteFileService2 provider;
        FileServerHost mediaServer;
        MediaPlayer mediaPlayer;
        public VideoPlayerPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first host name with IP information whose adapter has IANA interface type 71, the
        /// IEEE 802.11 wireless type, is returned.
        /// </summary>
        private string GetIP()
        {
            var hostnames = Windows.Networking.Connectivity.NetworkInformation.GetHostNames();
            foreach (var hn in hostnames)
            {
                if (hn.IPInformation != null)
                {
                    var adapterType = hn.IPInformation.NetworkAdapter.IanaInterfaceType;
                    if (adapterType == 71)
                    {
                        return hn.CanonicalName;
                    }
                }
            }

            // Null means no Wi-Fi adapter has an address, which leaves the source below with no
            // host.
            return null;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // A non-null provider marks that the server was already set up, so a return visit goes
            // back rather than starting a second server.
            if (provider == null)
            {
                provider =
                    App.SelectedProvider as RemoteFileService2;
                mediaServer = new FileServerHost(provider, App.SelectedVideo);
                mediaServer.Start();
                String ip = GetIP();
                mediaPlayer = new MediaPlayer();
                mediaPlayer.AutoLoad = true;
                // The port is read as a 32-bit value from embedded data and cast to ushort, and
                // the player requests the server's videofeed path.
                mediaPlayer.Source = new System.Uri(String.Format("http://{0}:{1}/videofeed", ip, (ushort)EmbeddedDataReader.ReadInt32(2392)));
                mediaPlayer.SetValue(Grid.RowProperty, 0);
                ContentGrid.Children.Add(this.mediaPlayer);
            }
            else
                this.NavigationService.GoBack();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Cleanup runs only while the server is up, so the player, server and cache are each
            // stopped or flushed once.
            if (mediaServer.IsRunning)
            {
                mediaPlayer.Stop();
                mediaServer.Stop();
                provider.FlushCacheAsync();
            }
        }
    }
}
