using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Workflow11.Designer.Designer;

namespace Workflow11.Designer.Elements
{
    /// <summary>
    /// 连线: wraps ShapeLine, which holds the geometry, the drag handles and the link state.
    /// </summary>
    public partial class WF11Line : UserControl, IWF11Element
    {
        #region 建構子
        public WF11Line(double canvasLeft, double canvasTop, double canvasWidth, double canvasHeight)
        {
            InitializeComponent();

            _CanvasLeft = canvasLeft;
            _CanvasTop = canvasTop;
            _CanvasWidth = canvasWidth;
            _CanvasHeight = canvasHeight;

            // ShapeLine relinks itself while dragged, so it must know its line, the element its
            // mouse positions are taken against (the line sits at 0,0 of the designer canvas) and
            // the range CheckPoints tests against.
            wf11Shape.WF11Line = this;
            wf11Shape.UIContainer = this;
            wf11Shape.SetRange(canvasLeft, canvasTop, canvasWidth, canvasHeight);
        }
        #endregion 建構子

        #region 连线端点
        /// <summary>
        /// The link state lives in the shape: Container writes it through wf11Shape, and ShapeLine
        /// changes it while an end is dragged.
        /// </summary>
        public UIElement BeginWF11Element
        {
            get { return wf11Shape.BeginWF11Element; }
            set { wf11Shape.BeginWF11Element = value; }
        }

        public WF11HotspotType BeginWF11ElementHotspot
        {
            get { return wf11Shape.BeginWF11ElementHotspot; }
            set { wf11Shape.BeginWF11ElementHotspot = value; }
        }

        public UIElement EndWF11Element
        {
            get { return wf11Shape.EndWF11Element; }
            set { wf11Shape.EndWF11Element = value; }
        }

        public WF11HotspotType EndWF11ElementHotspot
        {
            get { return wf11Shape.EndWF11ElementHotspot; }
            set { wf11Shape.EndWF11ElementHotspot = value; }
        }

        /// <summary>
        /// 起点: the first of the four drawn points.
        /// </summary>
        public Point GetBegin()
        {
            return wf11Shape.GetMe()[0];
        }

        /// <summary>
        /// 终点: the last of the four drawn points.
        /// </summary>
        public Point GetEnd()
        {
            return wf11Shape.GetMe()[3];
        }
        #endregion 连线端点

        #region IWF11Element implementation

        public WF11ElementType WF11Type
        {
            get { return WF11ElementType.WF11Line; }
        }

        public WF11ElementState WF11State
        {
            get { return wf11Shape.WF11State; }
        }

        /// <summary>
        /// A line takes no lines, so both lists stay empty.
        /// </summary>
        public int MaxBeginWF11Lines
        {
            get { return 0; }
        }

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

        public void BeginWF11LinesRemove(UIElement wf11Element)
        {
            if (BeginWF11Lines.Contains(wf11Element))
            {
                BeginWF11Lines.Remove(wf11Element);
            }
        }

