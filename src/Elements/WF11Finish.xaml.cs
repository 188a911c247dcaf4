/*
 * A draggable end-point element for a canvas-based workflow diagram. It accepts no outgoing lines
 * and at most one incoming line. A mouse press records where the pointer grabbed the shape and
 * captures the mouse. Each move then repositions a Shadow copy and checks whether the drop
 * position lies inside stored bounds. Release either moves the real shape to the pointer or snaps
 * the shadow back over it. Whenever the shape or shadow moves, attached WF11Line objects are
 * redrawn against edge hotspots, and lines joined at both ends are queued with Container instead.
 * The grab offsets x and y are shared by the drag handlers, SetXY, ShowShadow, ShowMe and
 * CheckPoint, so one of these must set them before positioning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Workflow11.Designer.Designer;

namespace Workflow11.Designer.Elements
{
    public partial class WF11Finish : UserControl, IWF11Element
    {
        #region 建構子
        public WF11Finish()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent creates wf11Shape and
        /// Shadow first. The four values become the limits CheckPoint tests, and Clone passes them
        /// on unchanged.
        /// </summary>
        public WF11Finish(double canvasLeft, double canvasTop, double canvasWidth, double canvasHeight )
            : this()
        {
            _CanvasLeft = canvasLeft;
            _CanvasTop = canvasTop;
            _CanvasWidth = canvasWidth;
            _CanvasHeight = canvasHeight;
        }
        #endregion 建構子

        #region IWF11Element implementation

        public WF11ElementType WF11Type
        {
            get { return WF11ElementType.WF11Finish; }
        }

        public WF11ElementState WF11State
        {
            get { return wf11Shape.WF11State; }
        }

        /// <summary>
        /// A cap of zero means BeginWF11LinesAdd always returns false, so no line can start from
        /// this element through that method.
        /// </summary>
        public int MaxBeginWF11Lines
        {
            get { return 0; }
        }


        /// <summary>
        /// Created lazily on first read, so callers never see null. EndWF11Lines follows the same
        /// pattern.
        /// </summary>
        private List<UIElement> _beginWF11Lines;
        public List<UIElement> BeginWF11Lines
        {
            get
            {
                if (_beginWF11Lines == null)
                {
                    _beginWF11Lines = new List<UIElement>();
                }

                return _beginWF11Lines;
            }
        }

        /// <summary>
        /// Accepts a line only while the count is under the cap and the line is on neither list, so
        /// one line can't be both outgoing and incoming. With MaxBeginWF11Lines at 0, the first
        /// test already fails.
        /// </summary>
        public bool BeginWF11LinesAdd(UIElement wf11Element)
        {
            if ((BeginWF11Lines.Count < MaxBeginWF11Lines)
                && (!BeginWF11Lines.Contains(wf11Element))
                && (!EndWF11Lines.Contains(wf11Element)))
            {
                BeginWF11Lines.Add(wf11Element);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Removing a line that isn't attached does nothing.
        /// </summary>
        public void BeginWF11LinesRemove(UIElement wf11Element)
        {
            if (BeginWF11Lines.Contains(wf11Element))
            {
                BeginWF11Lines.Remove(wf11Element);
            }
        }

        /// <summary>
        /// Allows one incoming line. Once EndWF11Lines holds one, the test 1 &lt; 1 fails and
        /// EndWF11LinesAdd returns false.
        /// </summary>
        public int MaxEndWF11Lines
        {
            get { return 1; }
        }

        private List<UIElement> _endWF11Lines;
        public List<UIElement> EndWF11Lines
        {
            get
            {
                if (_endWF11Lines == null)
                {
                    _endWF11Lines = new List<UIElement>();
                }

                return _endWF11Lines;
            }
        }

        /// <summary>
        /// Same three checks as BeginWF11LinesAdd. A line already held as a begin line is rejected
        /// here even while the end slot is free.
        /// </summary>
        public bool EndWF11LinesAdd(UIElement wf11Element)
        {
            if ((EndWF11Lines.Count < MaxEndWF11Lines)
                && (!BeginWF11Lines.Contains(wf11Element))
                && (!EndWF11Lines.Contains(wf11Element)))
            {
                EndWF11Lines.Add(wf11Element);
                return true;
            }
            else
                return false;
        }

        public void EndWF11LinesRemove(UIElement wf11Element)
        {
            if (EndWF11Lines.Contains(wf11Element))
            {
                EndWF11Lines.Remove(wf11Element);
            }

        }

        /// <summary>
        /// The owning designer that handles selection, the multi-select check, the Ctrl state and
        /// queued lines. It must be set before mouse input arrives, because the drag handlers call
        /// it unconditionally and a null reference would throw.
        /// </summary>
        private IContainer _container;
        public IContainer Container
        {
            get { return _container; }
            set { _container = value; }
        }


        private string _uniqueID;
        public string UniqueID
        {
            get 
            {
                // A GUID is generated on the first read while the ID is null or empty. Setting an
                // empty string therefore yields a fresh GUID on the next read.
                if (string.IsNullOrEmpty(_uniqueID))
                {
                    _uniqueID = Guid.NewGuid().ToString();
                }
                return _uniqueID; 
            }
            set { _uniqueID = value; }
        }

        #region 設定為 Focus
        /// <summary>
        /// 設定為 Focus
        /// </summary>
        public void SetFocus()
        {
            wf11Shape.SetFocus();
        }
        #endregion 設定為 Focus

        #region 設定為 UnFocus
        /// <summary>
        /// 設定為 UnFocus
        /// </summary>
        public void SetUnFocus()
        {
            wf11Shape.SetUnFocus();
        }
        #endregion 設定為 UnFocus

        #region 設為被選取
        public void SetSelected()
        {
            wf11Shape.SetSelected();
        }
        #endregion 設為被選取

        #endregion IWF11Element implementation

        #region WF11Finish 相關變數
        /// <summary>
        /// Stay 0 with the parameterless constructor. CheckPoint then accepts only a pointer
        /// exactly at the grab offset from the origin.
        /// </summary>
        private double _CanvasLeft = 0;
        private double _CanvasWidth = 0;
        private double _CanvasTop = 0;
        private double _CanvasHeight = 0;
        #endregion

        #region ShowMe and ShowShadow
        /// <summary>
        /// Gap between the shape and its shadow. Excursion-mode ShowShadow adds it, GetShadow
        /// subtracts it and GetMe adds it.
        /// </summary>
        private double _ShadowX = 4;
        private double _ShadowY = 4;

        public void InitXY()
        {
            // A zero offset makes ShowShadow in Excursion mode and ShowMe place positions without
            // a grab correction. Clone relies on this before positioning a copy.
            x = 0;
            y = 0;
        }

        public void SetXY(Point mousePoint)
        {
            // Same offset the mouse-down handler records. For example, a pointer at (120,80) over
            // a shape at (100,60) gives x=20, y=20.
            x = mousePoint.X - Canvas.GetLeft(wf11Shape);
            y = mousePoint.Y - Canvas.GetTop(wf11Shape);
        }

        public void ShowShadow(Point point, WF11PointType wf11PointType,  object sender)
        {
            // Precision puts the shadow's top-left exactly at point. Excursion keeps the grab
            // offset under the pointer and adds the shadow gap: a pointer at (150,90) with offset
            // (20,20) puts the shadow at (134,74).
            if (wf11PointType == WF11PointType.Precision)
            {
                Canvas.SetLeft(Shadow, point.X);
                Canvas.SetTop(Shadow, point.Y);
            }
            else
            {
                Canvas.SetLeft(Shadow, point.X - x + _ShadowX);
                Canvas.SetTop(Shadow, point.Y - y + _ShadowX);
            }

            // Redraws attached lines against the shadow's hotspots, or queues them, depending on
            // sender.
            ShowWF11LineShadow(sender);
        }

        public Point GetShadow()
        {
            // Undoes the shadow gap, giving the position the shape would take. A shadow at
            // (134,74) yields (130,70), which Move uses.
            return new Point(
                Canvas.GetLeft(Shadow) - _ShadowX,
                Canvas.GetTop(Shadow) - _ShadowY);
        }

        public void ShowMe(Point mousePoint, object sender)
        {
            // Keeps the grab offset under the pointer. A pointer at (150,90) with offset (20,20)
            // puts the shape at (130,70), the same spot GetShadow reports for the matching shadow.
            Canvas.SetLeft(wf11Shape, mousePoint.X - x);
            Canvas.SetTop(wf11Shape, mousePoint.Y - y);
           
            ShowWF11Line(sender);
        }

        public Point GetMe()
        {
            // The shape position plus the shadow gap, which is where the shadow sits when aligned
            // with the shape. The mouse-up handler passes it back in Precision mode to snap the
            // shadow home.
            return new Point(
                Canvas.GetLeft(wf11Shape) + _ShadowX,
                Canvas.GetTop(wf11Shape) + _ShadowY);
        }

        public bool CheckPoint(Point mousePosition)
        {
            // Tests the would-be top-left (pointer minus grab offset). Width and height act as
            // absolute right and bottom limits and are not added to left or top; both ends are
            // inclusive. With bounds 0,0,800,600 and offset (20,20), a pointer at (830,100) gives
            // 810 > 800, so the result is false.
            if ( (mousePosition.X - x <  _CanvasLeft) || (mousePosition.X - x > _CanvasWidth) )
                return false;

            else if(  (mousePosition.Y- y  < _CanvasTop) || (mousePosition.Y- y > _CanvasHeight) )
                return false;

            return true;
        }

        public bool IsInside(Point point, double x, double y)
        {
            // The parameters x and y hide the grab-offset fields here and act as the width and
            // height of the rectangle at point.
            Point left_TopPoint = new Point(Location.X, Location.Y);
            Point right_TopPoint = new Point(Location.X + wf11Shape.Width, Location.Y);
            Point left_BottomPoint = new Point(Location.X, Location.Y + wf11Shape.Height);
            Point right_BottomPoint = new Point(Location.X + wf11Shape.Width, Location.Y + wf11Shape.Height);

            // The eight comparisons reduce to an overlap test: shape left <= point.X+x, shape
            // right >= point.X, shape top <= point.Y+y, and shape bottom >= point.Y. Touching
            // edges count. A shape at (100,100) sized 50x30 against a 20x20 rectangle at (140,120)
            // gives 100<=160, 150>=140, 100<=140 and 130>=120, so the result is true.
            if ((right_BottomPoint.X >= point.X) && (right_BottomPoint.Y >= point.Y) &&
                 (left_BottomPoint.X <= point.X + x) && (left_BottomPoint.Y >= point.Y) &&
                 (right_TopPoint.X >= point.X) && (right_TopPoint.Y <= point.Y + y) &&
                 (left_TopPoint.X <= point.X + x) && (left_TopPoint.Y <= point.Y + y))
            {
                return true;
            }
            else
                return false;
        }

        public Point Location
        {
            // Reads the inner shape's canvas position, not this control's.
            get { return new Point(Canvas.GetLeft(wf11Shape), Canvas.GetTop(wf11Shape)); }
        }

        public Point GetHotspot(WF11HotspotType wf11HotspotType)
        {
            Point outPoint = new Point(0, 0);
            // Each hotspot is inset from its edge by half of HotspotLeft's size, and all four
            // sides use that one size. With a shape at (100,60) sized 80x40 and HotspotLeft 10x10,
            // Left is (105,80), Top (140,65), Right (175,80) and Bottom (140,95). Any other enum
            // value leaves (0,0).
            switch (wf11HotspotType)
            {
                case WF11HotspotType.Left:
                    outPoint.X = Canvas.GetLeft(wf11Shape) + wf11Shape.HotspotLeft.Width / 2;
                    outPoint.Y = Canvas.GetTop(wf11Shape) + wf11Shape.Height / 2;

                    break;
                case WF11HotspotType.Top:
                    outPoint.X = Canvas.GetLeft(wf11Shape) + wf11Shape.Width / 2;
                    outPoint.Y = Canvas.GetTop(wf11Shape) + wf11Shape.HotspotLeft.Height / 2;

                    break;
                case WF11HotspotType.Right:
                    outPoint.X = Canvas.GetLeft(wf11Shape) + wf11Shape.Width - wf11Shape.HotspotLeft.Width / 2;
                    outPoint.Y = Canvas.GetTop(wf11Shape) + wf11Shape.Height / 2;

                    break;
                case WF11HotspotType.Bottom:
                    outPoint.X = Canvas.GetLeft(wf11Shape) + wf11Shape.Width / 2;
                    outPoint.Y = Canvas.GetTop(wf11Shape) + wf11Shape.Height - wf11Shape.HotspotLeft.Height / 2;

                    break;
            }

            return outPoint;
        }

        public Point GetShadowHotspot(WF11HotspotType wf11HotspotType)
        {
            Point outPoint = new Point(0, 0);
            // Unlike GetHotspot, these are the exact midpoints of the Shadow's edges, with no
            // inset, so line shadows meet the shadow outline.
            switch (wf11HotspotType)
            {
                case WF11HotspotType.Left:
                    outPoint.X = Canvas.GetLeft(Shadow);
                    outPoint.Y = Canvas.GetTop(Shadow) + Shadow.Height / 2;

                    break;
                case WF11HotspotType.Top:
                    outPoint.X = Canvas.GetLeft(Shadow) + Shadow.Width / 2;
                    outPoint.Y = Canvas.GetTop(Shadow);

                    break;
                case WF11HotspotType.Right:
                    outPoint.X = Canvas.GetLeft(Shadow) + Shadow.Width;
                    outPoint.Y = Canvas.GetTop(Shadow) + Shadow.Height / 2;

                    break;
                case WF11HotspotType.Bottom:
                    outPoint.X = Canvas.GetLeft(Shadow) + Shadow.Width / 2;
                    outPoint.Y = Canvas.GetTop(Shadow) + Shadow.Height;

                    break;
            }

            return outPoint;
        }

        public WF11HotspotType GetNearHotspot(Point point)
        {
            PointCollection pc = new PointCollection();
            pc.Add(GetHotspot(WF11HotspotType.Left));
            pc.Add(GetHotspot(WF11HotspotType.Top));
            pc.Add(GetHotspot(WF11HotspotType.Right));
            pc.Add(GetHotspot(WF11HotspotType.Bottom));

            WF11HotspotType type = WF11HotspotType.Left;

            int minIndex = 0;
            // Uses Manhattan distance. The strict comparison keeps the earlier hotspot on ties, in
            // the order Left, Top, Right, Bottom. For the shape above and point (170,70), the
            // distances are Left 75, Top 35, Right 15 and Bottom 55, so Right wins.
            double minValue = Math.Abs(point.X - pc[0].X) + Math.Abs(point.Y - pc[0].Y);

            for (int i = 1; i < pc.Count; i++)
            {
                if (minValue > Math.Abs(point.X - pc[i].X) + Math.Abs(point.Y - pc[i].Y))
                {
                    minIndex = i;
                    minValue = Math.Abs(point.X - pc[i].X) + Math.Abs(point.Y - pc[i].Y);
                }
            }

            // Index order must match the order of the pc.Add calls above.
            switch (minIndex)
            {
                case 0: type = WF11HotspotType.Left; break;
                case 1: type = WF11HotspotType.Top; break;
                case 2: type = WF11HotspotType.Right; break;
                case 3: type = WF11HotspotType.Bottom; break;
            }

            return type;
        }

        public bool PointIsInside(Point point)
        {
            bool isInside = false;

            // Strict comparisons exclude the border, unlike IsInside, which counts touching edges.
            if ((Location.X < point.X) && (point.X < (Location.X + wf11Shape.Width)) && (Location.Y < point.Y) && (point.Y < (Location.Y + wf11Shape.Height)))
            {
                isInside = true;
            }
            return isInside;
        }

        public void MoveShadow(double x, double y)
        {
            // Shifts the shadow relative to where it is now.
            Point ShadowXY = new Point();
            ShadowXY.X = Canvas.GetLeft(Shadow) + x;
            ShadowXY.Y = Canvas.GetTop(Shadow) + y;

            Canvas.SetLeft(Shadow, ShadowXY.X);
            Canvas.SetTop(Shadow, ShadowXY.Y);

            // A null sender takes the branch in ShowWF11LineShadow that redraws only dangling
            // lines and queues fully connected ones with Container.
            ShowWF11LineShadow(null);
        }

        public void Move()
        {
            // Commits the shadow: the shape moves to the shadow position minus the gap.
            Point ShadowXY = GetShadow();

            Canvas.SetLeft(wf11Shape, ShadowXY.X);
            Canvas.SetTop(wf11Shape, ShadowXY.Y);

            ShowWF11Line(null);
        }

        public string Title
        {
            get { return wf11Shape.GetTitle(); }
            set { wf11Shape.SetTitle(value); }
        }

        public int ZIndex
        {
            // Reads this control's own ZIndex, not the inner shape's. The cast matches
            // Canvas.ZIndexProperty, which holds an int.
            get { return (int)GetValue(Canvas.ZIndexProperty); }
            set { this.SetValue(Canvas.ZIndexProperty, value); }
        }

        public string ToXmlString()
        {
            // Title goes through XAttribute, so quotes, ampersands and angle brackets are escaped.
            // The other values are concatenated as-is, with Left and Top formatted in the current
            // culture. The element is written with open and close tags and no children.
            StringBuilder outString = new StringBuilder();
            outString.Append("        <WF11Element ");

            outString.Append(" UniqueID=\"" + UniqueID + "\"");
            outString.Append(" " + new System.Xml.Linq.XAttribute("Title", Title));
            outString.Append(" WF11ElementType=\"" + WF11Type + "\"");
            outString.Append(" Left=\"" + Location.X + "\"");
            outString.Append(" Top=\"" + Location.Y + "\"");
            outString.Append(" ZIndex=\"" + ZIndex + "\">");
            outString.Append(Environment.NewLine);

            outString.Append("        </WF11Element>");

            return outString.ToString();
        }

        public UIElement Clone()
        {
            // The copy shares bounds and Container but gets new, empty line lists, so its
            // ShowShadow and ShowMe calls redraw no lines.
            UIElement tmpElement = new WF11Finish(_CanvasLeft, _CanvasTop, _CanvasWidth, _CanvasHeight);
            ((IWF11Element)tmpElement).Container = this.Container;

            ((IWF11Element)tmpElement).InitXY();

            // With the copy's offset zeroed, its shadow lands 10 px right and down from this
            // element's aligned-shadow spot. A shape at (100,60) gives a shadow at (114,74).
            Point tmpPoint = this.GetMe();
            tmpPoint.X += 10;
            tmpPoint.Y += 10;
            ((IWF11Element)tmpElement).ShowShadow(tmpPoint, WF11PointType.Precision, tmpElement);

            // The copy's shape goes 10 px past this element's shadow-derived position. With this
            // shadow at (104,64), the copy lands at (110,70).
            tmpPoint = this.GetShadow();
            tmpPoint.X += 10;
            tmpPoint.Y += 10;
            ((IWF11Element)tmpElement).ShowMe(tmpPoint, tmpElement);
            return tmpElement;
        }

        /// <summary>
        /// 設定本身被選取
        /// </summary>
        private void SetMeSelected()
        {
            // Hands itself to the container, which updates the selection state.
            Container.SetWF11ElementSelected(this);
        }
     
        /// <summary>
        /// 出現與此 WF11Element 有關 WF11Line Shadow
        /// </summary>
        private void ShowWF11LineShadow(object sender)
        {           
            // During this element's own drag, every attached line's shadow is redrawn, with this
            // end on the shadow edge midpoint and the far end left where the line already has it.
            // List items are cast to WF11Line, so any other UIElement in the lists throws
            // InvalidCastException.
            if (sender == this)
            {
                if (BeginWF11Lines.Count != 0)
                {
                    for (int i = 0; i < BeginWF11Lines.Count; i++)
                    {
                        Point beginPoint = GetShadowHotspot(((WF11Line)BeginWF11Lines[i]).BeginWF11ElementHotspot);
                        Point endPoint = ((WF11Line)BeginWF11Lines[i]).GetEnd();
                        ((WF11Line)BeginWF11Lines[i]).ShowShadow(beginPoint, endPoint);
                    }
                }

                if (EndWF11Lines.Count != 0)
                {
                    for (int i = 0; i < EndWF11Lines.Count; i++)
                    {
                        Point beginPoint = ((WF11Line)EndWF11Lines[i]).GetBegin();
                        Point endPoint = GetShadowHotspot(((WF11Line)EndWF11Lines[i]).EndWF11ElementHotspot);
                        ((WF11Line)EndWF11Lines[i]).ShowShadow(beginPoint, endPoint);
                    }
                }
            }
            else
            {
                if (BeginWF11Lines.Count != 0)
                {
                    for (int i = 0; i < BeginWF11Lines.Count; i++)
                    {
                        // A line with no far element is dangling, so only this end needs to follow
                        // and it is redrawn directly.
                        if (((WF11Line)BeginWF11Lines[i]).EndWF11Element == null)
                        {
                            Point beginPoint = GetShadowHotspot(((WF11Line)BeginWF11Lines[i]).BeginWF11ElementHotspot);
                            Point endPoint = ((WF11Line)BeginWF11Lines[i]).GetEnd();
                            ((WF11Line)BeginWF11Lines[i]).ShowShadow(beginPoint, endPoint);
                        }
                        else
                        {
                            // 假如線兩邊都是 Focus 時不要 UnFocus
                            if ((((IWF11Element)BeginWF11Lines[i]).WF11State != WF11ElementState.Focus) ||
                                 (((IWF11Element)((WF11Line)BeginWF11Lines[i]).BeginWF11Element).WF11State != WF11ElementState.Focus) ||
                                 (((IWF11Element)((WF11Line)BeginWF11Lines[i]).EndWF11Element).WF11State != WF11ElementState.Focus))
                            {
                                // Lines joined at both ends are not redrawn here. They are queued
                                // with Container whenever the line or either end element is not in
                                // Focus state.
                                Container.NeedMoveUnFocusWF11LineAdd(BeginWF11Lines[i]);
                            }
                        }
                    }
                }

                if (EndWF11Lines.Count != 0)
                {
                    for (int i = 0; i < EndWF11Lines.Count; i++)
                    {
                        // Mirror of the begin case: an incoming line with no start element moves
                        // only its end point.
                        if (((WF11Line)EndWF11Lines[i]).BeginWF11Element == null)
                        {
                            Point beginPoint = ((WF11Line)EndWF11Lines[i]).GetBegin();
                            Point endPoint = GetShadowHotspot(((WF11Line)EndWF11Lines[i]).EndWF11ElementHotspot);
                            ((WF11Line)EndWF11Lines[i]).ShowShadow(beginPoint, endPoint);
                        }
                        else
                        {
                            // 假如線兩邊都是 Focus 時不要 UnFocus
                            if ((((IWF11Element)EndWF11Lines[i]).WF11State != WF11ElementState.Focus) ||
                                (((IWF11Element)((WF11Line)EndWF11Lines[i]).BeginWF11Element).WF11State != WF11ElementState.Focus) ||
                                (((IWF11Element)((WF11Line)EndWF11Lines[i]).EndWF11Element).WF11State != WF11ElementState.Focus))
                            {
                                Container.NeedMoveUnFocusWF11LineAdd(EndWF11Lines[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 出現與此 WF11ELement 有關 WF11Line
        /// </summary>
        private void ShowWF11Line(object sender)
        {
            // Same routing as ShowWF11LineShadow, but it draws the real lines with ShowMe and
            // anchors them at the inset GetHotspot points.
            if (sender == this)
            {
                if (BeginWF11Lines.Count != 0)
                {
                    for (int i = 0; i < BeginWF11Lines.Count; i++)
                    {
                        Point beginPoint = GetHotspot(((WF11Line)BeginWF11Lines[i]).BeginWF11ElementHotspot);
                        Point endPoint = ((WF11Line)BeginWF11Lines[i]).GetEnd();
                        ((WF11Line)BeginWF11Lines[i]).ShowMe(beginPoint, endPoint);
                    }
                }

                if (EndWF11Lines.Count != 0)
                {
                    for (int i = 0; i < EndWF11Lines.Count; i++)
                    {
                        Point beginPoint = ((WF11Line)EndWF11Lines[i]).GetBegin();
                        Point endPoint = GetHotspot(((WF11Line)EndWF11Lines[i]).EndWF11ElementHotspot);
                        ((WF11Line)EndWF11Lines[i]).ShowMe(beginPoint, endPoint);
                    }
                }
            }
            else
            {
                if (BeginWF11Lines.Count != 0)
                {
                    for (int i = 0; i < BeginWF11Lines.Count; i++)
                    {
                        // Dangling outgoing line: only the end attached to this element moves.
                        if (((WF11Line)BeginWF11Lines[i]).EndWF11Element == null)
                        {
                            Point beginPoint = GetHotspot(((WF11Line)BeginWF11Lines[i]).BeginWF11ElementHotspot);
                            Point endPoint = ((WF11Line)BeginWF11Lines[i]).GetEnd();
                            ((WF11Line)BeginWF11Lines[i]).ShowMe(beginPoint, endPoint);
                        }
                        else
                        {
                            // 假如線兩邊都是 Focus 時不要 UnFocus
                            if ((((IWF11Element)BeginWF11Lines[i]).WF11State != WF11ElementState.Focus) ||
                                (((IWF11Element)((WF11Line)BeginWF11Lines[i]).BeginWF11Element).WF11State != WF11ElementState.Focus)  ||
                                (((IWF11Element)((WF11Line)BeginWF11Lines[i]).EndWF11Element).WF11State != WF11ElementState.Focus))
                            {
                                Container.NeedMoveUnFocusWF11LineAdd(BeginWF11Lines[i]);
                            }
                        }
                    }
                }

                if (EndWF11Lines.Count != 0)
                {
                    for (int i = 0; i < EndWF11Lines.Count; i++)
                    {
                        // Dangling incoming line: its begin point is kept and its end follows this
                        // element's hotspot.
                        if (((WF11Line)EndWF11Lines[i]).BeginWF11Element == null)
                        {
                            Point beginPoint = ((WF11Line)EndWF11Lines[i]).GetBegin();
                            Point endPoint = GetHotspot(((WF11Line)EndWF11Lines[i]).EndWF11ElementHotspot);
                            ((WF11Line)EndWF11Lines[i]).ShowMe(beginPoint, endPoint);
                        }
                        else
                        {
                            // 假如線兩邊都是 Focus 時不要 UnFocus
                            if ((((IWF11Element)EndWF11Lines[i]).WF11State != WF11ElementState.Focus) ||
                                (((IWF11Element)((WF11Line)EndWF11Lines[i]).BeginWF11Element).WF11State != WF11ElementState.Focus) ||
                                (((IWF11Element)((WF11Line)EndWF11Lines[i]).EndWF11Element).WF11State != WF11ElementState.Focus) )
                            {
                                Container.NeedMoveUnFocusWF11LineAdd(EndWF11Lines[i]);
                            }
                        }
                    }
                }
            }
        }

        #endregion ShowMe and ShowShadow

        #region WF11Shape 滑過事件
        /// <summary>
        /// 滑鼠進來時, 改變滑鼠顏色
        /// </summary>
        private void WF11Shape_MouseEnter(object sender, MouseEventArgs e)
        {
            // Sets the cursor on the specific child that was hit, not on the whole control.
            FrameworkElement sr = e.OriginalSource as FrameworkElement;

            if (sr != null)
            {
                sr.Cursor = Cursors.Hand;
            }
        }
        /// <summary>
        /// 滑鼠離去時改變滑鼠顏色 !!要考慮到正在轉曳移動的情況
        /// </summary>
        private void WF11Shape_MouseLeave(object sender, MouseEventArgs e)
        {
            // While dragging, the captured pointer can leave the shape, so the hand cursor is kept
            // until release.
            if (!trackingPointMouseMove)
            {
                FrameworkElement sr = e.OriginalSource as FrameworkElement;
                if (sr != null)
                {
                    sr.Cursor = Cursors.Arrow;
                }
            }
        }
        #endregion WF11Shape 滑過事件

        #region Drag
        /// <summary>
        /// True from a handled press until release; MouseMove and MouseLeftButtonUp act only while
        /// it is set.
        /// </summary>
        private bool trackingPointMouseMove = false;
        /// <summary>
        /// Tracks whether the latest move landed inside CheckPoint's bounds, and so whether release
        /// commits the move.
        /// </summary>
        private bool pointHadActualMove = false;
        /// <summary>
        /// The press position, compared on release to tell a plain click from a drag.
        /// </summary>
        private Point originalPosition;
        private Point mousePosition;

        private double x;
        private double y;
        /// <summary>
        /// 按下滑鼠左鍵威力視窗上元件以 click 可移動
        /// </summary>
        private void WF11Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reset on every press so flags left from an earlier interaction can't commit a move.
            pointHadActualMove = false;
            trackingPointMouseMove = false;

            // 不是在按 Ctrl 時要 MultiSelect , 則不會 Drag
            if ((Container.IsMultiSelected(this)) && (!Container.CtrlKeyIsPress))
                return;

            // Returns before capturing or marking the event handled, so no drag starts and the
            // press continues to other handlers.
            FrameworkElement srcFE = e.OriginalSource as FrameworkElement;
            if (srcFE != null)
            {
                SetMeSelected();

                // Both positions are relative to cnContainer, the same space used for the shape's
                // canvas coordinates.
                mousePosition = e.GetPosition(cnContainer);
                originalPosition = e.GetPosition(cnContainer);

                x = mousePosition.X - Canvas.GetLeft(wf11Shape);
                y = mousePosition.Y - Canvas.GetTop(wf11Shape);

                srcFE.Cursor = Cursors.Hand;
                trackingPointMouseMove = true;
                // Capture keeps move and up events coming after the pointer leaves the shape.
                // Handled stops further routing of the press.
                srcFE.CaptureMouse();

                e.Handled = true;
            }
        }
        /// <summary>
        /// 移動滑鼠實際上只有出現 Shadow one, Shadow 顯示座標為正確座標
        /// </summary>
        private void WF11Shape_MouseMove(object sender, MouseEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                // Identical positions are skipped, avoiding redundant shadow and line redraws.
                if (mousePosition != e.GetPosition(cnContainer))
                {
                    mousePosition = e.GetPosition(cnContainer);
                    ShowShadow(mousePosition, WF11PointType.Excursion, this);

                    // Only the latest position counts: leaving the bounds sets the flag false, and
                    // coming back sets it true again.
                    if (CheckPoint(mousePosition))
                        pointHadActualMove = true;
                    else
                        pointHadActualMove = false;
                }
            }
        }

        /// <summary>
        /// 放開滑鼠時將 One 重設為新座標
        /// </summary>
        private void WF11Shape_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                FrameworkElement srcFE = e.OriginalSource as FrameworkElement;

                if (srcFE != null)
                {
                    srcFE.Cursor = Cursors.Arrow;

                    // Releases the capture taken on press so other elements receive mouse input
                    // again.
                    srcFE.ReleaseMouseCapture();
                }

                if (pointHadActualMove)
                {
                    // Moves the shape to the last pointer position with the same grab offset,
                    // which matches GetShadow for the shadow already shown.
                    ShowMe(mousePosition, this);
                    e.Handled = true;
                    pointHadActualMove = false;
                }
                else
                {
                    // The drop was out of bounds or there was no move. If the pointer moved, the
                    // shadow is put back over the shape; after a plain click nothing needs
                    // resetting.
                    if (mousePosition != originalPosition)
                    {
                        Point ShadowXY = GetMe();
                        ShowShadow(ShadowXY, WF11PointType.Precision, this);
                    }
                }

                // Ends tracking, so later moves without a press do nothing.
                trackingPointMouseMove = false;
            }
        }
        #endregion Drag
    }
}
