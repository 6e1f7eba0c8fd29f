// Stand-in for the Player Framework's video player (Microsoft.PlayerFramework.MediaPlayer): it
// keeps its source; nothing is played.
namespace Microsoft.PlayerFramework
{
    public class MediaPlayer : System.Windows.Controls.ContentControl
    {
        public bool AutoLoad { get; set; }

        public System.Uri Source { get; set; }

        public void Stop()
        {
        }
    }
}
