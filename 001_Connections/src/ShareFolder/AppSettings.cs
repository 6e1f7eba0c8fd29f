namespace ShareFolder
{
    /// <summary>
    /// The app's state across pages.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// The navigation URL of the pinned tile the app was started from; empty when it was not.
        /// </summary>
        public static string PinnedUrl { get; set; } = "";
    }
}