        public int MaxEndWF11Lines
        {
            get { return 0; }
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

        private IContainer _container;
        /// <summary>
        /// Container assigns this only through IWF11Element, so the shape gets it here too.
        /// </summary>
        public IContainer Container
        {
            get { return _container; }
            set
            {
                _container = value;
                wf11Shape.Container = value;
            }
        }

        private string _uniqueID;
        public string UniqueID
        {
            get
            {
                // An ID is created on first read, so a clone gets its own ID.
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

        #region WF11Line 相關變數
        private double _CanvasLeft = 0;
        private double _CanvasWidth = 0;
        private double _CanvasTop = 0;
        private double _CanvasHeight = 0;
        #endregion

        #region ShowMe and ShowShadow
        /// <summary>
        /// A line has no grab offset: a drag moves its points by the mouse's change since SetXY.
        /// </summary>
        public void InitXY()
        {
        }

        public void SetXY(Point mousePoint)
        {
            // ShapeLine's Excursion shadow moves by the distance from this point.
            wf11Shape.SetPreviousPoint(mousePoint);
        }

        public void ShowShadow(Point point, WF11PointType wf11PointType, object sender)
        {
            // Precision ignores the point and puts the shadow back on the line as drawn.
            wf11Shape.ShowShadow(point, wf11PointType);
        }

        public void ShowShadow(PointCollection points)
        {
            wf11Shape.ShowShadow(points);
        }

        public void ShowShadow(Point pBegin, Point pEnd)
        {
            wf11Shape.ShowShadow(pBegin, pEnd);
        }

        public Point GetShadow()
        {
            return wf11Shape.plShadow.Points[0];
        }

        public void ShowMe(Point mousePoint, object sender)
        {
            // The line is drawn where its shadow is.
            wf11Shape.ShowMe();
        }

        public void ShowMe(PointCollection points)
        {
            wf11Shape.ShowMe(points);
        }

        /// <summary>
        /// Declared so that ShowMe(begin, end) does not bind to ShowMe(Point, object).
        /// </summary>
        public void ShowMe(Point pBegin, Point pEnd)
        {
            wf11Shape.ShowMe(pBegin, pEnd);
        }

        public Point GetMe()
        {
            return GetBegin();
        }

        public PointCollection GetPloyline(Point pBegin, Point pEnd)
        {
            return wf11Shape.GetPloyline(pBegin, pEnd);
        }

        /// <summary>
        /// The point is ignored: the shadow has already moved, and all of its points must stay in
        /// range.
        /// </summary>
        public bool CheckPoint(Point mousePosition)
        {
            return wf11Shape.CheckPoints(wf11Shape.plShadow.Points);
        }

        public bool IsInside(Point point, double x, double y)
        {
            return wf11Shape.IsInside(point, x, y);
        }

        public Point Location
        {
            get { return GetBegin(); }
        }

        /// <summary>
        /// Lines are never linked to, so the hotspot methods return fixed values.
        /// </summary>
        public Point GetHotspot(WF11HotspotType wf11HotspotType)
        {
            return new Point(0, 0);
        }

        public Point GetShadowHotspot(WF11HotspotType wf11HotspotType)
        {
            return new Point(0, 0);
        }

        public WF11HotspotType GetNearHotspot(Point point)
        {
            return WF11HotspotType.Left;
        }

        /// <summary>
        /// Lines are never hit-tested as link targets.
        /// </summary>
        public bool PointIsInside(Point point)
        {
            return false;
        }

        /// <summary>
        /// The offset is relative to the shadow's current place.
        /// </summary>
        public void MoveShadow(double x, double y)
        {
            wf11Shape.ShowShadow(wf11Shape.GetPloyline(wf11Shape.plShadow.Points, new Point(0, 0), new Point(x, y)));
        }

        public void Move()
        {
            wf11Shape.ShowMe();
        }

        public string Title
        {
            get { return wf11Shape.GetTitle(); }
            set { wf11Shape.SetTitle(value); }
        }

        public int ZIndex
        {
            get { return (int)GetValue(Canvas.ZIndexProperty); }
            set { this.SetValue(Canvas.ZIndexProperty, value); }
        }

        /// <summary>
        /// Left and Top hold the X and the Y values of the four drawn points, comma-separated and
        /// paired by position, as Container.LoadFromXmlString reads them.
        /// </summary>
        public string ToXmlString()
        {
            PointCollection points = wf11Shape.GetMe();
            StringBuilder strLeft = new StringBuilder();
            StringBuilder strTop = new StringBuilder();
            for (int i = 0; i < points.Count; i++)
            {
                if (i != 0)
                {
                    strLeft.Append(",");
                    strTop.Append(",");
                }
                strLeft.Append(points[i].X);
                strTop.Append(points[i].Y);
            }

            StringBuilder outString = new StringBuilder();
            outString.Append("        <WF11Element ");

            outString.Append(" UniqueID=\"" + UniqueID + "\"");
            outString.Append(" " + new System.Xml.Linq.XAttribute("Title", Title));
            outString.Append(" WF11ElementType=\"" + WF11Type + "\"");
            outString.Append(" Left=\"" + strLeft + "\"");
            outString.Append(" Top=\"" + strTop + "\"");
            outString.Append(" ZIndex=\"" + ZIndex + "\">");
            outString.Append(Environment.NewLine);

            outString.Append("        </WF11Element>");

            return outString.ToString();
        }

        /// <summary>
        /// The clone keeps the bounds and the Container and is moved 10 right and down, as shape
        /// clones are, so its ends land on the cloned shapes when Container relinks the paste.
        /// </summary>
        public UIElement Clone()
        {
            WF11Line tmpElement = new WF11Line(_CanvasLeft, _CanvasTop, _CanvasWidth, _CanvasHeight);
            tmpElement.Container = this.Container;

            PointCollection points = wf11Shape.GetPloyline(wf11Shape.GetMe(), new Point(0, 0), new Point(10, 10));
            tmpElement.ShowShadow(points);
            tmpElement.ShowMe(points);
            return tmpElement;
        }
        #endregion ShowMe and ShowShadow

        #region Select
        /// <summary>
        /// 按下连线時設定本身被選取. ShapeLine's own handlers run first and leave the press
        /// unhandled.
        /// </summary>
        private void WF11Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 不是在按 Ctrl 時要 MultiSelect , 則由 Container Drag
            if ((Container.IsMultiSelected(this)) && (!Container.CtrlKeyIsPress))
                return;

            Container.SetWF11ElementSelected(this);
            e.Handled = true;
        }
        #endregion Select
    }
}
