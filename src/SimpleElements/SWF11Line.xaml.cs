/*
 * Drag source for a connecting line in the designer's palette, drawn as a four-point path: start,
 * two bend points and end. ShowMe lays out the visible segments, end circles, center marker and
 * arrowhead from those points, and GetMe reads them back. While dragging, the shadow polyline is
 * shifted by each mouse delta and converted into design canvas coordinates. It is then
 * bounds-checked, and its first and last points are hit-tested for elements that can still take a
 * line, which are highlighted. On release the ends snap to the nearest hotspots of those elements
 * and the container is asked to create the line.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using Workflow11.Designer.Designer;
using Workflow11.Designer.ElementShape;
using Workflow11.Designer.Elements;
using Workflow11.Designer.SimpleElements;

namespace Workflow11.Designer.SimpleElements
{
    public partial class SWF11Line : UserControl, ISWF11Element
    {
        /// <summary>
        /// Design canvas bounds from InitializeMe; CheckPoints uses width and height as the right
        /// and bottom limits.
        /// </summary>
        private double _CanvasLeft = 0;
        private double _CanvasWidth = 0;
        private double _CanvasTop = 0;
        private double _CanvasHeight = 0;
        private IContainer _container;
        private Point _startLocation;
        private Canvas _cnsParent;
        /// <summary>
        /// Offset from shadow coordinates to the start location, added together with _startLocation
        /// and SimpleShapeLeft in both drag handlers.
        /// </summary>
        private double _ShadowX = -4;
        private double _ShadowY = -72;
        /// <summary>
        /// Hotspots chosen on release for the start and end elements.
        /// </summary>
        private WF11HotspotType _beginWF11ElementHotspot;
        private WF11HotspotType _endWF11ElementHotspot;
        /// <summary>
        /// Candidate elements under the first and last shadow points, refreshed on each move and
        /// cleared on release.
        /// </summary>
        private  UIElement _beginWF11Element = null;
        private  UIElement _endWF11Element = null;
        //curDraw
        private bool trackingPointMouseMove = false;
        /// <summary>
        /// True only while the latest move kept all four converted points inside the bounds; it
        /// decides whether a release creates a line.
        /// </summary>
        private bool pointHadActualMove = false;
        private Point originalPosition;
        private Point mousePosition;

		/// <summary>
		/// Default step shape: right 30, down 40, right 30. The same collection is handed to the
		/// shadow and to ShowMe.
		/// </summary>
		public SWF11Line()
		{
			this.InitializeComponent();
            PointCollection points = new PointCollection();
            points.Add(new Point(5, 5));
            points.Add(new Point(35, 5));
            points.Add(new Point(35, 45));
            points.Add(new Point(65, 45));
            plShadow.Points = points;
            //show
            ShowMe(points);
		}

        /// <summary>
        /// Stores what the drag handlers need. The parent canvas's Width and Height become the
        /// bounds, so later resizes of that canvas are not picked up.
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
                return WF11ElementType.WF11Line;
            }
        }

        #endregion

        #region Shape
        /// <summary>
        /// Colors the three segments and the arrowhead. The arrowhead's opacity is set to 1
        /// whatever the argument.
        /// </summary>
        private void Fill(System.Windows.Media.Color color, double opacity)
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
        /// Translates every point by pNew minus pOld into a new collection; e.g. pOld (10,10) and
        /// pNew (13,8) move (5,5) to (8,3).
        /// </summary>
        private PointCollection GetPloyline(PointCollection points, Point pOld, Point pNew)
        {
            double x = pNew.X - pOld.X;
            double y = pNew.Y - pOld.Y;
            PointCollection p = new PointCollection();
            for (int i = 0; i < points.Count; i++)
                p.Add(new Point(points[i].X + x, points[i].Y + y));
            return p;
        }

        /// <summary>
        /// Rejects the path if any point lies outside the stored bounds; an empty collection
        /// passes.
        /// </summary>
        private bool CheckPoints(PointCollection points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].X < _CanvasLeft || points[i].X > _CanvasWidth) return false;
                if (points[i].Y < _CanvasTop || points[i].Y > _CanvasHeight) return false;
            }
            return true;
        }
        /// <summary>
        /// Compares the start of the left segment with the end of the right one; sharing an X or a
        /// Y counts as straight.
        /// </summary>
        private bool IsStraightLine()
        {
            if (lineLeft.X1 == lineRight.X2) return true;
            if (lineLeft.Y1 == lineRight.Y2) return true;
            return false;
        }

        /// <summary>
        /// Rebuilds the four points from the current shape. The ends come from the circle centers.
        /// The bends come from the left and right segments when the line is straight, and from the
        /// center segment otherwise.
        /// </summary>
        private PointCollection GetMe()
        {
            PointCollection points = new PointCollection();
            Point start = new Point();
            Point ps_mid = new Point();
            Point pe_mid = new Point();
            Point end = new Point();
            start.X = Canvas.GetLeft(ellipseBegin) + ellipseBegin.Width / 2;
            start.Y = Canvas.GetTop(ellipseBegin) + ellipseBegin.Height / 2;
            if (IsStraightLine())
            {
                ps_mid.X = lineLeft.X2;
                ps_mid.Y = lineLeft.Y2;
                pe_mid.X = lineRight.X1;
                pe_mid.Y = lineRight.Y1;
            }
            else
            {
                ps_mid.X = lineCenter.X1;
                ps_mid.Y = lineCenter.Y1;
                pe_mid.X = lineCenter.X2;
                pe_mid.Y = lineCenter.Y2;
            }
            end.X = Canvas.GetLeft(ellipseEnd) + ellipseEnd.Width / 2;
            end.Y = Canvas.GetTop(ellipseEnd) + ellipseEnd.Height / 2;
            points.Add(start);
            points.Add(ps_mid);
            points.Add(pe_mid);
            points.Add(end);
            return points;
        }

        private void ShowShadow(PointCollection points)
        {
            plShadow.Points = points;
        }

        /// <summary>
        /// Needs at least four points. A bend on the same horizontal or vertical as its nearby end,
        /// within half that end circle's height, is merged into the end, and the other bend is
        /// aligned with it. For example, start (5,5) and bend (8,5) with a 10 px circle give |5−8|
        /// = 3 ≤ 5, so the bend becomes (5,5) and the second bend's X becomes 5.
        /// </summary>
        private void ShowMe(PointCollection points)
        {
            Point start = points[0];
            Point ps_mid = points[1];
            Point pe_mid = points[2];
            Point end = points[3];
            bool needCorrect = false;
            if (start.Y == ps_mid.Y && Math.Abs(start.X - ps_mid.X) <= ellipseBegin.Height / 2)
            {
                ps_mid = start;
                pe_mid.X = ps_mid.X;
                needCorrect = true;
            }
            else if (start.X == ps_mid.X && Math.Abs(start.Y - ps_mid.Y) <= ellipseBegin.Height / 2)
            {
                ps_mid = start;
                pe_mid.Y = ps_mid.Y;
                needCorrect = true;
            }
            if (pe_mid.Y == end.Y && Math.Abs(pe_mid.X - end.X) <= ellipseEnd.Height / 2)
            {
                pe_mid = end;
                ps_mid.X = pe_mid.X;
                needCorrect = true;
            }
            else if (pe_mid.X == end.X && Math.Abs(pe_mid.Y - end.Y) <= ellipseEnd.Height / 2)
            {
                pe_mid = end;
                ps_mid.Y = pe_mid.Y;
                needCorrect = true;
            }
            // Only a merged path is written back into the shadow, so the shadow shows the
            // corrected bends.
            if (needCorrect)
            {
                plShadow.Points.Clear();
                plShadow.Points.Add(start);
                plShadow.Points.Add(ps_mid);
                plShadow.Points.Add(pe_mid);
                plShadow.Points.Add(end);
            }
            // Circles are centered on the ends by subtracting half their size.
            Canvas.SetLeft(ellipseBegin, start.X - ellipseBegin.Width / 2);
            Canvas.SetTop(ellipseBegin, start.Y - ellipseBegin.Height / 2);
            //shape
            lineLeft.X1 = start.X;
            lineLeft.Y1 = start.Y;
            lineLeft.X2 = ps_mid.X;
            lineLeft.Y2 = ps_mid.Y;
            lineCenter.X1 = ps_mid.X;
            lineCenter.Y1 = ps_mid.Y;
            lineCenter.X2 = pe_mid.X;
            lineCenter.Y2 = pe_mid.Y;
            // Places the center marker at the midpoint of the center segment; e.g. bends (35,5)
            // and (35,45) give left 35 and top 25 before the lift below.
            Canvas.SetLeft(rectangleCenter, ((ps_mid.X < pe_mid.X) ? ps_mid.X : pe_mid.X) + Math.Abs(pe_mid.X - ps_mid.X) / 2);
            Canvas.SetTop(rectangleCenter, ((ps_mid.Y < pe_mid.Y) ? ps_mid.Y : pe_mid.Y) + Math.Abs(pe_mid.Y - ps_mid.Y) / 2);
            // The square turned 45° about its corner is lifted by Height·sin 45°, about 5.7 px for
            // the 8 px square.
            Canvas.SetTop(rectangleCenter, Canvas.GetTop(rectangleCenter) - rectangleCenter.Height * Math.Sin(Math.PI / 4) + 1);//rect旋转45度，需要特殊处理（左上角定位）
            lineRight.X1 = pe_mid.X;
            lineRight.Y1 = pe_mid.Y;
            lineRight.X2 = end.X;
            lineRight.Y2 = end.Y;
            Canvas.SetLeft(ellipseEnd, end.X - ellipseEnd.Width / 2);
            Canvas.SetTop(ellipseEnd, end.Y - ellipseEnd.Height / 2);
            //箭头，width和height均为20
            Canvas.SetLeft(arrowhead, end.X);
            Canvas.SetTop(arrowhead, end.Y);
            // When the second bend was merged into the end, the last segment has no length, so the
            // arrow direction comes from the segment before it.
            if (end == pe_mid)
                arrowhead.SetAngleByPoint(ps_mid, pe_mid);
            else
                arrowhead.SetAngleByPoint(pe_mid, end);
        }

        #endregion

        #region Line Elements

        /// <summary>
        /// Read and written by the drag handlers, which cast it to IWF11Element, so any value
        /// assigned must implement that interface.
        /// </summary>
        public UIElement BeginWF11Element
        {
            get
            {
                return _beginWF11Element;
            }
            set
            {
                _beginWF11Element = value;
            }
        }
        public WF11HotspotType BeginWF11ElementHotspot
        {
            get
            {
                return _beginWF11ElementHotspot;
            }
            set
            {
                _beginWF11ElementHotspot = value;
            }
        }

        public UIElement EndWF11Element
        {
            get
            {
                return _endWF11Element;
            }
            set
            {
                _endWF11Element = value;
            }
        }
        public WF11HotspotType EndWF11ElementHotspot
        {
            get
            {
                return _endWF11ElementHotspot;
            }
            set
            {
                _endWF11ElementHotspot = value;
            }
        }
        #endregion

        #region EventKick
        private void Line_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                Fill(Colors.Blue, 0.8);
                element.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Restores green only when not dragging; a release sets green at full opacity.
        /// </summary>
        private void Line_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    Fill(Colors.Green, 0.8);
                    element.Cursor = Cursors.Arrow;
                }
            }
        }
        /// <summary>
        /// No grab offset is kept here; the move handler shifts the whole shadow by mouse deltas
        /// instead.
        /// </summary>
        private void Line_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pointHadActualMove = false;
            trackingPointMouseMove = false;
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                Fill(Colors.Blue, 0.8);
                mousePosition = e.GetPosition(_cnsParent);
                originalPosition = e.GetPosition(null);
                element.Cursor = Cursors.Hand;
                trackingPointMouseMove = true;
                element.CaptureMouse();

                e.Handled = true;
            }
        }

        private void Line_MouseMove(object sender, MouseEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                // Shifts the shadow by the delta since the last event, then stores the new
                // position as the base for the next delta.
                if (mousePosition != e.GetPosition(_cnsParent))
                {
                    plShadow.Points = GetPloyline(plShadow.Points, mousePosition, e.GetPosition(_cnsParent));
                    mousePosition = e.GetPosition(_cnsParent);
                }
                // Design canvas coordinates of the shadow, recomputed on every move, even one with
                // no delta, so the bounds check and hit tests below always reflect the current
                // shadow.
                PointCollection points = new PointCollection();
                for (int i = 0; i < plShadow.Points.Count; i++)
                    points.Add(new Point(plShadow.Points[i].X + _ShadowX + _startLocation.X + _container.SimpleShapeLeft, plShadow.Points[i].Y + _ShadowY + _startLocation.Y));
                if (CheckPoints(points))
                    pointHadActualMove = true;
                else
                    pointHadActualMove = false;
                //判断是否允许作为Line的Element
                if (BeginWF11Element != null)
                {
                    ((IWF11Element)BeginWF11Element).SetUnFocus();
                }
                // The previous candidate was unfocused above, so only the element now under the
                // first point stays highlighted. An element whose BeginWF11Lines already holds
                // MaxBeginWF11Lines entries is dropped as a candidate.
                BeginWF11Element = _container.GetWF11ElementByPoint(points[0]);
                if (BeginWF11Element != null)
                {
                    if (((IWF11Element)BeginWF11Element).BeginWF11Lines.Count < ((IWF11Element)BeginWF11Element).MaxBeginWF11Lines)
                        ((IWF11Element)BeginWF11Element).SetSelected();
                    else
                        BeginWF11Element = null;
                }
                if (EndWF11Element != null)
                {
                    ((IWF11Element)EndWF11Element).SetUnFocus();
                }
                // The last point is tested the same way against EndWF11Lines and MaxEndWF11Lines.
                EndWF11Element = _container.GetWF11ElementByPoint(points[3]);
                if (EndWF11Element != null)
                {
                    if (((IWF11Element)EndWF11Element).EndWF11Lines.Count < ((IWF11Element)EndWF11Element).MaxEndWF11Lines)
                        ((IWF11Element)EndWF11Element).SetSelected();
                    else
                        EndWF11Element = null;
                }
            }
        }

        private void Line_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    Fill(Colors.Green, 1);
                    element.Cursor = Cursors.Arrow;
                    element.ReleaseMouseCapture();
                }


                if (pointHadActualMove)
                {
                    // Applies the delta between the last move and the release position before
                    // converting.
                    plShadow.Points = GetPloyline(plShadow.Points, mousePosition, e.GetPosition(_cnsParent));

                    PointCollection points = new PointCollection();
                    for (int i = 0; i < plShadow.Points.Count; i++)
                        points.Add(new Point(plShadow.Points[i].X + _ShadowX + _startLocation.X + _container.SimpleShapeLeft, plShadow.Points[i].Y + _ShadowY + _startLocation.Y));

                    // Only snapped ends change: each end over a candidate is replaced by that
                    // element's nearest hotspot, e.g. a start near an element whose nearest
                    // hotspot is (300,120) becomes (300,120). The bends keep their dragged
                    // positions. The chosen hotspots stay in the properties while the candidates
                    // are unfocused and cleared.
                    if (BeginWF11Element != null || EndWF11Element != null)
                    {
                        PointCollection tPoints = new PointCollection();
                        Point p1,p2;
                        if (BeginWF11Element != null)
                        {
                            BeginWF11ElementHotspot = ((IWF11Element)BeginWF11Element).GetNearHotspot(points[0]);
                            p1 = ((IWF11Element)BeginWF11Element).GetHotspot(BeginWF11ElementHotspot);
                            ((IWF11Element)BeginWF11Element).SetUnFocus();
                            BeginWF11Element = null;
                        }
                        else
                            p1 = points[0];
                        if (EndWF11Element != null)
                        {
                            EndWF11ElementHotspot = ((IWF11Element)EndWF11Element).GetNearHotspot(points[3]);
                            p2 = ((IWF11Element)EndWF11Element).GetHotspot(EndWF11ElementHotspot);
                            ((IWF11Element)EndWF11Element).SetUnFocus();
                            EndWF11Element = null;
                        }
                        else
                            p2 = points[3];

                        tPoints.Add(p1);
                        tPoints.Add(points[1]);
                        tPoints.Add(points[2]);
                        tPoints.Add(p2);
                        // The merged list is copied back into points, which is what the container
                        // receives.
                        points.Clear();
                        for (int i = 0; i < tPoints.Count; i++)
                            points.Add(tPoints[i]);
                    }
                    _container.CreateWF11Element(this.WF11Type, points);
                    e.Handled = true;
                    pointHadActualMove = false;
                }
                // A refused drop leaves its snapped candidates, which are unfocused and cleared too.
                if (BeginWF11Element != null)
                    ((IWF11Element)BeginWF11Element).SetUnFocus();
                if (EndWF11Element != null)
                    ((IWF11Element)EndWF11Element).SetUnFocus();
                BeginWF11Element = null;
                EndWF11Element = null;
                // A release at the press position in window coordinates leaves the shadow where it
                // is; otherwise it is rebuilt from the shape, returning it to rest.
                if (e.GetPosition(null) != originalPosition)
                {
                    ShowShadow(GetMe());
                }
                trackingPointMouseMove = false;
            }
        }
        #endregion
    }
}
