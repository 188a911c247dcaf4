// Stands in for Silverlight's System.Windows core: the element tree (DependencyObject, UIElement,
// FrameworkElement), routed events, the application object and the small value types, headless.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Data;
using Silverlight.Hosting;

namespace System.Windows
{
    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        public object GetValue(DependencyProperty dp) => values.TryGetValue(dp, out var v) ? v : dp.DefaultValue;
        /// <summary>
        /// Only stores the value, with no type check or change notification, unlike Silverlight's
        /// SetValue, which rejects a value of the wrong type.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value) => values[dp] = value;
        public Dispatcher Dispatcher => Dispatcher.Main;
    }

    public sealed class DependencyProperty
    {
        internal DependencyProperty(string name, object defaultValue) { Name = name; DefaultValue = defaultValue; }
        internal string Name { get; }
        internal object DefaultValue { get; }
    }

    public abstract class UIElement : DependencyObject
    {
        internal UIElement() { }
        public Visibility Visibility { get; set; } = Visibility.Visible;
        public double Opacity { get; set; } = 1.0;
        public Transform RenderTransform { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        /// <summary>
        /// MouseEnter and MouseLeave are never raised, since this class has no method that invokes
        /// them; Silverlight raises them as the pointer crosses the element.
        /// </summary>
        public event MouseEventHandler MouseLeave;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        /// <summary>
        /// Always succeeds, even with no button down or while another element holds capture,
        /// whereas Silverlight's CaptureMouse can refuse and return false.
        /// </summary>
        public bool CaptureMouse() { Plugin.captured = this; return true; }
        public void ReleaseMouseCapture() { if (Plugin.captured == this) Plugin.captured = null; }

        internal UIElement ParentElement => (this as FrameworkElement)?.Parent as UIElement;

        // Bubbling: each element from the source up its Parent chain, until an args marks it handled.
        static void Route<T>(UIElement from, T e, Action<UIElement, T> raise) where T : RoutedEventArgs
        {
            e.OriginalSource = from;
            for (var u = from; u != null && !e.Stopped; u = u.ParentElement) raise(u, e);
        }

        // Class handling before the element's own handlers (TextBox consumes its editing keys).
        internal virtual void OnKeyDownClass(KeyEventArgs e) { }

        internal void RaiseMouseLeftButtonDown(MouseButtonEventArgs e) => Route(this, e, (u, a) => u.MouseLeftButtonDown?.Invoke(u, a));
        internal void RaiseMouseLeftButtonUp(MouseButtonEventArgs e) => Route(this, e, (u, a) => u.MouseLeftButtonUp?.Invoke(u, a));
        internal void RaiseMouseMove(MouseEventArgs e) => Route(this, e, (u, a) => u.MouseMove?.Invoke(u, a));
        internal void RaiseKeyDown(KeyEventArgs e) => Route(this, e, (u, a) => { u.OnKeyDownClass(a); if (!a.Handled) u.KeyDown?.Invoke(u, a); });
        internal void RaiseKeyUp(KeyEventArgs e) => Route(this, e, (u, a) => u.KeyUp?.Invoke(u, a));
        internal void RaiseGotFocus() => Route(this, new RoutedEventArgs(), (u, a) => u.GotFocus?.Invoke(u, a));
        internal void RaiseLostFocus() => Route(this, new RoutedEventArgs(), (u, a) => u.LostFocus?.Invoke(u, a));
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; } = "";
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        /// <summary>
        /// No layout runs: ActualWidth and ActualHeight are the set Width and Height, or 0 while
        /// those are NaN, unlike Silverlight, where they come from measure and arrange.
        /// </summary>
        public double ActualWidth => double.IsNaN(Width) ? 0 : Width;
        public double ActualHeight => double.IsNaN(Height) ? 0 : Height;
        public DependencyObject Parent { get; internal set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public Cursor Cursor { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public event RoutedEventHandler Loaded;

        // Names of a loaded XAML file, resources included; set by the XAML loader on the file's root only.
        internal Dictionary<string, object> NameScope;

        public object FindName(string name)
        {
            for (var fe = this; fe != null; fe = fe.Parent as FrameworkElement)
                if (fe.NameScope != null) return fe.NameScope.TryGetValue(name, out var o) ? o : null;
            return null;
        }

        internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        internal static void Adopt(object child, DependencyObject parent) { if (child is FrameworkElement fe) fe.Parent = parent; }
        internal static void Orphan(object child, DependencyObject parent) { if (child is FrameworkElement fe && fe.Parent == parent) fe.Parent = null; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
        internal virtual bool Stopped => false;
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; }
        public T NewValue { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class Application
    {
        public event StartupEventHandler Startup;
        /// <summary>
        /// Nothing raises Exit, unlike Silverlight, which raises it when the application shuts
        /// down.
        /// </summary>
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public static void LoadComponent(object component, Uri resourceLocator) => XamlLoader.Load(component, resourceLocator);

        internal void RaiseStartup() => Startup?.Invoke(this, new StartupEventArgs());
        internal void RaiseUnhandledException(ApplicationUnhandledExceptionEventArgs e) => UnhandledException?.Invoke(this, e);
    }

    public sealed class StartupEventArgs : EventArgs { internal StartupEventArgs() { } }
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex) => ExceptionObject = ex;
        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public sealed class Deployment : DependencyObject
    {
        Deployment() { }
        public static Deployment Current { get; } = new Deployment();
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);
        /// <summary>
        /// Nothing is shown: the text goes to Plugin.Out on one line, caption and button are
        /// ignored and OK comes back, where Silverlight shows a modal dialog that can return
        /// Cancel.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Plugin.Out.WriteLine(Plugin.OneLine(messageBoxText));
            return MessageBoxResult.OK;
        }
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public static bool operator ==(Point a, Point b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point a, Point b) => !(a == b);
        public override bool Equals(object o) => o is Point p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
        public override string ToString() => X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public enum GridUnitType { Auto = 0, Pixel = 1, Star = 2 }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) => TimeSpan = timeSpan;
        public TimeSpan TimeSpan { get; }
    }

    public struct FontWeight
    {
        internal FontWeight(int weight) => Weight = weight;
        internal int Weight { get; }
        public override string ToString() => Weight == 700 ? "Bold" : "Normal";
    }

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight(400);
        public static FontWeight Bold => new FontWeight(700);
    }

    public enum Visibility { Visible = 0, Collapsed = 1 }
    public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2, Stretch = 3 }
    public enum VerticalAlignment { Top = 0, Center = 1, Bottom = 2, Stretch = 3 }
    public enum TextWrapping { Wrap = 1, NoWrap = 2 }

    public sealed class PropertyPath
    {
        public PropertyPath(string path) => Path = path;
        public string Path { get; }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    [ContentProperty("VisualTree")]
    public class DataTemplate : DependencyObject
    {
        public UIElement VisualTree { get; set; }
    }

    public class HierarchicalDataTemplate : DataTemplate
    {
        public Binding ItemsSource { get; set; }
    }
}
