namespace ShareFolder.Business
{
    /// <summary>
    /// The app's settings that the phone provider reads, at their defaults.
    /// </summary>
    public class Config
    {
        public static readonly Config Default = new Config();

        public bool UseLocationList = true;
        public bool EZShare = true;
        public bool TransparentTile = true;
        public bool TileBackgroundImageBorder = true;
        public int MaximumTumbnails = 20;
    }
}
