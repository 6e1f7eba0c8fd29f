// Stand-in for AdDuplex's ad banner (AdDuplex.AdControl): it keeps its app id; no ad is shown.
namespace AdDuplex
{
    public class AdControl : System.Windows.Controls.Control
    {
        public string AppId { get; set; }
    }
}
