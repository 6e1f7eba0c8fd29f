// Stand-in for the phone platform (Silverlight's System.Windows): plain state, no rendering.
// Views are read by XamlLoader (System.Windows.Markup.cs).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public SilverlightHost Host { get; } = new SilverlightHost();

        /// <summary>
        /// Nothing here raises this event. On the phone it is raised for an exception that no code
        /// caught.
        /// </summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// A file of the application by its path ("/Images/a.png" or "/Assembly;component/Images/a.png"):
        /// a resource of the application's assembly with that name, else the file under the program's
        /// folder; null when there is neither.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = uriResource.OriginalString;
            int component = path.IndexOf(";component/", StringComparison.Ordinal);
            path = component < 0 ? path.TrimStart('/') : path.Substring(component + ";component/".Length);
            Stream stream = Current?.GetType().Assembly.GetManifestResourceStream(path);
            string file = Path.Combine(AppContext.BaseDirectory, path);
            if (stream == null && File.Exists(file))
            {
                stream = File.OpenRead(file);
            }
            return stream == null ? null : new StreamResourceInfo(stream, null);
        }

        /// <summary>Reads the view at "/Assembly;component/Path" into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public enum FlowDirection { LeftToRight, RightToLeft }

    public enum Visibility { Visible, Collapsed }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }

    /// <summary>Prints the message instead of showing it, and answers OK.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("MessageBox: " + (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    /// <summary>Holds the values set through dependency properties (attached ones too).</summary>
    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }

        public object GetValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out object value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            values[dp] = value;
        }
    }

    public sealed class DependencyProperty
    {
        private DependencyProperty(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        internal object DefaultValue { get; }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // Only the default value is kept, and the name, type and owner are ignored. So
            // SetValue takes a value of any type here and calls no change callback, whereas the
            // phone checks the value's type against the registered one.
            return new DependencyProperty(typeMetadata?.DefaultValue);
        }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public event EventHandler<GestureEventArgs> Tap;

        /// <summary>
        /// Tap is raised only when this method is called. The phone raises it from touch input.
        /// </summary>
        public void RaiseTap(GestureEventArgs e)
        {
            Tap?.Invoke(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }

        private object dataContext;

        /// <summary>Setting it binds this element and the ones it holds to the new data.</summary>
        public object DataContext
        {
            // The getter gives only the value set on this element. On the phone, an element with
            // none gives the DataContext it inherits from its parent, which XamlLoader.DataOf
            // finds here by walking up Parent instead.
            get { return dataContext; }
            set { dataContext = value; XamlLoader.DataContextChanged(this); }
        }

        internal List<XamlLoader.Binding> Bindings { get; } = new List<XamlLoader.Binding>();

        public XmlLanguage Language { get; set; }

        public FlowDirection FlowDirection { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public Thickness Margin { get; set; }

        public double Width { get; set; } = double.NaN;

        public object Tag { get; set; }

        /// <summary>The element that holds this one (panel, content or child); set when it is added.</summary>
        public DependencyObject Parent { get; internal set; }

        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Loaded is raised only when this method is called. The phone raises it when the element
        /// joins the live visual tree.
        /// </summary>
        public void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        /// <summary>Finds an element named in the view that was loaded into this element.</summary>
        public object FindName(string name)
        {
            return XamlLoader.FindName(this, name);
        }

        /// <summary>Makes this element the parent of the one given, and returns it.</summary>
        internal static T Adopt<T>(DependencyObject parent, T child)
        {
            if (child is FrameworkElement element)
            {
                element.Parent = parent;
            }
            return child;
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        /// <summary>Reads "all", "leftRight,topBottom" or "left,top,right,bottom", as a view writes it.</summary>
        public static Thickness Parse(string text)
        {
            double[] v = Array.ConvertAll(text.Split(','), part => double.Parse(part, CultureInfo.InvariantCulture));
            return v.Length == 1 ? new Thickness(v[0]) : v.Length == 2 ? new Thickness(v[0], v[1], v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
        }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }

        public double Value { get; }

        public GridUnitType GridUnitType { get; }

        /// <summary>Reads "Auto", "*", "2*" or a number of pixels, as a view writes it.</summary>
        public static GridLength Parse(string text)
        {
            if (text == "Auto")
            {
                return Auto;
            }
            if (text.EndsWith("*", StringComparison.Ordinal))
            {
                return new GridLength(text.Length == 1 ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            }
            return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
        }
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    /// <summary>The elements a view writes for each item of a list, made anew for each.</summary>
    public class DataTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Content { get; set; }

        internal object HandlerRoot { get; set; }

        public DependencyObject LoadContent()
        {
            return (DependencyObject)XamlLoader.Create(Content, HandlerRoot);
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public Stream Stream { get; }

        public string ContentType { get; }
    }
}
