/*
 * A draggable activity item for a workflow designer canvas. Pressing on its shape captures the
 * mouse and records where the press happened, and moving drags a shadow that keeps the same offset
 * from the cursor. Each move checks whether the mapped drop point lies inside the canvas bounds.
 * On release over a valid point it asks the container to create an activity element there, then
 * snaps the shadow back beside the shape. InitializeMe must run before any mouse input, since the
 * handlers read the container and parent canvas it stores.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Workflow11.Designer.Designer;
using Workflow11.Designer.ElementShape;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.SimpleElements
{
    public partial class SWF11Activity : UserControl, ISWF11Element
    {
        /// <summary>
        /// Bounds used by CheckPoint; all four are captured once in InitializeMe, so a later resize
        /// of the parent canvas is not seen.
        /// </summary>
        private double _CanvasLeft = 0;
        private double _CanvasWidth = 0;
        private double _CanvasTop = 0;
        private double _CanvasHeight = 0;
        private IContainer _container;
        private Point _startLocation;
        private Canvas _cnsParent;
        /// <summary>
        /// Offset of the resting shadow from the shape, in canvas units.
        /// </summary>
        private double _ShadowX = 3;
        private double _ShadowY = 3;
        //curDraw
        private bool trackingPointMouseMove = false;
        private bool pointHadActualMove = false;
        private Point originalPosition;
        private Point mousePosition;
        /// <summary>
        /// Grab offset: where inside the shape the press landed, kept so the dragged shadow does
        /// not jump to the cursor.
        /// </summary>
        private double x;
        private double y;

        public SWF11Activity()
        {
            InitializeComponent();
            wf11Shape.SetUnFocus();
            wf11Shape.SetTitle("活动");
        }

        /// <summary>
        /// Width and height are read from cnsParent now, so it should already be sized when this is
        /// called.
        /// </summary>
        public void InitializeMe(IContainer container, Point startLocation, Canvas cnsParent,double canvasLeft,double canvasTop)
        {
            _container = container;
            _startLocation = startLocation;
            _cnsParent = cnsParent;
            _CanvasLeft = canvasLeft;
            _CanvasTop = canvasTop;
            _CanvasWidth = cnsParent.Width;
            _CanvasHeight = cnsParent.Height;
        }

        #region ISWF11Element Members

        public WF11ElementType WF11Type
        {
            get
            {
                return WF11ElementType.WF11Activity;
            }
        }

        #endregion

        #region Shape
        /// <summary>
        /// Precision places the shadow exactly at point. Any other type treats point as the cursor,
        /// e.g. cursor (120,80) with grab offset (10,5) puts the shadow at (113,78).
        /// </summary>
        private void ShowShadow(Point point, WF11PointType wf11PointType)
        {
            if (wf11PointType == WF11PointType.Precision)
            {
                Canvas.SetLeft(Shadow, point.X);
                Canvas.SetTop(Shadow, point.Y);
            }
            else
            {
                Canvas.SetLeft(Shadow, point.X - x + _ShadowX);
                Canvas.SetTop(Shadow, point.Y - y + _ShadowY);
            }
        }

        private Point GetMe()
        {
            // The shadow's resting place: the shape's position shifted by the shadow offset.
            return new Point(Canvas.GetLeft(wf11Shape) + _ShadowX, Canvas.GetTop(wf11Shape) + _ShadowY);
        }

        private bool CheckPoint(Point mousePosition)
        {
            // Maps the cursor to container coordinates by removing the press offset from the start
            // location. For example, press at X 50, start X 20, shape left 100 and cursor X 70
            // give 70-30+100 = 140. Only X adds SimpleShapeLeft.
            if (mousePosition.X - (originalPosition.X - _startLocation.X) + _container.SimpleShapeLeft < _CanvasLeft || mousePosition.X - (originalPosition.X - _startLocation.X) + _container.SimpleShapeLeft > _CanvasWidth)
                return false;
            else if (mousePosition.Y - (originalPosition.Y - _startLocation.Y) < _CanvasTop || mousePosition.Y - (originalPosition.Y - _startLocation.Y) > _CanvasHeight)
                return false;
            else
                return true;
        }
        #endregion

        #region EventKick
        private void WF11Shape_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                wf11Shape.Fill(Colors.Blue, 0.8);
                element.Cursor = Cursors.Hand;
            }
        }

        private void WF11Shape_MouseLeave(object sender, MouseEventArgs e)
        {
            // While dragging the highlight is kept, because capture lets the cursor leave the
            // shape without ending the drag.
            if (!trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    wf11Shape.Fill(Colors.White, 1);
                    element.Cursor = Cursors.Arrow;
                }
            }
        }
        private void WF11Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Flags are reset first so a press that is not on a FrameworkElement leaves no drag
            // running.
            pointHadActualMove = false;
            trackingPointMouseMove = false;
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                wf11Shape.Fill(Colors.Blue, 0.8);
                mousePosition = e.GetPosition(_cnsParent);
                // Relative to the root rather than the canvas; the release handler compares
                // against it to tell whether anything moved.
                originalPosition = e.GetPosition(null);
                x = mousePosition.X - Canvas.GetLeft(wf11Shape);
                y = mousePosition.Y - Canvas.GetTop(wf11Shape);
                element.Cursor = Cursors.Hand;
                trackingPointMouseMove = true;
                // Capture keeps move and up events coming here after the cursor leaves the shape.
                element.CaptureMouse();

                e.Handled = true;
            }
        }

        private void WF11Shape_MouseMove(object sender, MouseEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                // Ignores repeat events at the same point so the bounds check runs only on real
                // movement.
                if (mousePosition != e.GetPosition(_cnsParent))
                {
                    mousePosition = e.GetPosition(_cnsParent);
                    ShowShadow(mousePosition, WF11PointType.Excursion);
                    // Only the latest position counts: moving back outside the bounds cancels an
                    // earlier valid point.
                    if (CheckPoint(mousePosition))
                        pointHadActualMove = true;
                    else
                        pointHadActualMove = false;
                }
            }
        }

        private void WF11Shape_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    wf11Shape.Fill(Colors.White, 1);
                    element.Cursor = Cursors.Arrow;
                    element.ReleaseMouseCapture();
                }


                if (pointHadActualMove)
                {
                    // Same mapping as CheckPoint, so the created element lands where the last
                    // in-bounds check was made.
                    Point point = new Point(mousePosition.X - (originalPosition.X - _startLocation.X) + _container.SimpleShapeLeft, mousePosition.Y - (originalPosition.Y - _startLocation.Y));
                    PointCollection points = new PointCollection();
                    points.Add(point);
                    _container.CreateWF11Element(this.WF11Type, points);
                    e.Handled = true;
                    pointHadActualMove = false;
                }
                // After any movement the shadow is returned to its resting place next to the
                // shape.
                if (e.GetPosition(null) != originalPosition)
                {
                    ShowShadow(GetMe(), WF11PointType.Precision);
                }
                trackingPointMouseMove = false;
            }
        }

        #endregion
    }
}
