// Stand-in for the phone platform (Silverlight's System.Windows.Controls): plain state, no rendering.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;

        public Brush Background { get; set; }

        /// <summary>Takes the focus: answers true, nothing else happens.</summary>
        public bool Focus()
        {
            return true;
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set { content = Adopt(this, value); }
        }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set { content = Adopt(this, value); }
        }
    }

    /// <summary>Elements held by an owner; each one added gets the owner as its parent.</summary>
    public abstract class PresentationFrameworkCollection<T> : Collection<T>
    {
        private readonly DependencyObject owner;

        internal PresentationFrameworkCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, FrameworkElement.Adopt(owner, item));
            Changed();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, FrameworkElement.Adopt(owner, item));
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Changed();
        }

        /// <summary>Runs after the collection changed.</summary>
        internal virtual void Changed()
        {
        }
    }

    /// <summary>A panel's children.</summary>
    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        internal UIElementCollection(DependencyObject owner) : base(owner)
        {
        }
    }

    /// <summary>An ItemsControl's items; a change is handed on to the control.</summary>
    public sealed class ItemCollection : PresentationFrameworkCollection<object>
    {
        private readonly ItemsControl owner;

        internal ItemCollection(ItemsControl owner) : base(owner)
        {
            this.owner = owner;
        }

        internal override void Changed()
        {
            owner.OnItemsChanged();
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));

        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();

        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    /// <summary>Typing sets Text (null reads as empty), which a two-way binding hands on to its source.</summary>
    public class TextBox : Control
    {
        private string text = "";

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; XamlLoader.TargetChanged(this, nameof(Text)); }
        }
    }

    public class PasswordBox : Control
    {
        private string password = "";

        public string Password
        {
            get { return password; }
            set { password = value ?? ""; XamlLoader.TargetChanged(this, nameof(Password)); }
        }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ProgressBar : RangeBase
    {
    }

    public class Slider : RangeBase
    {
    }

    public class ComboBox : Selector
    {
    }

    public class ScrollViewer : ContentControl
    {
    }

    /// <summary>Items holds the items added one by one; ItemsSource, when set, is what is shown.</summary>
    public class ItemsControl : Control
    {
        public ItemsControl()
        {
            Items = new ItemCollection(this);
        }

        public ItemCollection Items { get; }

        /// <summary>
        /// Items and ItemsSource can both be used here, with ItemsSource winning in Shown;
        /// Silverlight refuses changes to Items while ItemsSource is set.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>The items shown: those of ItemsSource when it is set, else Items.</summary>
        internal IList<object> Shown
        {
            get { return ItemsSource?.Cast<object>().ToList() ?? (IList<object>)Items; }
        }

        /// <summary>Runs after Items changed.</summary>
        internal virtual void OnItemsChanged()
        {
        }
    }

    public class ListBox : Selector
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Page : UserControl
    {
        private NavigationService navigationService;

        /// <summary>
        /// Navigates the frame that shows this page (its parent, set when the frame shows it), or
        /// else the application's root frame.
        /// </summary>
        public NavigationService NavigationService
        {
            get { return navigationService ??= new NavigationService(() => Parent as Frame ?? Application.Current?.RootVisual as Frame); }
        }

        /// <summary>The query of the URI the page was shown for, set by the frame before OnNavigatedTo.</summary>
        public NavigationContext NavigationContext { get; internal set; } = new NavigationContext(null);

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
        /// <summary>The pages left, newest first, each with the URI it was shown for.</summary>
        private readonly Stack<(Uri Source, object Page)> backStack = new Stack<(Uri Source, object Page)>();

        public Uri Source { get; private set; }

        public IEnumerable<JournalEntry> BackStack
        {
            get
            {
                foreach ((Uri Source, object Page) entry in backStack)
                {
                    yield return new JournalEntry(entry.Source);
                }
            }
        }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>
        /// The whole navigation runs before this returns: the old page's OnNavigatedFrom,
        /// Navigated, then the new page's OnNavigatedTo and Loaded. Silverlight's Navigate only
        /// starts an asynchronous navigation.
        /// </summary>
        public bool Navigate(Uri source)
        {
            if (Source != null)
            {
                backStack.Push((Source, Content));
            }
            return Show(source, NavigationMode.New, null);
        }

        /// <summary>Shows again the page that was left, the same instance.</summary>
        public void GoBack()
        {
            (Uri Source, object Page) entry = backStack.Pop();
            Show(entry.Source, NavigationMode.Back, entry.Page);
        }

        public JournalEntry RemoveBackEntry()
        {
            return backStack.Count == 0 ? null : new JournalEntry(backStack.Pop().Source);
        }

        private bool Show(Uri source, NavigationMode mode, object page)
        {
            try
            {
                string path = source.OriginalString.Split('?')[0];
                Type pageType = XamlLoader.FindViewClass(Application.Current.GetType().Assembly, path)
                    ?? throw new InvalidOperationException("No page has the view " + path + ".");
                page = page ?? Activator.CreateInstance(pageType);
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
            if (page is Page shown)
            {
                shown.NavigationContext = new NavigationContext(source);
            }
            NavigationEventArgs args = new NavigationEventArgs(page, source, mode);
            (Content as Page)?.RaiseNavigatedFrom(args);
            Content = page;
            Source = source;
            Navigated?.Invoke(this, args);
            (page as Page)?.RaiseNavigatedTo(args);
            (page as FrameworkElement)?.RaiseLoaded();
            return true;
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// Raises Click even when IsEnabled is false, whereas a disabled Silverlight button gives
        /// no Click.
        /// </summary>
        public void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;

        /// <summary>A change is handed on to its two-way bindings; setting it to true raises Checked.</summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                XamlLoader.TargetChanged(this, nameof(IsChecked));
                // Only Checked is raised; setting false or null raises nothing here, where
                // Silverlight raises Unchecked or Indeterminate.
                if (value == true)
                {
                    Checked?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                }
            }
        }

        public event RoutedEventHandler Checked;
    }

    public abstract class RangeBase : Control
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; } = 1;

        /// <summary>
        /// Not kept between Minimum and Maximum, unlike Silverlight, which coerces Value into that
        /// range.
        /// </summary>
        public double Value { get; set; }
    }

    /// <summary>Setting SelectedItem raises SelectionChanged when it changes.</summary>
    public class Selector : ItemsControl
    {
        private object selectedItem;

        /// <summary>
        /// Removing the selected item from Items leaves it selected, because a Selector does
        /// nothing when its items change; Silverlight clears the selection then.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                {
                    return;
                }
                object old = selectedItem;
                selectedItem = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                    old == null ? new object[0] : new[] { old }, value == null ? new object[0] : new[] { value }));
            }
        }

        /// <summary>The place of SelectedItem among the items shown (ItemsSource, else Items); -1 for none.</summary>
        public int SelectedIndex
        {
            get { return selectedItem == null ? -1 : Shown.IndexOf(selectedItem); }
            set { SelectedItem = value < 0 ? null : Shown[value]; }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }
}
