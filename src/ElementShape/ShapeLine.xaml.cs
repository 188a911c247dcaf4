/*
 * Draws an orthogonal connector of four points (start, two bends, end) between workflow elements,
 * with the shadow polyline plShadow holding the points being edited. ShowMe copies those points
 * onto the three segments, the hotspots and the arrowhead, and GetMe reads the drawn geometry
 * back. On mouse down a hotspot or segment is captured. Each move rebuilds the shadow for that
 * drag kind, checks it against the range from SetRange, and for end or whole-line drags relinks
 * the ends to elements under them. On release the line is either committed with its ends snapped
 * to element hotspots, or the shadow and the links are restored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Workflow11.Designer.Designer;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.ElementShape
{
    public partial class ShapeLine : UserControl, IWF11Shape
    {
        #region 变量

        #region 枚举
        /// <summary>
        /// Which part a press grabbed; None means nothing draggable was hit and no tracking starts,
        /// Line drags the whole connector by the mouse delta.
        /// </summary>
        private enum LineMoveType
        {
            None,   //不移动
            Begin,  //起点
            Center, //中点
            End,    //终点
            Line
        };

        /// <summary>
        /// Z means both bends share one X, so the middle segment is vertical and the outer ones
        /// horizontal; N means the bends share one Y and the middle segment is horizontal.
        /// </summary>
        public enum LineShape
        {
            Z,  //横
            N   //纵
        };
        #endregion

        /// <summary>
        /// Reference element for every mouse position read during a drag, so it must be set before
        /// the user can drag the line.
        /// </summary>
        private UIElement _UIContainter = null; //宿主容器
        /// <summary>
        /// Bounds used by CheckPoints; the width and height values are compared directly as the
        /// largest allowed X and Y, not added to left and top.
        /// </summary>
        private double _CanvasLeft = 0;
        private double _CanvasWidth = 0;
        private double _CanvasTop = 0;
        private double _CanvasHeight = 0;

        /// <summary>
        /// Holds the element under the start point, and the code always casts it to IWF11Element;
        /// it changes while a drag moves the ends.
        /// </summary>
        private UIElement _beginWF11Element = null; //连线起点
        private WF11HotspotType _beginWF11ElementHotspot;
        private UIElement _endWF11Element = null;   //连线尾点
        private WF11HotspotType _endWF11ElementHotspot;
        //拖动开始时所连接的元素，拖动被拒时恢复
        private UIElement _dragBeginWF11Element = null;
        private UIElement _dragEndWF11Element = null;

        /// <summary>
        /// Start value only; both mouse-down handlers reassign it before tracking begins.
        /// </summary>
        private LineMoveType _MoveType = LineMoveType.Begin;
        private WF11ElementState _wf11State = WF11ElementState.UnFocus;
        private IContainer _container;
        private WF11Line _wf11Line;

        /// <summary>
        /// True from a press on a draggable part until release; MouseMove does nothing without it,
        /// and the leave handlers keep the drag cursor while it is set.
        /// </summary>
        private bool trackingPointMouseMove = false;
        /// <summary>
        /// Result of the latest bounds check; at release it decides between committing the shadow
        /// and restoring the line.
        /// </summary>
        private bool pointHadActualMove = false;
        /// <summary>
        /// Set only when the latest move relinked the ends, so center drags and out-of-range moves
        /// skip hotspot snapping on release.
        /// </summary>
        private bool linkWF11Element = false;

        //用于中点移动和Line移动时，保持前一次的鼠标位置
        private Point previousPoint;
        /// <summary>
        /// Last mouse position of a whole-line drag; each move shifts the shadow by the distance
        /// from it and then replaces it.
        /// </summary>
        private Point mousePosition;
        #endregion

        #region 构造与初始化
        public ShapeLine()
        {
            InitializeComponent();
            #region 初始化线条
            // Sample Z connector from (5,5) to (65,45) with both bends at X=35; ShowMe may still
            // merge a bend into an end if the hotspot ellipses are tall enough.
            PointCollection points = new PointCollection();
            points.Add(new Point(5, 5));
            points.Add(new Point(35, 5));
            points.Add(new Point(35, 45));
            points.Add(new Point(65, 45));
            // The same collection goes to plShadow and ShowMe, so ShowMe can clear it in place,
            // which is harmless because it copies the four points before clearing.
            plShadow.Points = points;
            ShowMe(points);
            #endregion
            // The state starts as UnFocus, so this call always passes its guard and shows the
            // handles.
            SetFocus();
        }
        #endregion

        #region 方法
        /// <summary>
        /// Must be called before dragging, since with all bounds at zero every point with a
        /// positive coordinate fails CheckPoints.
        /// </summary>
        public void SetRange(double canvasLeft, double canvasTop, double canvasWidth, double canvasHeight)
        {
            _CanvasLeft = canvasLeft;
            _CanvasTop = canvasTop;
            _CanvasWidth = canvasWidth;
            _CanvasHeight = canvasHeight;
        }
        #endregion

        #region 属性
        public UIElement UIContainer
        {
            get { return _UIContainter; }
            set { _UIContainter = value; }
        }

        public UIElement BeginWF11Element
        {
            get { return _beginWF11Element; }
            set { _beginWF11Element = value; }
        }

        public WF11HotspotType BeginWF11ElementHotspot
        {
            get { return _beginWF11ElementHotspot; }
            set { _beginWF11ElementHotspot = value; }
        }

        public UIElement EndWF11Element
        {
            get { return _endWF11Element; }
            set { _endWF11Element = value; }
        }

        public WF11HotspotType EndWF11ElementHotspot
        {
            get { return _endWF11ElementHotspot; }
            set { _endWF11ElementHotspot = value; }
        }

        /// <summary>
        /// Read-only; it changes only through SetFocus, SetUnFocus and SetSelected.
        /// </summary>
        public WF11ElementState WF11State
        {
            get { return _wf11State; }
        }

        public IContainer Container
        {
            get
            {
                return _container;
            }
            set
            {
                _container = value;
            }
        }

        public WF11Line WF11Line
        {
            get { return _wf11Line; }
            set { _wf11Line = value; }
        }
        #endregion

        #region 维护线条
        /// <summary>
        /// Repeated calls do nothing because of the state guard; the center handle is hidden for a
        /// straight line since there is no bend to move.
        /// </summary>
        public void SetFocus()
        {
            if (WF11State != WF11ElementState.Focus)
            {
                //设置Hotspot颜色
                SetHotspotStyle(Colors.Yellow, 1);
                //显示对象
                ellipseBegin.Visibility = Visibility.Visible;
                rectangleCenter.Visibility = Visibility.Visible;
                ellipseEnd.Visibility = Visibility.Visible;
                if (IsStraightLine()) rectangleCenter.Visibility = Visibility.Collapsed;

                _wf11State = WF11ElementState.Focus;
            }
        }

        /// <summary>
        /// Hides every handle, so a line without focus can't be grabbed by its hotspots, only by
        /// its segments.
        /// </summary>
        public void SetUnFocus()
        {
            if (WF11State != WF11ElementState.UnFocus)
            {
                //设置Hotspot颜色
                SetHotspotStyle(Colors.Blue, 0.8);
                //隐藏对象
                ellipseBegin.Visibility = Visibility.Collapsed;
                rectangleCenter.Visibility = Visibility.Collapsed;
                ellipseEnd.Visibility = Visibility.Collapsed;

                _wf11State = WF11ElementState.UnFocus;
            }
        }

        /// <summary>
        /// Unlike SetFocus, this keeps the center handle visible even on a straight line.
        /// </summary>
        public void SetSelected()
        {
            if (WF11State != WF11ElementState.Selected)
            {
                //设置Hotspot颜色
                SetHotspotStyle(Colors.Red, 1);
                //显示对象
                ellipseBegin.Visibility = Visibility.Visible;
                rectangleCenter.Visibility = Visibility.Visible;
                ellipseEnd.Visibility = Visibility.Visible;

                _wf11State = WF11ElementState.Selected;
            }
        }

        public void SetTitle(string title)
        {

        }

        /// <summary>
        /// Returns a fixed caption no matter what was passed to SetTitle.
        /// </summary>
        public string GetTitle()
        {
            return "连线";
        }

        /// <summary>
        /// Segments take the given opacity while the arrowhead is always fully opaque.
        /// </summary>
        public void Fill(Color color, double opacity)
        {
            lineLeft.Stroke = new SolidColorBrush(color);
            lineLeft.Opacity = opacity;
            lineCenter.Stroke = new SolidColorBrush(color);
            lineCenter.Opacity = opacity;
            lineRight.Stroke = new SolidColorBrush(color);
            lineRight.Opacity = opacity;
            arrowhead.Fill = new SolidColorBrush(color);
            arrowhead.Opacity = 1;
        }

        /// <summary>
        /// The center handle only gets the opacity; its fill brush is left as it is.
        /// </summary>
        private void SetHotspotStyle(Color color, double opacity)
        {
            ellipseBegin.Fill = new SolidColorBrush(color);
            ellipseBegin.Opacity = opacity;
            rectangleCenter.Opacity = opacity;
            ellipseEnd.Fill = new SolidColorBrush(color);
            ellipseEnd.Opacity = opacity;
        }

        /// <summary>
        /// Sets the base for the first offset of ShowShadow with Excursion; call it when a group
        /// drag starts.
        /// </summary>
        public void SetPreviousPoint(Point mousePoint)
        {
            previousPoint = mousePoint;
        }

        /// <summary>
        /// Excursion shifts the shadow by the mouse delta and advances the base, so calls add up;
        /// base (10,10) then mouse (15,12) moves every point by (5,2). Any other type resets the
        /// shadow to the drawn line.
        /// </summary>
        public void ShowShadow(Point mousePoint, WF11PointType wf11PointType)
        {
            if (wf11PointType == WF11PointType.Excursion)
            {
                plShadow.Points = GetPloyline(plShadow.Points, previousPoint, mousePoint);
                previousPoint = mousePoint;
            }
            else
            {
                plShadow.Points = GetMe();
            }
        }

        /// <summary>
        /// Commits the current shadow to the drawn segments and handles.
        /// </summary>
        public void ShowMe()
        {
            ShowMe(plShadow.Points);
        }

        /// <summary>
        /// Preview only: routes a new shadow between the two points without redrawing the line.
        /// </summary>
        public void ShowShadow(Point pBegin, Point pEnd)
        {
            plShadow.Points = GetPloyline(pBegin, pEnd);
        }

        public void ShowShadow(PointCollection points)
        {
            plShadow.Points = points;
        }

        /// <summary>
        /// Routes a fresh connector between the two points and draws it at once.
        /// </summary>
        public void ShowMe(Point pBegin, Point pEnd)
        {
            plShadow.Points = GetPloyline(pBegin, pEnd);
            ShowMe(plShadow.Points);
        }

        /// <summary>
        /// Checks whether the span between the start and end points overlaps the rectangle at point
        /// with width x and height y on both axes, in either direction of the line; the bends are
        /// ignored. For pB (0,0), pE (100,50) and a 10 by 10 rectangle at (40,20), both axes
        /// overlap and it returns true.
        /// </summary>
        public bool IsInside(Point point, double x, double y)
        {
            Point pB = plShadow.Points[0];
            Point pE = plShadow.Points[3];
            //处理Z形线条
            if (GetLineShape() == LineShape.Z)
            {
                // For Z lines the X comparisons, along the outer segments, are inclusive and the Y
                // comparisons strict.
                if ((pE.X >= point.X && pB.X <= point.X + x || pB.X >= point.X && pE.X <= point.X + x) && ((pE.Y > point.Y && pB.Y < point.Y + y || pB.Y > point.Y && pE.Y < point.Y + y)))
                {
                    return true;
                }
            }
            else
            {         //处理N形线条
                // For N lines it is the reverse: Y comparisons are inclusive and X comparisons
                // strict.
                if ((pE.Y >= point.Y && pB.Y <= point.Y + y || pB.Y >= point.Y && pE.Y <= point.Y + y) && ((pE.X > point.X && pB.X < point.X + x || pB.X > point.X && pE.X < point.X + x)))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Needs exactly four points. An outer segment shorter than half an end ellipse's height is
        /// folded into its end, and the far bend moves with it so the middle segment stays
        /// axis-aligned.
        /// </summary>
        public void ShowMe(PointCollection points)
        {

            Point pB = points[0];
            Point p1 = points[1];
            Point p2 = points[2];
            Point pE = points[3];
            //连线起点、终点吸附特性（当鼠标位置距离起点很近时，将鼠标位置吸到起点）
            bool changePoints = false;
            // For pB (100,50), p1 (104,50), p2 (104,90) and a height of 10, |100−104|=4 ≤ 5, so p1
            // becomes (100,50) and p2 becomes (100,90).
            if (pB.Y == p1.Y && Math.Abs(pB.X - p1.X) <= ellipseBegin.Height/2)
            {
                p1 = pB;
                p2.X = p1.X;
                changePoints = true;
            }
            else if (pB.X == p1.X && Math.Abs(pB.Y - p1.Y) <= ellipseBegin.Height/2)
            {
                p1 = pB;
                p2.Y = p1.Y;
                changePoints = true;
            }
            // The end side is checked after the start side and uses the already adjusted p2, so
            // both folds can happen in one call.
            if (p2.Y == pE.Y && Math.Abs(p2.X - pE.X) <= ellipseEnd.Height/2)
            {
                p2 = pE;
                p1.X = p2.X;
                changePoints = true;
            }
            else if (p2.X == pE.X && Math.Abs(p2.Y - pE.Y) <= ellipseEnd.Height/2)
            {
                p2 = pE;
                p1.Y = p2.Y;
                changePoints = true;
            }
            // The shadow is rewritten in place so later reads of plShadow match what is drawn
            // after folding.
            if (changePoints)
            {
                plShadow.Points.Clear();
                plShadow.Points.Add(pB);
                plShadow.Points.Add(p1);
                plShadow.Points.Add(p2);
                plShadow.Points.Add(pE);
            }
            Canvas.SetLeft(ellipseBegin, pB.X - ellipseBegin.Width/2);
            Canvas.SetTop(ellipseBegin, pB.Y - ellipseBegin.Height/2);
            lineLeft.X1 = pB.X;
            lineLeft.Y1 = pB.Y;
            lineLeft.X2 = p1.X;
            lineLeft.Y2 = p1.Y;
            lineCenter.X1 = p1.X;
            lineCenter.Y1 = p1.Y;
            lineCenter.X2 = p2.X;
            lineCenter.Y2 = p2.Y;
            // Puts the center handle at the midpoint of the middle segment.
            Canvas.SetLeft(rectangleCenter, (p1.X < p2.X ? p1.X : p2.X) + Math.Abs(p2.X - p1.X)/2);
            Canvas.SetTop(rectangleCenter, (p1.Y < p2.Y ? p1.Y : p2.Y) + Math.Abs(p2.Y - p1.Y)/2);
            // Then raises it by its height times sin(π/4) less one; for a height of 8 that is
            // about 4.66 up.
            Canvas.SetTop(rectangleCenter, Canvas.GetTop(rectangleCenter) - rectangleCenter.Height * Math.Sin(Math.PI / 4) + 1);
            lineRight.X1 = p2.X;
            lineRight.Y1 = p2.Y;
            lineRight.X2 = pE.X;
            lineRight.Y2 = pE.Y;
            Canvas.SetLeft(ellipseEnd, pE.X - ellipseEnd.Width/2);
            Canvas.SetTop(ellipseEnd, pE.Y - ellipseEnd.Height/2);
            // The arrowhead sits on the end point and takes its angle from the last segment that
            // has length: if folding made p2 equal pE, the middle segment is used.
            Canvas.SetLeft(arrowhead, pE.X);
            Canvas.SetTop(arrowhead, pE.Y);
            if (pE == p2)
                arrowhead.SetAngleByPoint(p1, p2);
            else
                arrowhead.SetAngleByPoint(p2, pE);
        }

        /// <summary>
        /// Rebuilds the four points from what is drawn: the ends from the ellipse centers and the
        /// bends from the segment coordinates, which is how a rejected drag gets the line back.
        /// </summary>
        public PointCollection GetMe()
        {
            PointCollection points = new PointCollection();
            Point p1 = new Point();
            Point p2 = new Point();
            Point p3 = new Point();
            Point p4 = new Point();

            p1.X = Canvas.GetLeft(ellipseBegin) + ellipseBegin.Width / 2;
            p1.Y = Canvas.GetTop(ellipseBegin) + ellipseBegin.Height / 2;
                // In a straight line a bend may have merged into an end, so the bends are read
                // from the inner ends of the outer segments instead of lineCenter.
                if (IsStraightLine())
                {
                    p2.X = lineLeft.X2;
                    p2.Y = lineLeft.Y2;
                    p3.X = lineRight.X1;
                    p3.Y = lineRight.Y1;
                }
                else
                {
                    p2.X = lineCenter.X1;
                    p2.Y = lineCenter.Y1;
                    p3.X = lineCenter.X2;
                    p3.Y = lineCenter.Y2;
                }

            p4.X = Canvas.GetLeft(ellipseEnd) + ellipseEnd.Width / 2;
            p4.Y = Canvas.GetTop(ellipseEnd) + ellipseEnd.Height / 2;

            points.Add(p1);
            points.Add(p2);
            points.Add(p3);
            points.Add(p4);

            return points;
        }

        /// <summary>
        /// Picks Z when the horizontal distance is larger and puts both bends halfway between the
        /// ends; (0,0) to (100,40) gives bends (50,0) and (50,40). A tie gives N.
        /// </summary>
        public PointCollection GetPloyline(Point pBegin, Point pEnd)
        {
            PointCollection points = new PointCollection();
            Point p1 = new Point();
            Point p2 = new Point();

            if (GetPloylineShape(pBegin, pEnd) == LineShape.Z)
            {
                p1.X = (pBegin.X < pEnd.X ? pBegin.X : pEnd.X) + Math.Abs(pEnd.X - pBegin.X) / 2;
                p1.Y = pBegin.Y;
                p2.X = (pBegin.X < pEnd.X ? pBegin.X : pEnd.X) + Math.Abs(pEnd.X - pBegin.X) / 2;
                p2.Y = pEnd.Y;
            }
            else
            {
                p1.X = pBegin.X;
                p1.Y = (pBegin.Y < pEnd.Y ? pBegin.Y : pEnd.Y) + Math.Abs(pEnd.Y - pBegin.Y) / 2;
                p2.X = pEnd.X;
                p2.Y = (pBegin.Y < pEnd.Y ? pBegin.Y : pEnd.Y) + Math.Abs(pEnd.Y - pBegin.Y) / 2;
            }

            points.Add(pBegin);
            points.Add(p1);
            points.Add(p2);
            points.Add(pEnd);

            return points;
        }

        /// <summary>
        /// Keeps both ends at the drawn ellipse centers and slides the middle segment along its
        /// free axis to pass through pCenter, with the shape taken from the drawn line.
        /// </summary>
        private PointCollection GetPloyline(Point pCenter)
        {
            PointCollection points = new PointCollection();
            Point p1 = new Point(Canvas.GetLeft(ellipseBegin) + ellipseBegin.Width / 2, Canvas.GetTop(ellipseBegin) + ellipseBegin.Height / 2);
            Point p2;
            Point p3;
            if (GetLineShape() == LineShape.Z)
            {
                p2 = new Point(pCenter.X, Canvas.GetTop(ellipseBegin) + ellipseBegin.Height / 2);
                p3 = new Point(pCenter.X, Canvas.GetTop(ellipseEnd) + ellipseEnd.Height / 2);
            }
            else
            {
                p2 = new Point(Canvas.GetLeft(ellipseBegin) + ellipseBegin.Width / 2, pCenter.Y);
                p3 = new Point(Canvas.GetLeft(ellipseEnd) + ellipseEnd.Width / 2, pCenter.Y);
            }
            Point p4 = new Point(Canvas.GetLeft(ellipseEnd) + ellipseEnd.Width / 2, Canvas.GetTop(ellipseEnd) + ellipseEnd.Height / 2);

            points.Add(p1);
            points.Add(p2);
            points.Add(p3);
            points.Add(p4);

            return points;
        }

        /// <summary>
        /// Translates every point by pNew − pOld into a new collection, leaving the input
        /// untouched.
        /// </summary>
        public PointCollection GetPloyline(PointCollection points, Point pOld, Point pNew)
        {
            double x = pNew.X - pOld.X;
            double y = pNew.Y - pOld.Y;
            PointCollection pointsNew = new PointCollection();
            for (int i = 0; i < points.Count; i++)
            {
                pointsNew.Add(new Point(points[i].X + x, points[i].Y + y));
            }
            return pointsNew;
        }

        /// <summary>
        /// True only if every point lies inside the range with its edges included; an empty
        /// collection passes.
        /// </summary>
        public bool CheckPoints(PointCollection points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].X < _CanvasLeft || points[i].X > _CanvasWidth)
                    return false;
                if (points[i].Y < _CanvasTop || points[i].Y > _CanvasHeight)
                    return false;
            }
            return true;
        }

        private LineShape GetPloylineShape(Point pBegin, Point pEnd)
        {
            if (Math.Abs(pEnd.X - pBegin.X) > Math.Abs(pEnd.Y - pBegin.Y))
                return LineShape.Z;
            else
                return LineShape.N;
        }

        /// <summary>
        /// Reads the drawn middle segment, not the shadow, so during a drag it reflects the last
        /// committed shape; a middle segment of zero length counts as Z.
        /// </summary>
        public LineShape GetLineShape()
        {
            if (lineCenter.X1 == lineCenter.X2)
            {
                return LineShape.Z;
            }
            else
                return LineShape.N;
        }

        /// <summary>
        /// True when start and end share an X or a Y on the drawn line, which happens after both
        /// outer segments have been folded away.
        /// </summary>
        public bool IsStraightLine()
        {
            return lineLeft.X1 == lineRight.X2 || lineLeft.Y1 == lineRight.Y2;
        }
        #endregion

        #region 事件
        #region Hotspot事件
        /// <summary>
        /// Parts are told apart by comparing Name, so each named part in the markup needs a
        /// different name.
        /// </summary>
        private void Hotspot_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                if (element.Name == rectangleCenter.Name)
                {
                    if (GetLineShape() == LineShape.Z)
                        element.Cursor = Cursors.SizeWE;
                    else
                        element.Cursor = Cursors.SizeNS;
                }
                else
                    element.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Keeps the drag cursor while tracking, since the captured part may report leave events
        /// during the drag.
        /// </summary>
        private void Hotspot_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    element.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Ignored while the line is in a multi-selection. The linked ends are saved for a restore,
        /// and the mouse is captured so moves and the release arrive even off the part.
        /// </summary>
        private void Hotspot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Container.IsMultiSelected(WF11Line))
                return;
            pointHadActualMove = false;
            trackingPointMouseMove = false;
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                _MoveType = LineMoveType.None;
                if (element.Name == ellipseBegin.Name)
                {
                    _MoveType = LineMoveType.Begin;
                    element.Cursor = Cursors.Hand;
                }
                else if (element.Name == rectangleCenter.Name)
                {
                    _MoveType = LineMoveType.Center;
                    if (GetLineShape() == LineShape.Z)
                        element.Cursor = Cursors.SizeWE;
                    else
                        element.Cursor = Cursors.SizeNS;
                }
                else if (element.Name == ellipseEnd.Name)
                {
                    _MoveType = LineMoveType.End;
                    element.Cursor = Cursors.Hand;
                }
                else if (element.Name == lineLeft.Name || element.Name == lineCenter.Name || element.Name == lineRight.Name || element.Name == arrowhead.Name)
                {
                    _MoveType = LineMoveType.Line;
                    // Only a whole-line drag needs a starting position; end and center drags work
                    // from the absolute mouse position.
                    mousePosition = e.GetPosition(UIContainer);
                    element.Cursor = Cursors.Hand;
                }
                if (_MoveType != LineMoveType.None)
                {
                    trackingPointMouseMove = true;
                    _dragBeginWF11Element = BeginWF11Element;
                    _dragEndWF11Element = EndWF11Element;
                    element.CaptureMouse();
                }
            }
        }

        /// <summary>
        /// End drags reroute the whole shadow between the mouse and the other drawn end, so the
        /// shape can switch between Z and N while dragging.
        /// </summary>
        private void Hotspot_MouseMove(object sender, MouseEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                Point P1;
                Point P2;
                switch (_MoveType)
                {
                    case LineMoveType.Begin:
                        P1 = new Point(e.GetPosition(UIContainer).X, e.GetPosition(UIContainer).Y);
                        P2 = new Point(Canvas.GetLeft(ellipseEnd) + ellipseEnd.Width / 2, Canvas.GetTop(ellipseEnd) + ellipseEnd.Height / 2);
                        plShadow.Points = GetPloyline(P1, P2);
                        break;
                    case LineMoveType.Center:
                        plShadow.Points = GetPloyline(e.GetPosition(UIContainer));
                        break;
                    case LineMoveType.End:
                        P1 = new Point(Canvas.GetLeft(ellipseBegin) + ellipseBegin.Width / 2, Canvas.GetTop(ellipseBegin) + ellipseBegin.Height / 2);
                        P2 = new Point(e.GetPosition(UIContainer).X, e.GetPosition(UIContainer).Y);
                        plShadow.Points = GetPloyline(P1, P2);
                        break;
                    case LineMoveType.Line:
                        // Skips zero moves, and each shift is measured from the previous event, so
                        // the offsets add up.
                        if (mousePosition != e.GetPosition(UIContainer))
                        {
                            plShadow.Points = GetPloyline(plShadow.Points, mousePosition, e.GetPosition(UIContainer));
                            mousePosition = e.GetPosition(UIContainer);
                        }
                        break;
                }

                // Any point outside the range marks the move invalid, and a release in that state
                // restores the line.
                if (!CheckPoints(plShadow.Points)) pointHadActualMove = false;
                else pointHadActualMove = true;

                // Each valid end or whole-line move detaches both ends and reattaches them to the
                // element under each shadow end; if the element refuses the add, that end stays
                // unlinked. Linked targets are shown as selected. Center drags never relink
                // because the ends don't move.
                if (pointHadActualMove && _MoveType != LineMoveType.Center && _MoveType != LineMoveType.None)
                {
                    linkWF11Element = true;
                    if (BeginWF11Element != null)
                    {
                        ((IWF11Element)BeginWF11Element).BeginWF11LinesRemove(WF11Line);
                        ((IWF11Element)BeginWF11Element).SetUnFocus();
                    }
                    BeginWF11Element = Container.GetWF11ElementByPoint(plShadow.Points[0]);
                    if (BeginWF11Element != null)
                    {
                        if (!((IWF11Element)BeginWF11Element).BeginWF11LinesAdd(WF11Line))
                            BeginWF11Element = null;
                        else
                            ((IWF11Element)BeginWF11Element).SetSelected();
                    }
                    if (EndWF11Element != null)
                    {
                        ((IWF11Element)EndWF11Element).EndWF11LinesRemove(WF11Line);
                        ((IWF11Element)EndWF11Element).SetUnFocus();
                    }
                    EndWF11Element = Container.GetWF11ElementByPoint(plShadow.Points[3]);
                    if (EndWF11Element != null)
                    {
                        if (!((IWF11Element)EndWF11Element).EndWF11LinesAdd(WF11Line))
                            EndWF11Element = null;
                        else
                            ((IWF11Element)EndWF11Element).SetSelected();
                    }
                }
                else
                {
                    // Center drags and moves out of range land here, so release skips hotspot
                    // snapping.
                    linkWF11Element = false;
                }
            }
        }

        /// <summary>
        /// Only acts on a drag started by this control's mouse-down handlers; other releases are
        /// ignored.
        /// </summary>
        private void Hotspot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    element.Cursor = Cursors.Arrow;
                    element.ReleaseMouseCapture();
                }
                if (pointHadActualMove)
                {
                    //连线起点、终点吸附到所连接元素的最近热点
                    if (linkWF11Element && (BeginWF11Element != null || EndWF11Element != null))
                    {
                        Point startPoint;
                        if (BeginWF11Element != null)
                        {
                            BeginWF11ElementHotspot = ((IWF11Element)BeginWF11Element).GetNearHotspot(plShadow.Points[0]);
                            startPoint = ((IWF11Element)BeginWF11Element).GetHotspot(BeginWF11ElementHotspot);
                            ((IWF11Element)BeginWF11Element).SetUnFocus();
                        }
                        else
                            startPoint = plShadow.Points[0];
                        Point endPoint;
                        if (EndWF11Element != null)
                        {
                            EndWF11ElementHotspot = ((IWF11Element)EndWF11Element).GetNearHotspot(plShadow.Points[3]);
                            endPoint = ((IWF11Element)EndWF11Element).GetHotspot(EndWF11ElementHotspot);
                            ((IWF11Element)EndWF11Element).SetUnFocus();
                        }
                        else
                            endPoint = plShadow.Points[3];

                        plShadow.Points = GetPloyline(startPoint, endPoint);
                    }

                    // Draws the accepted shadow; marking the event handled keeps the release from
                    // bubbling to the host.
                    ShowMe(plShadow.Points);
                    e.Handled = true;
                    pointHadActualMove = false;
                }
                else
                {
                    // Without a valid move the shadow is reset to the line as drawn, which drops
                    // any preview, and the line is linked again to the elements it had when the
                    // drag began.
                    plShadow.Points = GetMe();
                    if (BeginWF11Element != null)
                    {
                        ((IWF11Element)BeginWF11Element).BeginWF11LinesRemove(WF11Line);
                        ((IWF11Element)BeginWF11Element).SetUnFocus();
                    }
                    if (EndWF11Element != null)
                    {
                        ((IWF11Element)EndWF11Element).EndWF11LinesRemove(WF11Line);
                        ((IWF11Element)EndWF11Element).SetUnFocus();
                    }
                    // Reattaches the ends saved at mouse down, which may be null if the line was
                    // loose then.
                    BeginWF11Element = _dragBeginWF11Element;
                    if (BeginWF11Element != null)
                        ((IWF11Element)BeginWF11Element).BeginWF11LinesAdd(WF11Line);
                    EndWF11Element = _dragEndWF11Element;
                    if (EndWF11Element != null)
                        ((IWF11Element)EndWF11Element).EndWF11LinesAdd(WF11Line);
                }
                // Ends tracking only after commit or restore, so the leave handlers keep the drag
                // cursor until the release.
                trackingPointMouseMove = false;
            }
        }

        /// <summary>
        /// Same as the hotspot handler, except that a press on the arrowhead always starts a
        /// whole-line drag.
        /// </summary>
        private void Arrowhead_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Container.IsMultiSelected(WF11Line))
                return;
            pointHadActualMove = false;
            trackingPointMouseMove = false;
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                _MoveType = LineMoveType.None;
                _MoveType = LineMoveType.Line;
                mousePosition = e.GetPosition(UIContainer);
                element.Cursor = Cursors.Hand;
                if (_MoveType != LineMoveType.None)
                {
                    trackingPointMouseMove = true;
                    _dragBeginWF11Element = BeginWF11Element;
                    _dragEndWF11Element = EndWF11Element;
                    element.CaptureMouse();
                }
            }
        }

        #endregion

        #region Line事件
        /// <summary>
        /// Segments always show a hand cursor, since pressing on them drags the whole line.
        /// </summary>
        private void Line_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                element.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Same rule as the hotspot handler: the cursor is reset only when no drag is being
        /// tracked.
        /// </summary>
        private void Line_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    element.Cursor = Cursors.Arrow;
                }
            }
        }
        #endregion
        #endregion
    }
}
