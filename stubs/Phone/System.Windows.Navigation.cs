// Stand-in for the phone platform (Silverlight's System.Windows.Navigation): plain state.
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows.Navigation
{
    /// <summary>A page's way to its frame: each call goes to the frame the page gets at that moment.</summary>
    public sealed class NavigationService
    {
        private readonly Func<Frame> frame;

        internal NavigationService(Func<Frame> frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return Frame.CanGoBack; }
        }

        private Frame Frame
        {
            get { return frame() ?? throw new InvalidOperationException("The page is in no frame."); }
        }

        public bool Navigate(Uri source)
        {
            return Frame.Navigate(source);
        }

        public void GoBack()
        {
            Frame.GoBack();
        }
    }

    /// <summary>The query string of the URI a page was shown for, its values unescaped.</summary>
    public sealed class NavigationContext
    {
        internal NavigationContext(Uri source)
        {
            string uri = source?.OriginalString ?? "";
            int query = uri.IndexOf('?');
            if (query < 0)
            {
                return;
            }
            foreach (string pair in uri.Substring(query + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                QueryString[Uri.UnescapeDataString(key)] = equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1));
            }
        }

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode)
        {
            Content = content;
            Uri = uri;
            NavigationMode = mode;
        }

        public object Content { get; }

        public Uri Uri { get; }

        public NavigationMode NavigationMode { get; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class JournalEntry
    {
        public JournalEntry(Uri source)
        {
            Source = source;
        }

        public Uri Source { get; }
    }
}
