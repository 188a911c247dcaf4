/*
 * Canvas node for a condition step: it accepts one incoming connector and up to two outgoing ones,
 * and reports which activities those outgoing connectors lead to. A drag first moves only the
 * Shadow. The shape itself jumps to the new spot on release, and only if the final position passes
 * CheckPoint. Each time the shape or shadow moves, the attached WF11Line objects are redrawn.
 * Lines whose two ends are both attached may instead be handed to the container. Hotspot and
 * hit-test methods let the canvas pick connection points and selections. ToXmlString and Clone let
 * the element be saved and copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Browser;
using System.Text;
using Workflow11.Designer.Designer;
using Workflow11.Designer.Utils;

namespace Workflow11.Designer.Elements
{
    public partial class WF11Condition : UserControl, IWF11Element
    {
        /// <summary>
        /// Maps the stored logical operator keys "and" and "or" to their display labels. The
        /// dictionary is static and mutable, so it is shared by every condition instance.
        /// </summary>
        public static Dictionary<string, string> ConditonLogicalOperator = new Dictionary<string, string>()
        {
            {"and","并"},
            {"or","或"}
        };
        public static readonly string ConditonName = "新建条件";

        /// <summary>
        /// Drag bounds checked by CheckPoint; all stay 0 when the parameterless constructor is
        /// used, so only a top-left of exactly (0,0) passes the check.
        /// </summary>
        private double _CanvasLeft = 0;
        private double _CanvasWidth = 0;
        private double _CanvasTop = 0;
        private double _CanvasHeight = 0;

        public WF11Condition()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before the drag
        /// bounds are stored.
        /// </summary>
        public WF11Condition(double canvasLeft, double canvasTop, double canvasWidth, double canvasHeight):this()
        {
            _CanvasLeft = canvasLeft;
            _CanvasTop = canvasTop;
            _CanvasWidth = canvasWidth;
            _CanvasHeight = canvasHeight;
        }

        WF11ConditionProperty _wf11ConditionProperty;
        public WF11ConditionProperty ConditionProperty
        {
            get
            {
                // Created lazily, so the getter never returns null; after null is assigned
                // through the setter the next read creates a new one.
                if (_wf11ConditionProperty == null) _wf11ConditionProperty = new WF11ConditionProperty();
                return _wf11ConditionProperty;
            }
            set { _wf11ConditionProperty = value; }
        }

        /// <summary>
        /// 得到完成当前活动后可以流转的下一个模块的编号与描述对
        /// </summary>
        public Dictionary<string, string> FollowWF11Activitys
        {
            // Only connectors leaving this step whose far end is an activity are listed;
            // conditions and finish steps are skipped. Two outgoing lines to the same activity
            // list it once.
            get
            {
                Dictionary<string, string> elements = new Dictionary<string, string>();
                // Each entry is cast to WF11Line. A line whose far end is still unattached has a
                // null EndWF11Element and is skipped.
                for (int i = 0; i < BeginWF11Lines.Count; i++)
                {
                    UIElement element = (BeginWF11Lines[i] as WF11Line).EndWF11Element;
                    if (element != null)
                    {
                        switch ((element as IWF11Element).WF11Type)
                        {
                            case WF11ElementType.WF11Activity:
                                elements[(element as WF11Activity).UniqueID] = (element as WF11Activity).Title;
                                break;
                            case WF11ElementType.WF11Condition:
                                break;
                            case WF11ElementType.WF11Finish:
                                break;
                            default:
                                break;
                        }
                    }
                }
                return elements;
            }
        }


        #region IWF11Element 成员

        public WF11ElementType WF11Type
        {
            get { return WF11ElementType.WF11Condition; }
        }

        #region IWF11Element 成员

        /// <summary>
        /// The state is read from the inner shape, so SetFocus, SetUnFocus and SetSelected on the
        /// shape are what change it.
        /// </summary>
        public WF11ElementState WF11State
        {
            get { return wf11Shape.WF11State; }
        }

        #endregion

        #region IWF11Element 成员

        /// <summary>
        /// A condition may have at most two outgoing connectors.
        /// </summary>
        public int MaxBeginWF11Lines
        {
            get { return 2; }
        }

        private List<UIElement> _beginWF11Lines;
        /// <summary>
        /// The list is created on first read, so callers never get null.
        /// </summary>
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
        /// The add is refused, returning false, when two outgoing lines already exist or the line
        /// is already in either list. A single line therefore cannot be both incoming and outgoing
        /// on this element.
        /// </summary>
        public bool BeginWF11LinesAdd(UIElement wf11Element)
        {
            if (BeginWF11Lines.Count < MaxBeginWF11Lines && !BeginWF11Lines.Contains(wf11Element) && !EndWF11Lines.Contains(wf11Element))
            {
                BeginWF11Lines.Add(wf11Element);
                return true;
            }
            return false;
        }

        public void BeginWF11LinesRemove(UIElement wf11Element)
        {
            if (BeginWF11Lines.Contains(wf11Element))
            {
                BeginWF11Lines.Remove(wf11Element);
            }
        }

        #endregion

        #region IWF11Element 成员

        /// <summary>
        /// A condition accepts only one incoming connector.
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
        /// This follows the same rules as BeginWF11LinesAdd, against the one-line incoming limit. A
        /// second incoming line returns false and is not stored.
        /// </summary>
        public bool EndWF11LinesAdd(UIElement wf11Element)
        {
            if (EndWF11Lines.Count < MaxEndWF11Lines && !BeginWF11Lines.Contains(wf11Element) && !EndWF11Lines.Contains(wf11Element))
            {
                EndWF11Lines.Add(wf11Element);
                return true;
            }
            return false;
        }

        public void EndWF11LinesRemove(UIElement wf11Element)
        {
            if (EndWF11Lines.Contains(wf11Element))
            {
                EndWF11Lines.Remove(wf11Element);
            }
        }

        #endregion

        #region IWF11Element 成员

        private IContainer _container;
        public IContainer Container
        {
            get { return _container; }
            set { _container = value; }
        }

        private string _uniqueID;
        /// <summary>
        /// A GUID is generated on the first read when the value is null or empty. Assigning an
        /// empty string therefore makes the next read produce a new ID.
        /// </summary>
        public string UniqueID
        {
            get
            {
                if (string.IsNullOrEmpty(_uniqueID)) { _uniqueID = Guid.NewGuid().ToString(); }
                return _uniqueID;
            }
            set { _uniqueID = value; }
        }

        public void SetFocus()
        {
            wf11Shape.SetFocus();
        }

        public void SetUnFocus()
        {
            wf11Shape.SetUnFocus();
        }

        public void SetSelected()
        {
            wf11Shape.SetSelected();
        }

        /// <summary>
        /// Mouse position at press time; on release it is compared with the last position to tell a
        /// click from a drag.
        /// </summary>
        private Point originalPosition;
        private Point mousePosition;
        /// <summary>
        /// Grab offset: the distance from the shape's top-left to the mouse at press time. InitXY
        /// zeroes it, so ShowMe then places the top-left exactly at the given point.
        /// </summary>
        private double x = 0;
        private double y = 0;

        public void InitXY()
        {
            x = 0;
            y = 0;
        }

        /// <summary>
        /// Records the grab offset for a drag started elsewhere, for example by the container
        /// moving several selected elements.
        /// </summary>
        public void SetXY(Point mousePoint)
        {
            x = mousePoint.X - Canvas.GetLeft(wf11Shape);
            y = mousePoint.Y - Canvas.GetTop(wf11Shape);
        }

        /// <summary>
        /// The shadow is drawn this far right and down of the position it stands for. GetShadow and
        /// GetMe add or remove this offset.
        /// </summary>
        private double _ShadowX = 3;
        private double _ShadowY = 3;

        /// <summary>
        /// In Precision mode the shadow goes exactly to the point. Otherwise the grab offset is
        /// removed and 3 is added on each axis. For example, mouse (100,50) with grab offset
        /// (20,10) puts the shadow at (83,43).
        /// </summary>
        public void ShowShadow(Point point, WF11PointType wf11PointType, object sender)
        {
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
            ShowWF11LineShadow(sender);
        }

        /// <summary>
        /// Returns the top-left the shape would take, for example (80,40) for a shadow at (83,43);
        /// Move uses it to commit a drag.
        /// </summary>
        public Point GetShadow()
        {
            return new Point(Canvas.GetLeft(Shadow) - _ShadowX, Canvas.GetTop(Shadow) - _ShadowY);
        }

        /// <summary>
        /// Places the shape so the grab offset stays under the mouse, then moves its connectors
        /// with it.
        /// </summary>
        public void ShowMe(Point mousePoint, object sender)
        {
            Canvas.SetLeft(wf11Shape, mousePoint.X - x);
            Canvas.SetTop(wf11Shape, mousePoint.Y - y);
            ShowWF11Line(sender);
        }

        /// <summary>
        /// Gives the shape's position plus the shadow offset. Passing it to ShowShadow in Precision
        /// mode puts the shadow back in its resting place over the shape.
        /// </summary>
        public Point GetMe()
        {
            return new Point(Canvas.GetLeft(wf11Shape) + _ShadowX, Canvas.GetTop(wf11Shape) + _ShadowY);
        }

        /// <summary>
        /// Tests the would-be top-left (mouse minus grab offset) against the stored bounds, and
        /// values equal to a bound pass. With bounds 0,0,800,600, mouse (30,20) and grab offset
        /// (40,5), the left is -10, so the move is rejected.
        /// </summary>
        public bool CheckPoint(Point mousePosition)
        {
            if (mousePosition.X - x < _CanvasLeft || mousePosition.X - x > _CanvasWidth) return false;
            else if (mousePosition.Y - y < _CanvasTop || mousePosition.Y - y > _CanvasHeight) return false;
            else return true;
        }

        /// <summary>
        /// The x and y parameters are the rectangle's width and height and hide the grab-offset
        /// fields. It returns true when the shape's box overlaps or touches the rectangle starting
        /// at point. For example, a 50x40 shape at (100,100) against a 20x20 rectangle at (140,130)
        /// gives true.
        /// </summary>
        public bool IsInside(Point point, double x, double y)
        {
            Point myPoint = new Point(Canvas.GetLeft(wf11Shape), Canvas.GetTop(wf11Shape));
            Point left_TopPoint = new Point(myPoint.X, myPoint.Y);
            Point right_TopPoint = new Point(myPoint.X + wf11Shape.Width, myPoint.Y);
            Point left_BottomPoint = new Point(myPoint.X, myPoint.Y + wf11Shape.Height);
            Point right_BottomPoint = new Point(myPoint.X + wf11Shape.Width, myPoint.Y + wf11Shape.Height);

            if (right_BottomPoint.X >= point.X && right_BottomPoint.Y >= point.Y && left_BottomPoint.X <= point.X + x &&
                left_BottomPoint.Y >= point.Y && right_TopPoint.X >= point.X && right_TopPoint.Y <= point.Y + y &&
                left_TopPoint.X <= point.X + x && left_TopPoint.Y <= point.Y + y)
            {
                return true;
            }

            return false;
        }

        public Point Location
        {
            get { return new Point(Canvas.GetLeft(wf11Shape), Canvas.GetTop(wf11Shape)); }
        }

        /// <summary>
        /// Each hotspot is the middle of one edge, moved inward by half the left hotspot's size,
        /// which is used for all four sides. An unknown type yields (0,0).
        /// </summary>
        public Point GetHotspot(WF11HotspotType wf11HotspotType)
        {
            Point mPoint = new Point(0, 0);
            switch (wf11HotspotType)
            {
                case WF11HotspotType.Left:
                    mPoint.X = Canvas.GetLeft(wf11Shape) + (wf11Shape.HotspotLeft.Width) / 2;
                    mPoint.Y = Canvas.GetTop(wf11Shape) + wf11Shape.Height / 2;
                    break;
                case WF11HotspotType.Top:
                    mPoint.X = Canvas.GetLeft(wf11Shape) + wf11Shape.Width / 2;
                    mPoint.Y = Canvas.GetTop(wf11Shape) + (wf11Shape.HotspotLeft.Height) / 2;
                    break;
                case WF11HotspotType.Right:
                    mPoint.X = Canvas.GetLeft(wf11Shape) + wf11Shape.Width - (wf11Shape.HotspotLeft.Width) / 2;
                    mPoint.Y = Canvas.GetTop(wf11Shape) + wf11Shape.Height / 2;
                    break;
                case WF11HotspotType.Bottom:
                    mPoint.X = Canvas.GetLeft(wf11Shape) + wf11Shape.Width / 2;
                    mPoint.Y = Canvas.GetTop(wf11Shape) + wf11Shape.Height - (wf11Shape.HotspotLeft.Height) / 2;
                    break;
                default:
                    break;
            }

            return mPoint;
        }

        /// <summary>
        /// Unlike GetHotspot, this works from the shadow's canvas position with no hotspot inset,
        /// removing the shadow offset on the axes as written. An unknown type yields (0,0).
        /// </summary>
        public Point GetShadowHotspot(WF11HotspotType wf11HotspotType)
        {
            Point mPoint = new Point(0, 0);
            switch (wf11HotspotType)
            {
                case WF11HotspotType.Left:
                    mPoint.X = Canvas.GetLeft(Shadow);
                    mPoint.Y = Canvas.GetTop(Shadow) + wf11Shape.Height / 2 - _ShadowY;
                    break;
                case WF11HotspotType.Top:
                    mPoint.X = Canvas.GetLeft(Shadow) + wf11Shape.Width / 2 - _ShadowX;
                    mPoint.Y = Canvas.GetTop(Shadow);
                    break;
                case WF11HotspotType.Right:
                    mPoint.X = Canvas.GetLeft(Shadow) + wf11Shape.Width - _ShadowX * 2;
                    mPoint.Y = Canvas.GetTop(Shadow) + wf11Shape.Height / 2 - _ShadowY;
                    break;
                case WF11HotspotType.Bottom:
                    mPoint.X = Canvas.GetLeft(Shadow) + wf11Shape.Width / 2 - _ShadowX;
                    mPoint.Y = Canvas.GetTop(Shadow) + wf11Shape.Height - _ShadowY * 2;
                    break;
                default:
                    break;
            }

            return mPoint;
        }

        /// <summary>
        /// Picks the hotspot with the smallest Manhattan distance to the point. Because the
        /// comparison is strict, a tie keeps the earlier one in the order Left, Top, Right, Bottom.
        /// </summary>
        public WF11HotspotType GetNearHotspot(Point point)
        {
            PointCollection mPoints = new PointCollection();
            mPoints.Add(GetHotspot(WF11HotspotType.Left));
            mPoints.Add(GetHotspot(WF11HotspotType.Top));
            mPoints.Add(GetHotspot(WF11HotspotType.Right));
            mPoints.Add(GetHotspot(WF11HotspotType.Bottom));

            WF11HotspotType mWF11HotspotType = WF11HotspotType.Left;
            int mPoisition = 0;
            double mDistance = Math.Abs(point.X - mPoints[0].X) + Math.Abs(point.Y - mPoints[0].Y);
            for (int i = 1; i < mPoints.Count; i++)
            {
                if (mDistance > Math.Abs(point.X - mPoints[i].X) + Math.Abs(point.Y - mPoints[i].Y))
                {
                    mPoisition = i;
                    mDistance = Math.Abs(point.X - mPoints[i].X) + Math.Abs(point.Y - mPoints[i].Y);
                }
            }
            switch (mPoisition)
            {
                case 0:
                    mWF11HotspotType = WF11HotspotType.Left;
                    break;
                case 1:
                    mWF11HotspotType = WF11HotspotType.Top;
                    break;
                case 2:
                    mWF11HotspotType = WF11HotspotType.Right;
                    break;
                case 3:
                    mWF11HotspotType = WF11HotspotType.Bottom;
                    break;
                default:
                    break;
            }
            return mWF11HotspotType;
        }

        /// <summary>
        /// First the point must lie strictly inside the shape's bounding box. Then a finer test
        /// using fixed offsets from the top-left is applied.
        /// </summary>
        public bool PointIsInside(Point point)
        {
            bool isRight = false;
            double lineWidth = this.wf11Shape.Width;//定义此控件左上角开始到控件对角的横坐标
            double lineHeight = this.wf11Shape.Height;//定义此控件左上角开始到控件对角的纵坐标

            if (this.Location.X < point.X && point.X < this.Location.X + lineWidth && this.Location.Y < point.Y && point.Y < this.Location.Y + lineHeight)
            {
                double x1 = 0;
                double y1 = 0;
                // The horizontal offset is folded about 72.1: offset 100 gives 72.1 - 27.9 = 44.2,
                // while offset 50 stays 50.
                if (point.X - this.Location.X - 72.1 > 0)
                    x1 = 72.1 - (point.X - this.Location.X - 72.1);
                else
                    x1 = point.X - this.Location.X;
                // This takes the vertical distance from offset 28, so both 30 and 26 give 2.
                if (point.Y - this.Location.Y - 28 > 0)
                    y1 = point.Y - this.Location.Y - 28;
                else
                    y1 = 28 - (point.Y - this.Location.Y);
                // Offsets (50,30) give x1=50 and y1=2, a ratio of 0.04, which is a hit. Offsets
                // (10,20) give x1=10 and y1=8, a ratio of 0.8, which is a miss.
                if (y1 == 0 || y1 / x1 <= 0.38834951456310685)//0.38834951456310685 为除数的判断鼠标是否命中rom
                {
                    isRight = true;
                }
            }
            return isRight;
        }

        #endregion

        #endregion

        #region IWF11MovableElement 成员

        /// <summary>
        /// Moves the shadow by a relative amount. The null sender sends the connector redraw down
        /// the branch that handles group moves.
        /// </summary>
        public void MoveShadow(double x, double y)
        {
            Point mPoint = new Point();
            mPoint.X = Canvas.GetLeft(Shadow) + x;
            mPoint.Y = Canvas.GetTop(Shadow) + y;
            Canvas.SetLeft(Shadow, mPoint.X);
            Canvas.SetTop(Shadow, mPoint.Y);
            ShowWF11LineShadow(null);
        }

        /// <summary>
        /// Commits a group move: the shape goes to where the shadow stands for, and connectors
        /// follow by the same null-sender branch.
        /// </summary>
        public void Move()
        {
            Point mPoint = GetShadow();
            Canvas.SetLeft(wf11Shape, mPoint.X);
            Canvas.SetTop(wf11Shape, mPoint.Y);
            ShowWF11Line(null);
        }

        #endregion

        #region IWF11TextElement 成员

        public string Title
        {
            get { return wf11Shape.GetTitle(); }
            set { wf11Shape.SetTitle(value); }
        }

        /// <summary>
        /// Stored as the Canvas.ZIndex attached property on this control, so it orders the control
        /// among its canvas siblings.
        /// </summary>
        public int ZIndex
        {
            get { return (int)GetValue(Canvas.ZIndexProperty); }
            set { SetValue(Canvas.ZIndexProperty, value); }
        }

        #endregion

        #region IWF11Element 成员


        /// <summary>
        /// Title is written XML-escaped, so quotes or angle brackets in a title stay valid.
        /// </summary>
        public string ToXmlString()
        {
            StringBuilder xmlString = new StringBuilder();
            xmlString.Append("        <WF11Element ");

            xmlString.Append(" UniqueID=\"" + UniqueID + "\"");
            xmlString.Append(" " + new System.Xml.Linq.XAttribute("Title", Title));
            // The enum is written by name. The element has no child content, just an opening and a
            // closing tag on separate lines.
            xmlString.Append(" WF11ElementType=\"" + this.WF11Type + "\"");
            xmlString.Append(" Left=\"" + Location.X + "\"");
            xmlString.Append(" Top=\"" + Location.Y + "\"");
            xmlString.Append(" ZIndex=\"" + ZIndex + "\">");

            xmlString.Append(Environment.NewLine);
            xmlString.Append("        </WF11Element>");

            return xmlString.ToString();
        }

        #endregion

        #region IWF11Element 成员


        /// <summary>
        /// The copy gets the same drag bounds and container and a zero grab offset. Its shadow is
        /// placed 10 right and down of this element's GetMe point.
        /// </summary>
        public UIElement Clone()
        {
            UIElement element = new WF11Condition(_CanvasLeft, _CanvasTop, _CanvasWidth, _CanvasHeight);
            (element as IWF11Element).Container = this.Container;
            (element as IWF11Element).InitXY();
            Point p = GetMe();
            p.X += 10; p.Y += 10;
            (element as IWF11Element).ShowShadow(p, WF11PointType.Precision, element);
            // This reads this element's own shadow, not the copy's. The copy's shape is then
            // placed 10 right and down of where that shadow stands for.
            p = GetShadow();
            p.X += 10; p.Y += 10;
            (element as IWF11Element).ShowMe(p, element);
            return element;
        }

        #endregion

        private void SetMeSelected()
        {
            Container.SetWF11ElementSelected(this);
        }

        /// <summary>
        /// Moves connector ends to the shadow's hotspots while dragging, using WF11Line.ShowShadow,
        /// and keeps each line's other end as it is.
        /// </summary>
        private void ShowWF11LineShadow(object sender)
        {
            Point p1, p2;
            int i;
            // When the element is dragging itself, every line is redrawn. The end on this element
            // goes to the shadow hotspot named on the line.
            if (sender == this)
            {
                if (BeginWF11Lines.Count != 0)
                {
                    for (i = 0; i < BeginWF11Lines.Count; i++)
                    {
                        p1 = GetShadowHotspot((BeginWF11Lines[i] as WF11Line).BeginWF11ElementHotspot);
                        p2 = (BeginWF11Lines[i] as WF11Line).GetEnd();
                        (BeginWF11Lines[i] as WF11Line).ShowShadow(p1, p2);
                    }
                }
                if (EndWF11Lines.Count != 0)
                {
                    for (i = 0; i < EndWF11Lines.Count; i++)
                    {
                        p1 = (EndWF11Lines[i] as WF11Line).GetBegin();
                        p2 = GetShadowHotspot((EndWF11Lines[i] as WF11Line).EndWF11ElementHotspot);
                        (EndWF11Lines[i] as WF11Line).ShowShadow(p1, p2);
                    }
                }
            }
            else
            {
                if (BeginWF11Lines.Count != 0)
                {
                    for (i = 0; i < BeginWF11Lines.Count; i++)
                    {
                        // A line whose far end is not attached is redrawn directly here.
                        if ((BeginWF11Lines[i] as WF11Line).EndWF11Element == null)
                        {
                          
                            p1 = GetShadowHotspot((BeginWF11Lines[i] as WF11Line).BeginWF11ElementHotspot);
                            p2 = (BeginWF11Lines[i] as WF11Line).GetEnd();
                            (BeginWF11Lines[i] as WF11Line).ShowShadow(p1, p2);
                        }
                        else
                        {
                            // A line attached at both ends is passed to the container unless the
                            // line and both its end elements are all focused. When all three are
                            // focused, nothing is done for that line here.
                            if ((BeginWF11Lines[i] as IWF11Element).WF11State != WF11ElementState.Focus || ((BeginWF11Lines[i] as WF11Line).BeginWF11Element as IWF11Element).WF11State != WF11ElementState.Focus || ((BeginWF11Lines[i] as WF11Line).EndWF11Element as IWF11Element).WF11State != WF11ElementState.Focus)
                            {
                                Container.NeedMoveUnFocusWF11LineAdd(BeginWF11Lines[i]);
                            }
                        }
                    }
                }
                if (EndWF11Lines.Count != 0)
                {
                    for (i = 0; i < EndWF11Lines.Count; i++)
                    {
                        if ((EndWF11Lines[i] as WF11Line).BeginWF11Element == null)
                        {
                            
                            p1 = (EndWF11Lines[i] as WF11Line).GetBegin();
                            p2 = GetShadowHotspot((EndWF11Lines[i] as WF11Line).EndWF11ElementHotspot);
                            (EndWF11Lines[i] as WF11Line).ShowShadow(p1, p2);
                        }
                        else
                        {
                            if ((EndWF11Lines[i] as IWF11Element).WF11State != WF11ElementState.Focus || ((EndWF11Lines[i] as WF11Line).BeginWF11Element as IWF11Element).WF11State != WF11ElementState.Focus || ((EndWF11Lines[i] as WF11Line).EndWF11Element as IWF11Element).WF11State != WF11ElementState.Focus)
                            {
                                Container.NeedMoveUnFocusWF11LineAdd(EndWF11Lines[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same logic as ShowWF11LineShadow, but it uses the shape's real hotspots and
        /// WF11Line.ShowMe, so the lines themselves move rather than their shadows.
        /// </summary>
        private void ShowWF11Line(object sender)
        {
            Point p1, p2;
            int i;
            if (sender == this)
            {
                if (BeginWF11Lines.Count != 0)
                {
                    for (i = 0; i < BeginWF11Lines.Count; i++)
                    {
                        p1 = GetHotspot((BeginWF11Lines[i] as WF11Line).BeginWF11ElementHotspot);
                        p2 = (BeginWF11Lines[i] as WF11Line).GetEnd();
                        (BeginWF11Lines[i] as WF11Line).ShowMe(p1, p2);
                    }
                }
                if (EndWF11Lines.Count != 0)
                {
                    for (i = 0; i < EndWF11Lines.Count; i++)
                    {
                        p1 = (EndWF11Lines[i] as WF11Line).GetBegin();
                        p2 = GetHotspot((EndWF11Lines[i] as WF11Line).EndWF11ElementHotspot);
                        (EndWF11Lines[i] as WF11Line).ShowMe(p1, p2);
                    }
                }
            }
            else
            {
                if (BeginWF11Lines.Count != 0)
                {
                    for (i = 0; i < BeginWF11Lines.Count; i++)
                    {
                        if ((BeginWF11Lines[i] as WF11Line).EndWF11Element == null)
                        {
                           
                            p1 = GetHotspot((BeginWF11Lines[i] as WF11Line).BeginWF11ElementHotspot);
                            p2 = (BeginWF11Lines[i] as WF11Line).GetEnd();
                            (BeginWF11Lines[i] as WF11Line).ShowMe(p1, p2);
                        }
                        else
                        {
                            if ((BeginWF11Lines[i] as IWF11Element).WF11State != WF11ElementState.Focus || ((BeginWF11Lines[i] as WF11Line).BeginWF11Element as IWF11Element).WF11State != WF11ElementState.Focus || ((BeginWF11Lines[i] as WF11Line).EndWF11Element as IWF11Element).WF11State != WF11ElementState.Focus)
                            {
                                Container.NeedMoveUnFocusWF11LineAdd(BeginWF11Lines[i]);
                            }
                        }
                    }
                }
                if (EndWF11Lines.Count != 0)
                {
                    for (i = 0; i < EndWF11Lines.Count; i++)
                    {
                        if ((EndWF11Lines[i] as WF11Line).BeginWF11Element == null)
                        {
                            
                            p1 = (EndWF11Lines[i] as WF11Line).GetBegin();
                            p2 = GetHotspot((EndWF11Lines[i] as WF11Line).EndWF11ElementHotspot);
                            (EndWF11Lines[i] as WF11Line).ShowMe(p1, p2);
                        }
                        else
                        {
                            if ((EndWF11Lines[i] as IWF11Element).WF11State != WF11ElementState.Focus || ((EndWF11Lines[i] as WF11Line).BeginWF11Element as IWF11Element).WF11State != WF11ElementState.Focus || ((EndWF11Lines[i] as WF11Line).EndWF11Element as IWF11Element).WF11State != WF11ElementState.Focus)
                            {
                                Container.NeedMoveUnFocusWF11LineAdd(EndWF11Lines[i]);
                            }
                        }
                    }
                }
            }
        }

        private void WF11Shape_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                element.Cursor = Cursors.Hand;
            }
        }

        private void WF11Shape_MouseLeave(object sender, MouseEventArgs e)
        {
            // While a drag is in progress, the hand cursor stays even if the mouse leaves the
            // shape.
            if (!trackingPointMouseMove)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null)
                {
                    element.Cursor = Cursors.Arrow;
                }
            }
        }

        private bool trackingPointMouseMove = false;
        private bool pointHadActualMove = false;

        /// <summary>
        /// Both drag flags are reset on every press, so a release that follows a press which
        /// started no drag does nothing.
        /// </summary>
        private void WF11Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pointHadActualMove = false;
            trackingPointMouseMove = false;
            // When this element is part of a multi-selection and Ctrl is not held, the handler
            // returns without marking the event handled and starts no drag here.
            if (Container.IsMultiSelected(this) && !Container.CtrlKeyIsPress)return;
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                SetMeSelected();
                mousePosition = e.GetPosition(cnContainer);
                originalPosition = e.GetPosition(cnContainer);
                x = mousePosition.X - Canvas.GetLeft(wf11Shape);
                y = mousePosition.Y - Canvas.GetTop(wf11Shape);
                element.Cursor = Cursors.Hand;
                trackingPointMouseMove = true;
                // Capturing the mouse keeps move and release events coming even when the cursor
                // leaves the shape.
                element.CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only the shadow follows the mouse. pointHadActualMove records whether the latest
        /// position passes CheckPoint, so an out-of-bounds final position cancels the move.
        /// </summary>
        private void WF11Shape_MouseMove(object sender, MouseEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                if (mousePosition != e.GetPosition(cnContainer))
                {
                    mousePosition = e.GetPosition(cnContainer);
                    ShowShadow(mousePosition, WF11PointType.Excursion, this);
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
                    element.Cursor = Cursors.Arrow;
                    element.ReleaseMouseCapture();
                }
                // A valid final position moves the shape, and its lines, to the last mouse
                // position using the press-time grab offset.
                if (pointHadActualMove)
                {
                    ShowMe(mousePosition, this);
                    e.Handled = true;
                    pointHadActualMove = false;
                }
                else
                {
                    // After an invalid drag the shadow is put back over the shape. A plain click
                    // with no movement leaves everything as it was.
                    if (mousePosition != originalPosition)
                    {
                        Point shadowPoint = GetMe();
                        ShowShadow(shadowPoint, WF11PointType.Precision, this);
                    }
                }
                trackingPointMouseMove = false;
            }
        }
    }
}
