/*
 * A palette item for the start node that the user drags onto the designer canvas. InitializeMe
 * must run before any drag, because the bounds check and the creation step read the container,
 * start location and canvas bounds it stores. Mouse down records the pointer positions and the
 * grab offset, then captures the mouse. Each move shifts the shadow and notes whether the latest
 * position is inside the bounds. Mouse up releases capture and, if the last position was valid,
 * asks the container to create a real start element there. The shadow is then put back beside the
 * shape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Workflow11.Designer.Designer;
using Workflow11.Designer.Elements;
using Workflow11.Designer.ElementShape;

namespace Workflow11.Designer.SimpleElements
{
    public partial class SWF11Start : UserControl, ISWF11Element
    {
        /// <summary>
        /// 族谱
        /// </summary>
        private IContainer _container;

        /// <summary>
        /// 开始点
        /// </summary>
        private Point _startLocation;

        /// <summary>
        /// 父元素
        /// </summary>
        private Canvas _cnsParent;

        /// <summary>
        /// 当前轨迹点原点
        /// </summary>
        private double _CanvasLeft = 0;
        /// <summary>
        /// Width and height are copied once from the parent canvas in InitializeMe, so later
        /// changes to that canvas do not affect CheckPoint.
        /// </summary>
        private double _CanvasWidth = 0;
        private double _CanvasTop = 0;
        private double _CanvasHeight = 0;

        /// <summary>
        /// Offset of the shadow from the shape's top-left corner, used by GetMe and by the dragging
        /// branch of ShowShadow.
        /// </summary>
        private double _ShadowX = 3;
        private double _ShadowY = 3;

        /// <summary>
        /// originalPosition is the pointer at press relative to the root, mousePosition is relative
        /// to the parent canvas, and x and y hold the pointer's offset inside the shape at press.
        /// </summary>
        private Point originalPosition;
        private Point mousePosition;
        private double x;
        private double y;

        /// <summary>
        /// trackingPointMouseMove is true only between a press and its release; pointHadActualMove
        /// reflects whether the last moved-to position passed CheckPoint.
        /// </summary>
        private bool trackingPointMouseMove = false;
        private bool pointHadActualMove = false;

        public SWF11Start()
        {
            InitializeComponent();
            // Starts unfocused so the palette item shows no hotspots.
            wf11Shape.SetUnFocus();
        }

        public void InitializeMe(IContainer container, Point startLocation, Canvas cnsParent, double canvasLeft, double canvasTop)
        {
            _container = container;
            _startLocation = startLocation;
            _cnsParent = cnsParent;

            _CanvasLeft = canvasLeft;
            _CanvasTop = canvasTop;

            _CanvasWidth = cnsParent.Width;
            _CanvasHeight = cnsParent.Height;
        }

        public WF11ElementType WF11Type
        {
            get
            {
                return WF11ElementType.WF11Start;
            }
        }

        /// <summary>
        /// Precision puts the shadow exactly at the point. Otherwise the grab offset is subtracted
        /// so the shadow keeps its place under the pointer. For example, with the shape at left 10
        /// and a press at 25, x is 15, and a pointer at 100 puts the shadow at 100-15+3=88.
        /// </summary>
        private void ShowShadow(Point point, WF11PointType wf11PointType)
        {
            if (wf11PointType == WF11PointType.Precision)
            {
                //针对真正的Start阴影显示
                Canvas.SetLeft(Shadow, point.X);
                Canvas.SetTop(Shadow, point.Y);
            }
            else
            {
                //针对的鼠标正在移动的时候的位置
                Canvas.SetLeft(Shadow, point.X - x + _ShadowX);
                Canvas.SetTop(Shadow, point.Y - y + _ShadowX);
            }
        }

        private Point GetMe()
        {
            // The shadow's resting position beside the shape.
            return new Point(Canvas.GetLeft(wf11Shape) + _ShadowX, Canvas.GetTop(wf11Shape) + _ShadowY);
        }

        private bool CheckPoint(Point mousePosition)
        {
            // Maps the pointer into designer coordinates, and equality with a bound still passes.
            // Example: start location X 50, press at root X 400, pointer at 380, SimpleShapeLeft
            // 20 gives 380-(400-50)+20=50. Y uses the same shift without SimpleShapeLeft.
            if (mousePosition.X - (originalPosition.X - _startLocation.X) + _container.SimpleShapeLeft < _CanvasLeft || mousePosition.X - (originalPosition.X - _startLocation.X) + _container.SimpleShapeLeft > _CanvasWidth) return false;
            else if (mousePosition.Y - (originalPosition.Y - _startLocation.Y) < _CanvasTop || mousePosition.Y - (originalPosition.Y - _startLocation.Y) > _CanvasHeight) return false;
            else return true;
        }

        private void WF11Shape_MouseEnter(object sender, MouseEventArgs e)
        {
            // OriginalSource may be a child element, and the cursor is set on that child.
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                wf11Shape.Fill(Colors.Blue, 0.8);
                element.Cursor = Cursors.Hand;
            }
        }

        private void WF11Shape_MouseLeave(object sender, MouseEventArgs e)
        {
            // While a drag is in progress the highlight stays even after the pointer leaves the
            // shape.
            if (!trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    wf11Shape.Fill(Colors.Green, 1);
                    element.Cursor = Cursors.Arrow;
                }
            }
        }

        private void WF11Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both flags are reset on every press so that nothing carries over from an earlier
            // drag.
            pointHadActualMove = false;
            trackingPointMouseMove = false;
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                //显示鼠标将要落下的图标
                wf11Shape.Fill(Colors.Blue, 0.8);
                //显示阴影
                mousePosition = e.GetPosition(_cnsParent);
                originalPosition = e.GetPosition(null);
                // Grab offset inside the shape, used by ShowShadow so the shadow does not jump to
                // the pointer.
                x = mousePosition.X - Canvas.GetLeft(wf11Shape);
                y = mousePosition.Y - Canvas.GetTop(wf11Shape);

                element.Cursor = Cursors.Hand;
                trackingPointMouseMove = true;
                // Capture keeps move and up events arriving even when the pointer leaves the
                // shape.
                element.CaptureMouse();
                e.Handled = true;
            }
        }

        private void WF11Shape_MouseMove(object sender, MouseEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                // Repeated events at the same position are ignored.
                if (mousePosition != e.GetPosition(_cnsParent))
                {
                    mousePosition = e.GetPosition(_cnsParent);
                    ShowShadow(mousePosition, WF11PointType.Excursion);

                    // Only the latest position counts, so dragging outside and back inside makes
                    // creation possible again.
                    if (CheckPoint(mousePosition)) pointHadActualMove = true;
                    else pointHadActualMove = false;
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
                    wf11Shape.Fill(Colors.Green, 1);
                    element.Cursor = Cursors.Arrow;
                    element.ReleaseMouseCapture();
                }

                //应该满足两个条件才能算是真正的移动
                //1.开始记录和地点不同
                //2.不能超出shellCanvas
                if (pointHadActualMove)
                {
                    // Same translation as CheckPoint. The single point, together with WF11Type, is
                    // what the container uses to create the element.
                    Point realMovePosition = new Point(mousePosition.X - (originalPosition.X - _startLocation.X) + _container.SimpleShapeLeft, mousePosition.Y - (originalPosition.Y - _startLocation.Y));
                    PointCollection pointCollectionSource = new PointCollection();
                    pointCollectionSource.Add(realMovePosition);
                    _container.CreateWF11Element(this.WF11Type, pointCollectionSource);
                    e.Handled = true;
                    pointHadActualMove = false;
                }
                // Compares root-relative positions. Any movement sends the shadow back to rest,
                // while a click without movement leaves it where it is.
                if (e.GetPosition(null) != originalPosition)
                {
                    ShowShadow(GetMe(), WF11PointType.Precision);
                }
                trackingPointMouseMove = false;
            }
        }
    }
}
