// Stands in for Silverlight's System.Windows.Shapes: shapes that keep their geometry and brushes
// and draw nothing.
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        internal Shape() { }
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1;
        public DoubleCollection StrokeDashArray { get; set; } = new DoubleCollection();
        public double StrokeMiterLimit { get; set; } = 10;
        /// <summary>
        /// Rectangle and Ellipse default to Fill in Silverlight, not None.
        /// </summary>
        public Stretch Stretch { get; set; } = Stretch.None;
    }

    public sealed class Rectangle : Shape { }

    public sealed class Ellipse : Shape { }

    public sealed class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }

    public sealed class Polyline : Shape
    {
        public PointCollection Points { get; set; } = new PointCollection();
    }
}
