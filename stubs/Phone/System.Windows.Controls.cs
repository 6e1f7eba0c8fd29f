// Stand-in for the phone platform (Silverlight's System.Windows.Controls): plain state, no rendering.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Page : UserControl
    {
        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void RaiseNavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void RaiseNavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }
    }

    /// <summary>
    /// Navigates by URI to the page whose view has that path in the application's assembly, keeping
    /// a back stack.
    /// </summary>
    public class Frame : ContentControl
    {
        private readonly Stack<Uri> backStack = new Stack<Uri>();

        public Uri Source { get; private set; }

        public IEnumerable<JournalEntry> BackStack
        {
            get
            {
                foreach (Uri uri in backStack)
                {
                    yield return new JournalEntry(uri);
                }
            }
        }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Uri source)
        {
            if (Source != null)
            {
                backStack.Push(Source);
            }
            return Show(source, NavigationMode.New);
        }

        public void GoBack()
        {
            Show(backStack.Pop(), NavigationMode.Back);
        }

        public JournalEntry RemoveBackEntry()
        {
            return backStack.Count == 0 ? null : new JournalEntry(backStack.Pop());
        }

        private bool Show(Uri source, NavigationMode mode)
        {
            object page;
            try
            {
                string path = source.OriginalString.Split('?')[0];
                Type pageType = XamlLoader.FindViewClass(Application.Current.GetType().Assembly, path)
                    ?? throw new InvalidOperationException("No page has the view " + path + ".");
                page = Activator.CreateInstance(pageType);
            }
            catch (Exception ex)
            {
                NavigationFailedEventArgs failed = new NavigationFailedEventArgs(source, ex);
                NavigationFailed?.Invoke(this, failed);
                if (!failed.Handled)
                {
                    throw;
                }
                return false;
            }
            NavigationEventArgs args = new NavigationEventArgs(page, source, mode);
            (Content as Page)?.RaiseNavigatedFrom(args);
            Content = page;
            Source = source;
            Navigated?.Invoke(this, args);
            (page as Page)?.RaiseNavigatedTo(args);
            return true;
        }
    }
}

