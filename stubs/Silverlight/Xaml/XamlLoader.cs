// Stand-in for Silverlight's run-time XAML parser behind Application.LoadComponent: builds the tree
// of an embedded .xaml onto the component that the generated InitializeComponent passes in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows.Markup
{
    internal static class XamlLoader
    {
        const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string SdkNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation/sdk";
        const string ClrNs = "clr-namespace:";

        static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Data",
        };
        static readonly string[] SdkNamespaces = { "System.Windows.Controls", "System.Windows" };

        /// <summary>The named colours the XAML files use, as ARGB.</summary>
        static readonly Dictionary<string, uint> NamedColors = new Dictionary<string, uint>
        {
            { "Black", 0xFF000000 }, { "Blue", 0xFF0000FF }, { "Gray", 0xFF808080 }, { "Green", 0xFF008000 },
            { "LightGray", 0xFFD3D3D3 }, { "Red", 0xFFFF0000 }, { "Transparent", 0x00FFFFFF }, { "White", 0xFFFFFFFF },
            { "Yellow", 0xFFFFFF00 },
        };

        static readonly Dictionary<XName, Type> Types = new Dictionary<XName, Type>();

        sealed class Context
        {
            public string Path;
            public object Root;
            public Dictionary<string, object> Scope;
        }

        /// <summary>uri: "/Assembly;component/path.xaml", the manifest resource "path.xaml" of that assembly.</summary>
        internal static void Load(object component, Uri uri)
        {
            var s = uri.OriginalString;
            var sep = s.IndexOf(";component/", StringComparison.Ordinal);
            var assemblyName = s.Substring(1, sep - 1);
            var path = s.Substring(sep + ";component/".Length);
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                ?? Assembly.Load(assemblyName);
            XDocument doc;
            // The XAML is read from a manifest resource named by the path, whereas Silverlight
            // looks it up in the assembly's compiled .g.resources.
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                    throw new InvalidOperationException(assemblyName + " has no embedded " + path);
                doc = XDocument.Load(stream);
            }

            var ctx = new Context { Path = path, Root = component, Scope = new Dictionary<string, object>() };
            var fe = component as FrameworkElement;
            if (fe != null)
                fe.NameScope = ctx.Scope;
            Apply(component, doc.Root, ctx);
        }

        static Exception Unknown(Context ctx, string what, string name)
        {
            return new InvalidOperationException(ctx.Path + ": unknown " + what + " '" + name + "'");
        }

        /// <summary>Creates the element's object (a project UserControl loads its own XAML in its ctor), then applies the element.</summary>
        static object Create(XElement e, Context ctx)
        {
            var type = ResolveType(e.Name);
            if (type == null)
                throw Unknown(ctx, "element", e.Name.LocalName);
            var obj = Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null, null, null);
            var storyboard = obj as Storyboard;
            if (storyboard != null)
                storyboard.NameScopeOwner = ctx.Root as FrameworkElement;
            Apply(obj, e, ctx);
            return obj;
        }

        /// <summary>Attributes, property elements and content of e onto obj.</summary>
        static void Apply(object obj, XElement e, Context ctx)
        {
            foreach (var a in e.Attributes())
            {
                if (a.IsNamespaceDeclaration)
                    continue;
                var name = a.Name.LocalName;
                // Only x:Name, and x:Class on the root, are accepted; x:Key and the other x:
                // directives that Silverlight understands throw here.
                if (a.Name.NamespaceName == XamlNs)
                {
                    if (name == "Name")
                        Register(obj, a.Value, ctx);
                    else if (name != "Class" || e.Parent != null)
                        throw Unknown(ctx, "attribute", "x:" + name);
                    continue;
                }
                // Any other prefixed attribute throws, including designer d: attributes and
                // mc:Ignorable, which Silverlight's parser skips.
                if (a.Name.NamespaceName != "")
                    throw Unknown(ctx, "attribute", a.Name.ToString());
                var dot = name.IndexOf('.');
                if (dot >= 0)
                {
                    SetAttached(obj, XName.Get(name.Substring(0, dot), e.GetDefaultNamespace().NamespaceName), name.Substring(dot + 1), a.Value, ctx);
                    continue;
                }
                var ev = FindEvent(obj.GetType(), name);
                if (ev != null)
                {
                    ev.AddEventHandler(obj, Handler(ev.EventHandlerType, a.Value, ctx));
                    continue;
                }
                var p = FindProperty(obj.GetType(), name);
                if (p == null)
                    throw Unknown(ctx, "attribute", e.Name.LocalName + "." + name);
                SetValue(obj, p, a.Value, ctx);
            }

            foreach (var node in e.Nodes())
            {
                var text = node as XText;
                // Non-blank text content throws, so <TextBlock>Hi</TextBlock> or a Button with
                // text content fails here, where Silverlight sets the content property from the
                // text.
                if (text != null && !string.IsNullOrWhiteSpace(text.Value))
                    throw Unknown(ctx, "text in", e.Name.LocalName);
                var child = node as XElement;
                if (child == null)
                    continue;
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot >= 0)
                {
                    var p = FindProperty(obj.GetType(), child.Name.LocalName.Substring(dot + 1));
                    if (p == null)
                        throw Unknown(ctx, "property element", child.Name.LocalName);
                    foreach (var item in child.Elements())
                        AddOrSet(obj, p, item, ctx);
                }
                else
                {
                    var content = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                    var p = content == null ? null : FindProperty(obj.GetType(), content.Name);
                    if (p == null)
                        throw Unknown(ctx, "content of", e.Name.LocalName);
                    AddOrSet(obj, p, child, ctx);
                }
            }
        }

        /// <summary>x:Name: into the root's name scope, and FrameworkElement.Name.</summary>
        static void Register(object obj, string name, Context ctx)
        {
            ctx.Scope[name] = obj;
            var fe = obj as FrameworkElement;
            if (fe != null)
                fe.Name = name;
        }

        /// <summary>A child into property p: added when p holds a collection (a dictionary keys it by x:Name), else set.</summary>
        static void AddOrSet(object obj, PropertyInfo p, XElement item, Context ctx)
        {
            var value = Create(item, ctx);
            var current = p.GetValue(obj);
            if (current == null && p.CanWrite && !p.PropertyType.IsInstanceOfType(value))
            {
                current = Activator.CreateInstance(p.PropertyType);
                p.SetValue(obj, current);
            }
            // An Add with two parameters gets the child's x:Name as its key, where Silverlight
            // keys resources by x:Key.
            var add = current == null ? null : current.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length is 1 or 2
                    && m.GetParameters().Last().ParameterType.IsInstanceOfType(value));
            if (add == null)
                p.SetValue(obj, value);
            else if (add.GetParameters().Length == 1)
                add.Invoke(current, new[] { value });
            else
                add.Invoke(current, new[] { (object)(string)item.Attribute(XName.Get("Name", XamlNs)), value });
        }

        static void SetAttached(object obj, XName owner, string property, string value, Context ctx)
        {
            var type = ResolveType(owner);
            var set = type == null ? null : type.GetMethod("Set" + property, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (set == null)
                throw Unknown(ctx, "attached property", owner.LocalName + "." + property);
            set.Invoke(null, new[] { obj, Convert(value, set.GetParameters()[1].ParameterType, ctx, owner.LocalName + "." + property) });
        }

        /// <summary>An event attribute names a method of the root instance, of any accessibility.</summary>
        static Delegate Handler(Type eventType, string method, Context ctx)
        {
            var m = ctx.Root.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (m == null)
                throw Unknown(ctx, "handler", method);
            return Delegate.CreateDelegate(eventType, ctx.Root, m);
        }

        static void SetValue(object obj, PropertyInfo p, string value, Context ctx)
        {
            if (value.StartsWith("{", StringComparison.Ordinal))
            {
                var binding = ParseBinding(value, ctx);
                // A Binding-typed property (HierarchicalDataTemplate.ItemsSource) keeps it; a bound string in template
                // content (TextBlock.Text) stays unset: template content is not shown live.
                if (p.PropertyType != typeof(object) && p.PropertyType.IsAssignableFrom(typeof(Binding)))
                    p.SetValue(obj, binding);
                return;
            }
            p.SetValue(obj, Convert(value, p.PropertyType, ctx, p.Name));
        }

        /// <summary>{Binding Path} or {Binding Path=Path}.</summary>
        static Binding ParseBinding(string value, Context ctx)
        {
            // Only Binding is understood, so StaticResource and other markup extensions throw; in
            // {Binding Name, Mode=OneWay} the whole "Name, Mode=OneWay" becomes the path, where
            // Silverlight reads Mode as a separate setting.
            var inner = value.Trim().TrimStart('{').TrimEnd('}').Trim();
            if (!inner.StartsWith("Binding", StringComparison.Ordinal))
                throw Unknown(ctx, "markup extension", value);
            var path = inner.Substring("Binding".Length).Trim();
            if (path.StartsWith("Path=", StringComparison.Ordinal))
                path = path.Substring("Path=".Length);
            return new Binding(path);
        }

        /// <summary>An attribute string as a value of the property's type.</summary>
        static object Convert(string s, Type type, Context ctx, string name)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string) || t == typeof(object))
                return s;
            if (t == typeof(double))
                return s == "Auto" ? double.NaN : Number(s);
            if (t == typeof(int))
                return int.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(bool))
                return bool.Parse(s);
            if (t.IsEnum)
                return Enum.Parse(t, s, true);
            if (t == typeof(Color))
                return ParseColor(s, ctx, name);
            if (t.IsAssignableFrom(typeof(SolidColorBrush)))
                return new SolidColorBrush(ParseColor(s, ctx, name));
            if (t == typeof(Thickness))
            {
                var n = Numbers(s);
                return n.Length == 1 ? new Thickness(n[0])
                    : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1])
                    : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (t == typeof(GridLength))
            {
                if (s == "Auto")
                    return new GridLength(1, GridUnitType.Auto);
                if (s.EndsWith("*", StringComparison.Ordinal))
                    return new GridLength(s == "*" ? 1 : Number(s.TrimEnd('*')), GridUnitType.Star);
                return new GridLength(Number(s), GridUnitType.Pixel);
            }
            if (t == typeof(PointCollection))
            {
                var n = Numbers(s);
                var points = new PointCollection();
                for (var i = 0; i + 1 < n.Length; i += 2)
                    points.Add(new Point(n[i], n[i + 1]));
                return points;
            }
            if (t == typeof(DoubleCollection))
            {
                var doubles = new DoubleCollection();
                foreach (var d in Numbers(s))
                    doubles.Add(d);
                return doubles;
            }
            // TimeSpan.Parse accepts only a time span, so the Automatic and Forever values that
            // Silverlight allows throw here.
            if (t == typeof(Duration))
                return new Duration(TimeSpan.Parse(s, CultureInfo.InvariantCulture));
            if (t == typeof(FontWeight))
            {
                var weight = typeof(FontWeights).GetProperty(s, BindingFlags.Public | BindingFlags.Static);
                if (weight == null)
                    throw Unknown(ctx, "font weight", s);
                return weight.GetValue(null);
            }
            if (t == typeof(PropertyPath))
                return new PropertyPath(s);
            throw Unknown(ctx, "value type " + t.Name + " of", name);
        }

        static double Number(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        static double[] Numbers(string s)
        {
            return s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
        }

        /// <summary>A colour name, #AARRGGBB or #RRGGBB.</summary>
        static Color ParseColor(string s, Context ctx, string name)
        {
            uint argb;
            // A name outside NamedColors throws, while Silverlight's parser converts its full set
            // of named colours.
            if (s.StartsWith("#", StringComparison.Ordinal))
            {
                argb = uint.Parse(s.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (s.Length == 7)
                    argb |= 0xFF000000;
            }
            else if (!NamedColors.TryGetValue(s, out argb))
                throw Unknown(ctx, "colour of " + name, s);
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        /// <summary>Element (or attached-property owner) name to type, through its xmlns.</summary>
        static Type ResolveType(XName name)
        {
            Type type;
            if (Types.TryGetValue(name, out type))
                return type;
            string[] namespaces;
            var xmlns = name.NamespaceName;
            if (xmlns == PresentationNs)
                namespaces = PresentationNamespaces;
            else if (xmlns == SdkNs)
                namespaces = SdkNamespaces;
            else if (xmlns.StartsWith(ClrNs, StringComparison.Ordinal))
                namespaces = new[] { xmlns.Substring(ClrNs.Length).Split(';')[0] };
            else
                return null;
            var assemblies = new[] { typeof(XamlLoader).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct().ToList();
            type = namespaces.SelectMany(n => assemblies.Select(a => a.GetType(n + "." + name.LocalName))).FirstOrDefault(t => t != null);
            if (type != null)
                Types[name] = type;
            return type;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null)
                    return p;
            }
            return null;
        }

        static EventInfo FindEvent(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var ev = type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (ev != null)
                    return ev;
            }
            return null;
        }
    }
}
