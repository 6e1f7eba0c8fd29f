// Stand-in for the phone platform (Silverlight's System.Windows.Markup) and its XAML reader: it
// builds the objects a view names, sets the attributes their classes have, wires event attributes
// to the root's handlers, remembers x:Name for FindName, binds "{Binding Path}" values to the
// DataContext (Mode=TwoWay hands typed text and checks back) and builds a list's item template per
// item.
// Unknown attributes are skipped. An attribute is converted to its property's type: enums, Uri,
// numbers ("Auto" is NaN), and the types with a static Parse(string) (Thickness, GridLength, Brush).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        private XmlLanguage(string tag)
        {
            IetfLanguageTag = tag;
        }

        public string IetfLanguageTag { get; }

        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            return new XmlLanguage(CultureInfo.GetCultureInfo(ietfLanguageTag).Name);
        }
    }

    internal static class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media",
        };
        private static readonly ConditionalWeakTable<object, Dictionary<string, object>> NameScopes = new ConditionalWeakTable<object, Dictionary<string, object>>();

        /// <summary>The view is the component assembly's resource named by the path after ";component/".</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string location = resourceLocator.OriginalString;
            string path = location.Substring(location.IndexOf(";component/", StringComparison.Ordinal) + ";component/".Length);
            Assembly assembly = component.GetType().Assembly;
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new IOException("The view " + location + " is not in " + assembly.GetName().Name + ".");
                }
                Apply(component, XDocument.Load(stream).Root, component);
            }
        }

        /// <summary>The x:Class a view of this assembly names, or null when there is no such view.</summary>
        public static Type FindViewClass(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path.TrimStart('/')))
            {
                string name = stream == null ? null : (string)XDocument.Load(stream).Root.Attribute(X + "Class");
                return name == null ? null : assembly.GetType(name, true);
            }
        }

        public static object FindName(object root, string name)
        {
            return NameScopes.TryGetValue(root, out var names) && names.TryGetValue(name, out var element) ? element : null;
        }

        private static void Apply(object target, XElement element, object root)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                // Attributes with a dot, such as an attached Grid.Row, are skipped here. The
                // phone's XAML parser sets them through the owner's attached property.
                if (attribute.IsNamespaceDeclaration || attribute.Name.LocalName.Contains('.'))
                {
                    continue;
                }
                if (attribute.Name.Namespace == X || (attribute.Name.LocalName == "Name" && target is FrameworkElement))
                {
                    if (attribute.Name.LocalName == "Name")
                    {
                        NameScopes.GetOrCreateValue(root)[attribute.Value] = target;
                        SetMember(target, "Name", attribute.Value, root);
                    }
                    continue;
                }
                SetMember(target, attribute.Name.LocalName, attribute.Value, root);
            }
            foreach (XElement child in element.Elements())
            {
                string localName = child.Name.LocalName;
                int dot = localName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(target, Create(child, root));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(localName.Substring(dot + 1));
                if (property == null)
                {
                    SetAttached(target, child, root);
                    continue;
                }
                object current = property.GetValue(target);
                foreach (XElement item in child.Elements())
                {
                    object value = Create(item, root);
                    if (current is IDictionary dictionary)
                    {
                        dictionary[(object)(string)item.Attribute(X + "Key") ?? value.GetType()] = value;
                    }
                    else if (current is IList list)
                    {
                        list.Add(value);
                    }
                    else
                    {
                        property.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>
        /// An attached property written as an element ("Owner.Property"): its value is built (so its
        /// names and handlers are there) and given to the owner's static SetProperty, when it has one.
        /// </summary>
        private static void SetAttached(object target, XElement element, object root)
        {
            string[] parts = element.Name.LocalName.Split('.');
            Type owner;
            try
            {
                owner = ResolveType(element.Name.Namespace + parts[0]);
            }
            catch (XamlParseException)
            {
                // An owner type that cannot be found drops the element here without an error, and
                // so does an owner with no static Set method. The phone's parser throws a
                // XamlParseException for these.
                return;
            }
            MethodInfo setter = owner.GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
            foreach (XElement item in element.Elements())
            {
                object value = Create(item, root);
                setter?.Invoke(null, new[] { target, value });
            }
        }

        /// <summary>Builds an element; a DataTemplate keeps its content to build for each item.</summary>
        internal static object Create(XElement element, object root)
        {
            object instance = Activator.CreateInstance(ResolveType(element.Name));
            if (instance is DataTemplate template)
            {
                template.Content = element.Elements().FirstOrDefault();
                template.HandlerRoot = root;
                return instance;
            }
            Apply(instance, element, root);
            return instance;
        }

        /// <summary>A "{Binding Path, Mode=TwoWay}" written on an element's property.</summary>
        internal sealed class Binding
        {
            public PropertyInfo Property;
            public string Path;
            public bool TwoWay;
        }

        /// <summary>Binds the element and those it holds to the data they now see.</summary>
        internal static void DataContextChanged(FrameworkElement element)
        {
            object source = DataOf(element);
            if (source != null)
            {
                foreach (Binding binding in element.Bindings)
                {
                    // Values are copied once, when a DataContext is set, and nothing here listens
                    // to INotifyPropertyChanged. A later change of the source shows only after
                    // DataContext is set again, while the phone's bindings follow PropertyChanged.
                    binding.Property.SetValue(element, ValueOf(source, binding.Path, binding.Property.PropertyType));
                }
            }
            foreach (FrameworkElement child in ChildrenOf(element).OfType<FrameworkElement>())
            {
                DataContextChanged(child);
            }
        }

        /// <summary>The elements an element holds: a panel's children, or its content.</summary>
        internal static IEnumerable<object> ChildrenOf(DependencyObject element)
        {
            return element is Panel panel ? panel.Children
                : element is ContentControl content ? new[] { content.Content }
                : element is UserControl user ? new object[] { user.Content }
                : Enumerable.Empty<object>();
        }

        /// <summary>Hands a value the user changed on to the source of its two-way binding.</summary>
        internal static void TargetChanged(FrameworkElement element, string property)
        {
            object source = DataOf(element);
            if (source == null)
            {
                return;
            }
            foreach (Binding binding in element.Bindings.Where(b => b.TwoWay && b.Property.Name == property))
            {
                PropertyInfo sourceProperty = source.GetType().GetProperty(binding.Path);
                sourceProperty.SetValue(source, ValueOf(binding.Property.GetValue(element), null, sourceProperty.PropertyType));
            }
        }

        /// <summary>The nearest DataContext from the element up through the ones holding it.</summary>
        private static object DataOf(DependencyObject element)
        {
            for (; element != null; element = (element as FrameworkElement)?.Parent)
            {
                if ((element as FrameworkElement)?.DataContext != null)
                {
                    return ((FrameworkElement)element).DataContext;
                }
            }
            return null;
        }

        private static object ValueOf(object source, string path, Type type)
        {
            // The path names one property of the source. A dotted path such as A.B finds no
            // property here and fails, while the phone's binding follows each step.
            object value = string.IsNullOrEmpty(path) || path == "." ? source : source.GetType().GetProperty(path).GetValue(source);
            return value == null || type.IsInstanceOfType(value) ? value
                : type == typeof(string) ? value.ToString()
                : Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        private static void AddContent(object target, object content)
        {
            foreach (string name in new[] { "Children", "Items" })
            {
                if (target.GetType().GetProperty(name)?.GetValue(target) is IList list)
                {
                    list.Add(content);
                    return;
                }
            }
            foreach (string name in new[] { "Content", "Child" })
            {
                PropertyInfo property = target.GetType().GetProperty(name);
                if (property != null)
                {
                    property.SetValue(target, content);
                    return;
                }
            }
        }

        private static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            IEnumerable<string> namespaces = ns.StartsWith("clr-namespace:", StringComparison.Ordinal)
                ? new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] }
                : PresentationNamespaces;
            foreach (string candidate in namespaces)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(candidate + "." + name.LocalName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            throw new XamlParseException("Unknown element " + name + ".");
        }

        private static void SetMember(object target, string name, string value, object root)
        {
            EventInfo eventInfo = target.GetType().GetEvent(name);
            if (eventInfo != null)
            {
                MethodInfo handler = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, root, handler));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name);
            if (property != null && target is FrameworkElement bound && value.StartsWith("{Binding", StringComparison.Ordinal))
            {
                // Only the path and Mode=TwoWay are read from a binding. Other settings such as
                // Converter, ElementName or StringFormat are dropped here, where the phone's
                // Binding applies them.
                string[] parts = value.Substring("{Binding".Length).TrimEnd('}').Split(',').Select(part => part.Trim()).ToArray();
                bound.Bindings.Add(new Binding
                {
                    Property = property,
                    Path = parts.FirstOrDefault(part => !part.Contains('=')) ?? parts.FirstOrDefault(part => part.StartsWith("Path="))?.Substring(5),
                    TwoWay = parts.Contains("Mode=TwoWay"),
                });
                return;
            }
            // An attribute that names no writable property is skipped here, and so is a markup
            // extension such as {StaticResource}. The phone's parser throws for the first and
            // resolves the second.
            if (property == null || !property.CanWrite || value.StartsWith("{", StringComparison.Ordinal))
            {
                return;
            }
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, new[] { typeof(string) });
            object converted = type == typeof(string) || type == typeof(object) ? value
                : type.IsEnum ? Enum.Parse(type, value)
                : type == typeof(Uri) ? new Uri(value, UriKind.RelativeOrAbsolute)
                : type == typeof(double) && value == "Auto" ? double.NaN
                : typeof(IConvertible).IsAssignableFrom(type) ? Convert.ChangeType(value, type, CultureInfo.InvariantCulture)
                : parse != null && type.IsAssignableFrom(parse.ReturnType) ? parse.Invoke(null, new object[] { value })
                : null;
            if (converted != null)
            {
                property.SetValue(target, converted);
            }
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message)
        {
        }
    }
}
