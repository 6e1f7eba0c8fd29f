namespace ShareFolder.UI
{
    /// <summary>
    /// The app bar's icon files, as <see cref="AppBarUtil.AddIconButton"/> takes them.
    /// </summary>
    public static class AppBarIconPath
    {
        public const string save = "appbar.save.rest.png";
        public const string close = "appbar.close.rest.png";
    }
}
