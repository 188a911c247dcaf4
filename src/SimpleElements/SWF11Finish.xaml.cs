/*
 * A draggable WPF element that, when dropped inside the canvas bounds, asks its container to
 * create a Finish element at the drop point. InitializeMe must run first, because it stores the
 * container, start location and canvas bounds. Mouse-down records positions and captures the
 * mouse. Each move slides the Shadow element after the cursor and checks the bounds. Mouse-up
 * releases the capture, creates the element if the last move was in bounds, and sends the shadow
 * back to the shape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Workflow11.Designer.SimpleElements
{
    public partial class SWF11Finish : UserControl,ISWF11Element
    {
        private Designer.IContainer _container;
        private Point _startLocation;
        private Canvas _cnsParent;
        private Point originalPosition;
        /// <summary>
        /// Latest pointer position relative to _cnsParent, while originalPosition is relative to
        /// the window.
        /// </summary>
        private Point mousePosition;
        /// <summary>
        /// x and y hold the grab offset of the pointer inside the shape, so the shadow keeps the
        /// spot the user grabbed.
        /// </summary>
        private double x;
        private double y;
        private double _CanvasLeft = 0;
        private double _CanvasWidth = 0;
        private double _CanvasTop =0;
        private double _CanvasHeight =0;
        private double _ShadowX = 4;
        private double _ShadowY = 4;
        /// <summary>
        /// True only between a mouse-down on the shape and the matching mouse-up.
        /// </summary>
        private bool trackingPointMouseMove = false;
        private bool pointHadActualMove = false;

        public SWF11Finish()
        {
            InitializeComponent();
            this.wf11Shape.SetUnFocus();
        }

        #region ISWF11Element 成员

        public void InitializeMe(Designer.IContainer container, System.Windows.Point startLocation, System.Windows.Controls.Canvas cnsParent, double canvasLeft, double canvasTop)
        {
            this._container = container;
            this._startLocation = startLocation;
            this._cnsParent = cnsParent;
            this._CanvasLeft = canvasLeft;
            this._CanvasTop = canvasTop;
            // Canvas size is read once here; a later resize is not seen by CheckPoint.
            this._CanvasWidth = cnsParent.Width;
            this._CanvasHeight = cnsParent.Height;
        }
        public Elements.WF11ElementType WF11Type
        {
            get { return Elements.WF11ElementType.WF11Finish; }
        }

        #endregion
        #region Help
        /// <summary>
        /// Precision puts the shadow exactly at point. Otherwise the grab offset is removed and the
        /// 4-pixel shadow offset added: a pointer at (100,50) with x=10, y=5 gives left 94 and top
        /// 49.
        /// </summary>
        private void ShowShadow(Point point,Elements.WF11PointType wf11PointType)
        {
            if(Elements.WF11PointType.Precision==wf11PointType)
            { 
                Canvas.SetLeft(this.Shadow,point.X);
                Canvas.SetTop(this.Shadow,point.Y);
                   
            }
            else
            {
                Canvas.SetLeft(this.Shadow,point.X-x+this._ShadowX);
                Canvas.SetTop(this.Shadow,point.Y-y+this._ShadowX);
            }
        }
        /// <summary>
        /// Shape's canvas position plus the shadow offsets, which is where the shadow rests when no
        /// drag is in progress.
        /// </summary>
        private Point GetMe()
        {
            return new Point(Canvas.GetLeft(this.wf11Shape)+this._ShadowX,
                Canvas.GetTop(this.wf11Shape)+this._ShadowY);
        }
        private bool CheckPoint(Point mousePosition)
        {
            // Example: mouse X 120, originalPosition.X 30, start X 200, SimpleShapeLeft 50 gives
            // 120-(30-200)+50=340, which must lie between _CanvasLeft and _CanvasWidth; the
            // vertical test has no SimpleShapeLeft term.
            if (mousePosition.X - (this.originalPosition.X - this._startLocation.X)+this._container.SimpleShapeLeft < this._CanvasLeft || mousePosition.X - (this.originalPosition.X - this._startLocation.X) +this._container.SimpleShapeLeft> this._CanvasWidth)
                return false;
            else if (mousePosition.Y - (this.originalPosition.Y - this._startLocation.Y) < this._CanvasTop || mousePosition.Y - (this.originalPosition.Y - this._startLocation.Y) > this._CanvasHeight)
                return false;
            else
                return true;
        }
        #endregion
        #region 事件
        private void WF11Shape_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                this.wf11Shape.Fill(Colors.Blue,0.8);
                element.Cursor = Cursors.Hand;
            }
        }

        private void WF11Shape_MouseLeave(object sender, MouseEventArgs e)
        {
            // While dragging, the blue highlight is kept even if the pointer leaves the shape.
            if(!this.trackingPointMouseMove)
            { 
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    this.wf11Shape.Fill(Colors.Red,1);
                    element.Cursor = Cursors.Arrow;
                }
            }
        }

        private void WF11Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears both flags so state from an earlier drag cannot leak in.
            this.pointHadActualMove = false;
            this.trackingPointMouseMove = false;
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                this.wf11Shape.Fill(Colors.Blue, 0.8);
                mousePosition = e.GetPosition(this._cnsParent);
                originalPosition = e.GetPosition(null);
                x = mousePosition.X - Canvas.GetLeft(this.wf11Shape);
                y = mousePosition.Y - Canvas.GetTop(this.wf11Shape);
                element.Cursor = Cursors.Hand;
                this.trackingPointMouseMove = true;
                // Capture keeps move and up events arriving after the pointer leaves the shape.
                element.CaptureMouse();
                e.Handled = true;
            }
        }

        private void WF11Shape_MouseMove(object sender, MouseEventArgs e)
        {
            if(this.trackingPointMouseMove)
            {
                if (this.mousePosition!=e.GetPosition(this._cnsParent))
                {
                    this.mousePosition = e.GetPosition(this._cnsParent);
                    ShowShadow(this.mousePosition,Elements.WF11PointType.Excursion);
                    // Only the most recent move counts, so ending a drag outside the bounds
                    // cancels creation even after an in-bounds move.
                    if(CheckPoint(mousePosition))
                        this.pointHadActualMove=true;
                    else
                        this.pointHadActualMove = false;
                }

            }
        }

        private void WF11Shape_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    this.wf11Shape.Fill(Colors.Red,1);
                    element.Cursor = Cursors.Arrow;
                    element.ReleaseMouseCapture();
                }
                if (this.pointHadActualMove)
                {
                    // Same formula as CheckPoint, so the drop point is exactly the point that was
                    // checked.
                    Point point = new Point(this.mousePosition.X - (this.originalPosition.X - this._startLocation.X) + this._container.SimpleShapeLeft,
                        this.mousePosition.Y - (this.originalPosition.Y - this._startLocation.Y));
                    PointCollection pointsCollection = new PointCollection();
                    pointsCollection.Add(point);
                    this._container.CreateWF11Element(WF11Type, pointsCollection);
                    e.Handled = true;
                    this.pointHadActualMove = false;
                }
                // A pointer that did not move leaves the shadow alone; otherwise the shadow
                // returns to the shape.
                if (e.GetPosition(null)!=this.originalPosition)
                {
                    ShowShadow(GetMe(), Elements.WF11PointType.Precision);
                } 
                this.trackingPointMouseMove = false;
            }
        }
        #endregion
    }
}
