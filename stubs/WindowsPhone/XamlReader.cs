// Stand-in for the phone's XAML loading: reads a page's or the app's .xaml, embedded in its
// assembly, at run time. Attributes and property elements set properties, converting strings;
// attached properties call their owner's static setter; an event attribute hooks the component's
// method of that name; x:Name registers the element for FindName; children go into Children,
// or Content.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlReader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces =
            { "System.Windows.Controls", "System.Windows.Shapes", "System.Windows", "System.Windows.Media" };

        /// <summary>"/Set;component/MainPage.xaml" or "/MainPage.xaml" names MainPage.xaml.</summary>
        private static XElement Read(Assembly assembly, string uri)
        {
            int at = uri.IndexOf("component/", StringComparison.Ordinal);
            string name = at >= 0 ? uri.Substring(at + "component/".Length) : uri.TrimStart('/');
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                    throw new InvalidOperationException("No page " + uri);
                return XElement.Load(stream);
            }
        }

        /// <summary>The class (x:Class) of the .xaml that the address names.</summary>
        public static Type ClassOf(Assembly assembly, string uri)
        {
            return assembly.GetType((string)Read(assembly, uri).Attribute(XName.Get("Class", X)), true);
        }

        public static void Load(object component, Uri uri)
        {
            var names = new Collections.Generic.Dictionary<string, object>();
            if (component is FrameworkElement root)
                root.Names = names;
            Fill(component, Read(component.GetType().Assembly, uri.OriginalString), component, names);
        }

        private static void Fill(object target, XElement element, object component, Collections.Generic.Dictionary<string, object> names)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name.NamespaceName == X)
                {
                    if (name == "Name")
                    {
                        names[attribute.Value] = target;
                        ((FrameworkElement)target).Name = attribute.Value;
                    }
                }
                else if (name.Contains('.'))
                {
                    string[] parts = name.Split('.');
                    string ns = attribute.Name.NamespaceName == "" ? element.GetDefaultNamespace().NamespaceName : attribute.Name.NamespaceName;
                    MethodInfo setter = TypeOf(ns, parts[0], component).GetMethod("Set" + parts[1]);
                    setter.Invoke(null, new[] { target, Convert(attribute.Value, setter.GetParameters()[1].ParameterType) });
                }
                else if (type.GetEvent(name) is EventInfo e)
                {
                    MethodInfo handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, component, handler));
                }
                else
                {
                    PropertyInfo property = type.GetProperty(name);
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                }
            }

            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    PropertyInfo property = type.GetProperty(name.Substring(name.IndexOf('.') + 1));
                    object value = property.GetValue(target);
                    foreach (XElement item in child.Elements())
                    {
                        object created = Create(item, component, names);
                        if (value is IList list)
                            list.Add(created);
                        else
                            property.SetValue(target, created);
                    }
                }
                else
                {
                    object created = Create(child, component, names);
                    // This stub puts a child element into Children for a panel and otherwise into
                    // a property named Content, and text between tags is never read, so text
                    // written inside a TextBlock element sets nothing here, unlike Silverlight,
                    // which uses the type's content property.
                    if (target is Controls.Panel panel)
                        panel.Children.Add((UIElement)created);
                    else
                        type.GetProperty("Content").SetValue(target, created);
                }
            }
        }

        private static object Create(XElement element, object component, Collections.Generic.Dictionary<string, object> names)
        {
            object created = Activator.CreateInstance(TypeOf(element.Name.NamespaceName, element.Name.LocalName, component));
            Fill(created, element, component, names);
            return created;
        }

        private static Type TypeOf(string xmlNamespace, string name, object component)
        {
            Assembly[] assemblies = { typeof(XamlReader).Assembly, component.GetType().Assembly };
            string[] namespaces = xmlNamespace == Presentation
                ? PresentationNamespaces
                : new[] { xmlNamespace.Substring("clr-namespace:".Length).Split(';')[0] };
            Type type = namespaces.SelectMany(ns => assemblies.Select(a => a.GetType(ns + "." + name))).FirstOrDefault(t => t != null);
            return type ?? throw new InvalidOperationException("Unknown XAML type " + name);
        }

        private static object Convert(string text, Type type)
        {
            // In this stub only the application's resources are searched, unlike Silverlight,
            // which first looks in the Resources of the element and its ancestors; other markup
            // extensions, such as {Binding}, reach the property as plain text here.
            if (text.StartsWith("{StaticResource ", StringComparison.Ordinal))
                return Application.Current.Resources[text.Substring(16).TrimEnd('}').Trim()];
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Thickness))
            {
                double[] v = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return v.Length == 1 ? new Thickness(v[0]) : new Thickness(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto")
                    return new GridLength(1, GridUnitType.Auto);
                if (text.EndsWith("*"))
                    return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture), GridUnitType.Pixel);
            }
            // In this stub a brush can only be one of the names in the Colors class, so hex text
            // such as #FF0000 matches no property, unlike Silverlight's XAML, which also accepts
            // hex colors.
            if (type == typeof(Media.Brush))
                return new Media.SolidColorBrush((Media.Color)typeof(Media.Colors).GetProperty(text).GetValue(null));
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
