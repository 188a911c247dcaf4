// Stands in for Silverlight's System.Windows.Media (colours, brushes, transforms, point and dash
// collections) and System.Windows.Media.Animation (storyboards that jump to their end values).
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
        public static bool operator ==(Color x, Color y) => x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(0xFF, 0x00, 0x00, 0x00);
        public static Color Blue => Color.FromArgb(0xFF, 0x00, 0x00, 0xFF);
        public static Color Gray => Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
        public static Color Green => Color.FromArgb(0xFF, 0x00, 0x80, 0x00);
        public static Color LightGray => Color.FromArgb(0xFF, 0xD3, 0xD3, 0xD3);
        public static Color Red => Color.FromArgb(0xFF, 0xFF, 0x00, 0x00);
        public static Color Transparent => Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF);
        public static Color White => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
        public static Color Yellow => Color.FromArgb(0xFF, 0xFF, 0xFF, 0x00);
    }

    public abstract class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) => Color = color;
        public Color Color { get; set; }
        public override string ToString() => Color.ToString();
    }

    public abstract class Transform : DependencyObject { }

    public sealed class RotateTransform : Transform
    {
        public double Angle { get; set; }
    }

    public sealed class PointCollection : Collection<Point> { }
    public sealed class DoubleCollection : Collection<double> { }

    public enum Stretch { None = 0, Fill = 1, Uniform = 2, UniformToFill = 3 }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        /// <summary>
        /// Unset, this is a zero TimeSpan that Begin never reads, whereas Silverlight defaults it
        /// to Automatic and runs the animation over it.
        /// </summary>
        public Duration Duration { get; set; }
        public event EventHandler Completed;
        internal void RaiseCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public sealed class TimelineCollection : Collection<Timeline> { }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = new DependencyProperty("TargetName", null);
        public static readonly DependencyProperty TargetPropertyProperty = new DependencyProperty("TargetProperty", null);
        public static string GetTargetName(Timeline element) => (string)element.GetValue(TargetNameProperty);
        public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);
        public static PropertyPath GetTargetProperty(Timeline element) => (PropertyPath)element.GetValue(TargetPropertyProperty);
        public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);

        public TimelineCollection Children { get; } = new TimelineCollection();

        // The element whose XAML name scope holds this storyboard; set by the XAML loader.
        internal FrameworkElement NameScopeOwner;

        // No clock: every animation jumps to its To value, then Completed is raised.
        public void Begin()
        {
            foreach (var t in Children)
            {
                // Only a DoubleAnimation with a To value does anything here, and its From is never
                // read; Silverlight would also animate a From-only animation towards the base
                // value.
                if (!(t is DoubleAnimation a) || a.To == null) continue;
                var name = GetTargetName(a) ?? GetTargetName(this);
                var path = GetTargetProperty(a) ?? GetTargetProperty(this);
                var target = name == null ? null : NameScopeOwner?.FindName(name);
                if (target == null) throw new InvalidOperationException("Cannot resolve TargetName " + name + ".");
                var property = path == null ? null : target.GetType().GetProperty(path.Path);
                if (property == null) throw new InvalidOperationException("Cannot resolve TargetProperty " + path?.Path + " on " + target.GetType().Name + ".");
                // The CLR property is written once by reflection and keeps the value, whereas
                // Silverlight animates a dependency property and drops the animated value when the
                // storyboard stops.
                property.SetValue(target, a.To.Value);
            }
            RaiseCompleted();
        }
    }
}
