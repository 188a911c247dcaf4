/*
 * Runs the workflow designer surface. The user creates start, activity, condition, line and finish
 * elements on a canvas, then selects, drags, nudges, copies, pastes and deletes them, and exports
 * or imports the whole flow as XML. WF11Elements holds the elements on the canvas,
 * SelectedWF11Elements the current selection and CopyedWF11Elements the clipboard.
 * NeedMoveUnFocusWF11Lines holds the unselected lines that must follow moved shapes. Movement has
 * two phases: a mouse move or key down first moves each selected element's shadow, then a mouse up
 * or key up commits the move, redraws the waiting lines and clears their list. Lines are bound to
 * the shapes under their end points after creation, load and paste, and ShowWF11ElementProperty
 * picks the property panel from the selection count.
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
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.IO;
using System.Xml;
using System.Text;

using Workflow11.Designer.Elements;
using Workflow11.Designer.SimpleElements;
using Workflow11.Designer.Utils;
using Workflow11.Designer.ElementProperty;

namespace Workflow11.Designer.Designer
{
    /// <summary>
    /// 容器
    /// </summary>
    public partial class Container : UserControl, IContainer
    {
        /// <summary>
        /// Backs UniqueID. It stays null or empty until the getter first runs, and the getter then
        /// fills it with a new GUID.
        /// </summary>
        private string _uniqueID;
        /// <summary>
        /// Backs Title only. The constructor and LoadFromXmlString put the flow name into
        /// txtWF11Name, not into this field.
        /// </summary>
        private string _name;
        /// <summary>
        /// Created on first access of GridLinesContainer. CleareContainer sets it back to null, so
        /// the next access adds a fresh grid canvas after the designer canvas has been emptied.
        /// </summary>
        private Canvas _gridLinesContainer;
        /// <summary>
        /// Every entry is cast to IWF11Element throughout this class, so only objects that
        /// implement it may be added.
        /// </summary>
        private List<UIElement> _wf11Elements;
        /// <summary>
        /// Selection order matters: ShowWF11ElementProperty reads index 0 when exactly one element
        /// is selected.
        /// </summary>
        private List<UIElement> _SelectedWF11Elements;
        /// <summary>
        /// Filled through NeedMoveUnFocusWF11LineAdd. It is emptied after each committed move, so
        /// it only lives for the length of one drag or one key-driven move.
        /// </summary>
        private List<UIElement> _NeedMoveUnFocusWF11Lines;
        /// <summary>
        /// Holds references to the originals at copy time. Cloning happens only at paste, and after
        /// a paste the list holds the clones instead.
        /// </summary>
        private List<UIElement> _CopyedWF11Elements;
        /// <summary>
        /// The drag-select rectangle. It is non-null exactly while it sits on the canvas, which is
        /// what IsMouseSelecting reports.
        /// </summary>
        private Rectangle _selectArea;
        /// <summary>
        /// Canvas point where the left button went down. The selection rectangle spans from here to
        /// mousePosition, and on release the two points are compared to tell a drag from a plain
        /// click.
        /// </summary>
        private Point originalPosition;
        /// <summary>
        /// Latest canvas point of the mouse. It is updated on button down and on each move that
        /// actually changed the position.
        /// </summary>
        private Point mousePosition;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Container()
        {
            // Must run first so that the named canvases, text boxes and property panels exist
            // before the grid, palette and panel code below touch them.
            InitializeComponent();

            // Builds the grid canvas through GridLinesContainer, so it is added to the designer
            // canvas before any element.
            SetGridLines();
            // Wires the palette items to this container and the designer canvas.
            InitialSimpleWF11Element();

            // Reading UniqueID here creates the GUID, so a new designer shows a real ID right
            // away.
            this.txtWF11UniqueID.Text = this.UniqueID;

            // Assigns the FrameworkElement Name of the control. The Title field is not touched.
            this.Name = "新建流程"; //流程名称
            this.txtWF11Name.Text = this.Name;

            // Nothing is selected yet, so this shows the workflow-level property grid and the
            // "Workflow11:" name line.
            ShowWF11ElementProperty();
        }

        /// <summary>
        /// 流程ID
        /// </summary>
        public string UniqueID
        {
            // A null or empty value, including one assigned through the setter, is replaced by a
            // new GUID on the next read, so a read never returns an empty ID.
            get
            {
                if (string.IsNullOrEmpty(_uniqueID))
                {
                    _uniqueID = System.Guid.NewGuid().ToString();
                }
                return _uniqueID;
            }
            // Stores the value as given. LoadFromXmlString uses it to keep the imported ID, so
            // exported and re-imported flows keep their identity.
            set { _uniqueID = value; }
        }



        /// <summary>
        /// 名称
        /// </summary>
        public string Title
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 容器中的网格线容器
        /// </summary>
        public Canvas GridLinesContainer
        {
            // The canvas is created on first access and added to cnsDesignerContainer at that
            // moment, so it comes before elements added later in child order.
            get
            {
                if (_gridLinesContainer == null)
                {
                    Canvas container = new Canvas();
                    container.Name = "cnsGridLinesContainer";
                    cnsDesignerContainer.Children.Add(container);
                    _gridLinesContainer = container;
                }
                return _gridLinesContainer;
            }
        }

        /// <summary>
        /// 流程元素
        /// </summary>
        public List<UIElement> WF11Elements
        {
            // Created on first use, so callers never see null.
            get
            {
                if (_wf11Elements == null)
                {
                    _wf11Elements = new List<UIElement>();
                }
                return _wf11Elements;
            }

        }

        /// <summary>
        /// 已选择的流程元素
        /// </summary>
        public List<UIElement> SelectedWF11Elements
        {
            // Created on first use; the null check in SelectedWF11ElementRemoveAll therefore never
            // finds null through this getter.
            get
            {
                if (_SelectedWF11Elements == null)
                    _SelectedWF11Elements = new List<UIElement>();
                return _SelectedWF11Elements;
            }
        }

        /// <summary>
        /// 处于解除焦点状态下需要移动的流程线
        /// </summary>
        public List<UIElement> NeedMoveUnFocusWF11Lines
        {
            // Created on first use; a move clears it in place rather than replacing it.
            get
            {
                if (_NeedMoveUnFocusWF11Lines == null)
                    _NeedMoveUnFocusWF11Lines = new List<UIElement>();
                return _NeedMoveUnFocusWF11Lines;
            }
        }

        /// <summary>
        /// 已复制的流程元素
        /// </summary>
        public List<UIElement> CopyedWF11Elements
        {
            // Created on first use.
            get
            {
                if (_CopyedWF11Elements == null)
                    _CopyedWF11Elements = new List<UIElement>();
                return _CopyedWF11Elements;
            }
        }

        /// <summary>
        /// 所有的活动元素
        /// </summary>
        /// <returns></returns>
        public List<UIElement> GetWF11Activitys()
        {
            // Builds a new list each call in canvas order, so changes to the result do not touch
            // WF11Elements.
            List<UIElement> activitys = new List<UIElement>();
            for (int i = 0; i < this.WF11Elements.Count; i++)
            {
                if (((IWF11Element)WF11Elements[i]).WF11Type == WF11ElementType.WF11Activity)
                {
                    activitys.Add(WF11Elements[i]);
                }
            }
            return activitys;
        }

        /// <summary>
        /// Ctrl键是否被按下了
        /// </summary>
        public bool CtrlKeyIsPress
        {
            get
            {
                // Requires exactly Ctrl. Ctrl together with Shift or Alt reads as false, which
                // also turns off multi-select, Ctrl+A/C/V and the 5-unit step.
                return Keyboard.Modifiers == ModifierKeys.Control;
            }
        }

        /// <summary>
        /// 设置流程元素被选中状态
        /// </summary>
        /// <param name="wf11Element"></param>
        public void SetWF11ElementSelected(UIElement wf11Element)
        {
            // With Ctrl held, the element toggles by its own focus state: an unfocused one joins
            // the selection and a focused one leaves it. Without Ctrl, SetWF11ElementFocus makes
            // it the only selected element and refreshes the panel itself.
            if (CtrlKeyIsPress)
            {
                if (((IWF11Element)wf11Element).WF11State == WF11ElementState.UnFocus)
                    SelectedWF11ElementAdd(wf11Element);
                else
                    SelectedWF11ElementRemove(wf11Element);

                // With two or more selected, ShowWF11ElementProperty hides every panel, so
                // multi-selection shows no properties.
                ShowWF11ElementProperty();
            }
            else
                SetWF11ElementFocus(wf11Element);
        }

        /// <summary>
        /// 某个元素是否属于多选状态
        /// </summary>
        /// <param name="wf11Element"></param>
        /// <returns></returns>
        public bool IsMultiSelected(UIElement wf11Element)
        {
            // True only when this element is focused and the selection holds at least two
            // elements. For example, a focused element with a selection count of 1 gives false.
            if (((IWF11Element)wf11Element).WF11State == WF11ElementState.UnFocus)
                return false;
            else if (SelectedWF11Elements.Count < 2)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 根据坐标点取出某个元素
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public UIElement GetWF11ElementByPoint(Point point)
        {
            // Returns the first element in canvas order whose shape contains the point. No case
            // covers WF11Line, so lines are never returned and a point over a line alone yields
            // null.
            for (int i = 0; i < this.WF11Elements.Count; i++)
            {
                switch (((IWF11Element)WF11Elements[i]).WF11Type)
                {
                    case WF11ElementType.WF11Start:
                        if (((IWF11Element)WF11Elements[i]).PointIsInside(point))
                            return WF11Elements[i];
                        break;
                    case WF11ElementType.WF11Activity:
                    case WF11ElementType.WF11Condition:
                        if (((IWF11Element)WF11Elements[i]).PointIsInside(point))
                            return WF11Elements[i];
                        break;
                    case WF11ElementType.WF11Finish:
                        if (((IWF11Element)WF11Elements[i]).PointIsInside(point))
                            return WF11Elements[i];
                        break;
                }
            }
            // No shape at the point, so the line end that asked stays unattached.
            return null;
        }

        /// <summary>
        /// 添加需要移动的解除焦点的线
        /// </summary>
        /// <param name="wf11Element"></param>
        public void NeedMoveUnFocusWF11LineAdd(UIElement wf11Element)
        {
            // Duplicates are ignored, so a line touching two moved shapes is redrawn once per
            // move.
            if (!NeedMoveUnFocusWF11Lines.Contains(wf11Element))
            {
                NeedMoveUnFocusWF11Lines.Add(wf11Element);
            }
        }

        /// <summary>
        /// 鼠标是否正在批量选择元素
        /// </summary>
        public bool IsMouseSelecting
        {
            get
            {
                // Stays false during a drag-select until the first mouse move creates the
                // rectangle.
                return !(_selectArea == null);
            }
        }

        /// <summary>
        /// 设置DesignerContainer容器的GridLinesContainer对象
        /// </summary>
        public void SetGridLines()
        {
            // Old lines are cleared first so repeated calls do not stack grids on top of each
            // other.
            this.GridLinesContainer.Children.Clear();

            // Two passes make one grid. Black lines with 20-on/5-off dashes run every 40 units
            // from 0, and gray lines with 10-on/5-off dashes run every 40 units offset by 20.
            // Together a line falls every 20 units, alternating black and gray: x = 0 black, 20
            // gray, 40 black and so on.
            double strokeThickness = 0.2;
            DoubleCollection bigStrokeDashArray = new DoubleCollection() { 20, 5 };
            SetGridLines(0, 0, 40, Colors.Black, strokeThickness, bigStrokeDashArray);

            DoubleCollection smallStrokeDashArray = new DoubleCollection() { 10, 5 };
            SetGridLines(20, 20, 40, Colors.Gray, strokeThickness, smallStrokeDashArray);
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="message"></param>
        public void ShowMessage(string message)
        {
            // Only sets the text. Whether MessageBody is visible is not changed here.
            msg.Text = message;
        }

        /// <summary>
        /// 转化为Xml字符串
        /// </summary>
        /// <returns></returns>
        public string ToXmlString()
        {
            // Writes the declaration, then a WorkFlow11 root carrying UniqueID and Name attributes
            // and one WF11Elements block. LoadFromXmlString reads back the same attribute names.
            StringBuilder xmlStringBuilder = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\" ?>");
            xmlStringBuilder.Append(Environment.NewLine);
            xmlStringBuilder.Append("<WorkFlow11");

            // XAttribute.ToString renders name="value" with XML escaping, so quotes, ampersands or
            // angle brackets in the ID or name come out encoded.
            xmlStringBuilder.Append(" " + new XAttribute("UniqueID", this.UniqueID));
            // The name comes from the text box the user edits, not from Title.
            xmlStringBuilder.Append(" " + new XAttribute("Name", this.txtWF11Name.Text) + ">");
            xmlStringBuilder.Append(Environment.NewLine);
            xmlStringBuilder.Append("    <WF11Elements>");
            for (int i = 0; i < WF11Elements.Count; i++)
            {
                xmlStringBuilder.Append(Environment.NewLine);
                // Each element writes its own XML. LoadFromXmlString expects WF11Element nodes
                // with WF11ElementType, Left, Top, ZIndex and Title attributes in that output.
                xmlStringBuilder.Append(((IWF11Element)WF11Elements[i]).ToXmlString());
            }
            xmlStringBuilder.Append(Environment.NewLine);
            xmlStringBuilder.Append("    </WF11Elements>");
            xmlStringBuilder.Append(Environment.NewLine);
            xmlStringBuilder.Append("</WorkFlow11>");

            return xmlStringBuilder.ToString();
        }

        /// <summary>
        /// 从Xml字符串中加载流程
        /// </summary>
        /// <param name="xmlString"></param>
        public void LoadFromXmlString(string xmlString)
        {
            // Null or empty input returns with the current flow untouched.
            if (string.IsNullOrEmpty(xmlString)) return;

            // The string goes through a UTF-8 byte stream, so XmlReader reads it with the same
            // encoding that ToXmlString declares.
            byte[] metaData = System.Text.Encoding.UTF8.GetBytes(xmlString);
            System.IO.MemoryStream stream = new System.IO.MemoryStream(metaData);
            XmlReader xmlReader = XmlReader.Create(stream);
            XElement xe = XElement.Load(xmlReader);

            // Name and UniqueID must be attributes of the root. A missing one makes Attribute
            // return null, and reading Value then throws.
            this.txtWF11Name.Text = xe.Attribute(XName.Get("Name")).Value;
            this.UniqueID = xe.Attribute(XName.Get("UniqueID")).Value;
            this.txtWF11UniqueID.Text = this.UniqueID;

            string strLeft = string.Empty;
            string strTop = string.Empty;
            // Reused across iterations. TryParse below overwrites it each time, writing 0 when the
            // text is not a number.
            int zIndex = 0;

            // Descendants finds WF11Element nodes at any depth, in document order, so elements are
            // recreated in the order they were exported.
            var query = from node in xe.Descendants("WF11Element")
                        select node;

            foreach (XElement element in query)
            {
                // Case-insensitive parse. An unknown type name or a missing WF11ElementType
                // attribute throws and stops the load part way.
                WF11ElementType wf11Type = (WF11ElementType)Enum.Parse(typeof(WF11ElementType), element.Attribute(XName.Get("WF11ElementType")).Value, true);
                strLeft = element.Attribute(XName.Get("Left")).Value;
                strTop = element.Attribute(XName.Get("Top")).Value;
                // A non-numeric ZIndex loads as 0 rather than failing.
                Int32.TryParse(element.Attribute(XName.Get("ZIndex")).Value, out zIndex);

                // The element takes back the title that ToXmlString wrote; a type with no element is skipped.
                IWF11Element wf11Element = CreateWF11Element(wf11Type, strLeft, strTop, zIndex) as IWF11Element;
                if (wf11Element != null)
                    wf11Element.Title = element.Attribute(XName.Get("Title")).Value;
            }

            // Lines are linked only after every element exists, because a line's ends may lie on
            // shapes listed after it in the XML.
            for (int i = 0; i < WF11Elements.Count; i++)
            {
                if (((IWF11Element)WF11Elements[i]).WF11Type == WF11ElementType.WF11Line)
                {
                    // The whole element list is searched, so a loaded line may attach to any
                    // loaded shape under its ends.
                    SetWF11LineLinkWF11Element(WF11Elements, WF11Elements[i]);
                }
            }

            // Each CreateWF11Element call focused its element, which would leave the last loaded
            // one selected; clearing here leaves nothing selected.
            SelectedWF11ElementRemoveAll();
        }

        /// <summary>
        /// 简单元素中的图像距离容器的左边距离
        /// </summary>
        public double SimpleShapeLeft
        {
            get
            {
                // Half of the spare width around the palette canvas. For example, a panel 500 wide
                // holding a canvas 440 wide gives 30.
                return (spnlSimpleElementContainer.ActualWidth - cnsSimpleElementContainer.ActualWidth) / 2;
            }
        }

        /// <summary>
        /// 创建WF11流程元素(返回将创建的流程元素交由客户端接着处理)
        /// </summary>
        /// <param name="wf11Type"></param>
        /// <param name="locations"></param>
        /// <returns></returns>
        public UIElement CreateWF11Element(WF11ElementType wf11Type, PointCollection locations)
        {

            // For shapes only locations[0] is read; for a line locations[0] and locations[3] are
            // read, so a line needs at least four points.
            UIElement wf11Element = WF11ElementFactory(wf11Type);

            if (wf11Element != null)
            {
                ((IWF11Element)wf11Element).ZIndex = WF11Elements.Count;
                ((IWF11Element)wf11Element).InitXY();

                // Shapes are placed at one point. Lines are routed between two points and need a
                // different show path on WF11Line.
                if (wf11Type != WF11ElementType.WF11Line)
                {
                    ((IWF11Element)wf11Element).ShowShadow(locations[0], WF11PointType.Excursion, wf11Element);
                    ((IWF11Element)wf11Element).ShowMe(locations[0], wf11Element);
                }
                else
                {
                    // Builds the line's route from the first point to the fourth.
                    PointCollection lineLocations = ((WF11Line)wf11Element).GetPloyline(locations[0], locations[3]);
                    ((WF11Line)wf11Element).ShowShadow(lineLocations);
                    ((WF11Line)wf11Element).ShowMe(lineLocations);

                    // Links run before the line joins WF11Elements. That does no harm, since the
                    // lookup skips lines anyway.
                    SetWF11LineLinkWF11Element(WF11Elements, wf11Element);
                }

                // Adds to the canvas and the list, then focuses the element, so a newly created
                // element becomes the single selection and its panel opens.
                AddWF11Element(wf11Element);
                SetWF11ElementFocus(wf11Element);
            }
            // Returns null for a type the factory does not build; nothing is added in that case.
            return wf11Element;
        }

        /// <summary>
        /// 设置DesignerContainer容器的GridLinesContainer对象
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="stepLength"></param>
        /// <param name="color"></param>
        /// <param name="thickness"></param>
        /// <param name="strokeDashArray"></param>
        private void SetGridLines(double left, double top, double stepLength, Color color, double thickness, DoubleCollection strokeDashArray)
        {
            // One brush shared by all lines of this pass.
            SolidColorBrush brush = new SolidColorBrush();
            brush.Color = color;
            // These are the canvas's set sizes. If either is unset it is NaN, the loop comparisons
            // fail, and no lines are drawn.
            double width = cnsDesignerContainer.Width;
            double height = cnsDesignerContainer.Height;

            double x = left;
            double y = 0;

            Line line;
            // Vertical lines from x = left up to, but not including, width + left. For example,
            // width 800, left 20 and step 40 give x = 20, 60, … 780, which is 20 lines of full
            // height.
            while (x < width + left)
            {
                line = new Line();

                line.X1 = x;
                line.Y1 = y;
                line.X2 = x;
                line.Y2 = y + height;
                line.Stroke = brush;
                line.StrokeThickness = thickness;

                // The dash values are copied into each line's own StrokeDashArray rather than
                // sharing the passed collection between lines.
                line.StrokeDashArray.Clear();
                for (int i = 0; i < strokeDashArray.Count; i++)
                    line.StrokeDashArray.Add(strokeDashArray[i]);

                line.Stretch = Stretch.None;
                this.GridLinesContainer.Children.Add(line);
                x = x + stepLength;
            }

            // Horizontal lines start at x 0 and span the full width, stepping down from top.
            x = 0;
            y = top;

            // Same bound rule as the vertical pass. For example, height 600, top 20 and step 40
            // give y = 20 to 580.
            while (y < height + top)
            {
                line = new Line();

                line.X1 = x;
                line.Y1 = y;
                line.X2 = x + width;
                line.Y2 = y;
                line.Stroke = brush;
                line.Stretch = Stretch.None;

                line.StrokeThickness = thickness;

                line.StrokeDashArray.Clear();
                for (int i = 0; i < strokeDashArray.Count; i++)
                    line.StrokeDashArray.Add(strokeDashArray[i]);

                this.GridLinesContainer.Children.Add(line);
                y = y + stepLength;
            }
        }

        /// <summary>
        /// 初始化简易WF11流程元素
        /// </summary>
        private void InitialSimpleWF11Element()
        {
            // Each palette item gets this container, its own point and cnsDesignerContainer as the
            // surface it creates elements on.
            swf11Start.InitializeMe(this, new Point(1, 5), cnsDesignerContainer, 0, 0);
            swf11Activity.InitializeMe(this, new Point(71, 1), cnsDesignerContainer, 0, 0);
            swf11Condition.InitializeMe(this, new Point(187, 6), cnsDesignerContainer, 0, 0);
            swf11Line.InitializeMe(this, new Point(341, 9), cnsDesignerContainer, 0, 0);
            swf11Finish.InitializeMe(this, new Point(421, 5), cnsDesignerContainer, 0, 0);
        }

        /// <summary>
        /// 重排序Z轴
        /// </summary>
        private void ReorderZindex()
        {
            // Unselected elements get their list index and selected ones index plus count, so
            // every selected element stacks above every unselected one while list order holds
            // inside each group. For example, three elements with only index 1 selected get 0, 4
            // and 2.
            for (int i = 0; i < WF11Elements.Count; i++)
            {
                if (((IWF11Element)WF11Elements[i]).WF11Type == WF11ElementType.WF11Line)
                {
                    if (!SelectedWF11Elements.Contains(WF11Elements[i]))
                        ((IWF11Element)WF11Elements[i]).ZIndex = i;
                    else
                        ((IWF11Element)WF11Elements[i]).ZIndex = WF11Elements.Count + i;
                }
                else
                {
                    if (!SelectedWF11Elements.Contains(WF11Elements[i]))
                    {
                        ((IWF11Element)WF11Elements[i]).ZIndex = i;
                    }
                    else
                    {
                        ((IWF11Element)WF11Elements[i]).ZIndex = WF11Elements.Count + i;
                    }
                }
            }
        }

        /// <summary>
        /// 清空所有的元素
        /// </summary>
        private void CleareContainer()
        {
            // Clipboard, pending lines and selection are cleared before the element list. Clearing
            // the selection unfocuses the elements while they are still tracked.
            CopyedWF11Elements.Clear();
            NeedMoveUnFocusWF11Lines.Clear();
            SelectedWF11ElementRemoveAll();
            WF11Elements.Clear();

            // Removing all children also removes the grid canvas. The field is reset so that
            // SetGridLines, through GridLinesContainer, adds a new one.
            this.cnsDesignerContainer.Children.Clear();
            this._gridLinesContainer = null;
            this.SetGridLines();
        }

        /// <summary>
        /// 加入
        /// </summary>
        /// <param name="wf11Element"></param>
        private void SelectedWF11ElementAdd(UIElement wf11Element)
        {
            // A duplicate add is a no-op. Otherwise the z order is recomputed so the newly
            // selected element rises above the unselected ones before it shows focus.
            if (!SelectedWF11Elements.Contains(wf11Element))
            {
                SelectedWF11Elements.Add(wf11Element);
                ReorderZindex();
                ((IWF11Element)wf11Element).SetFocus();
            }
        }

        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="wf11Element"></param>
        private void SelectedWF11ElementRemove(UIElement wf11Element)
        {
            // Removal leaves the z order as it is; the element keeps its raised ZIndex until the
            // next ReorderZindex.
            if (SelectedWF11Elements.Contains(wf11Element))
            {
                SelectedWF11Elements.Remove(wf11Element);
                ((IWF11Element)wf11Element).SetUnFocus();
            }
        }

        /// <summary>
        /// 移除全部
        /// </summary>
        private void SelectedWF11ElementRemoveAll()
        {
            // Walks backward so RemoveAt does not shift the indexes still to visit. Each element
            // is unfocused before it leaves the list.
            if (SelectedWF11Elements == null || SelectedWF11Elements.Count == 0) return;
            for (int i = SelectedWF11Elements.Count - 1; i >= 0; i--)
            {
                ((IWF11Element)SelectedWF11Elements[i]).SetUnFocus();
                SelectedWF11Elements.RemoveAt(i);
            }
        }

        /// <summary>
        /// 设置WF11元素获得焦点（单选状态）
        /// </summary>
        /// <param name="wf11Element"></param>
        private void SetWF11ElementFocus(UIElement wf11Element)
        {
            // Clear, add, refresh the panel, then focus the control, so arrow, Delete and Ctrl
            // shortcuts reach this control's key handlers.
            SelectedWF11ElementRemoveAll();
            SelectedWF11ElementAdd(wf11Element);
            ShowWF11ElementProperty();
            this.Focus();
        }

        /// <summary>
        /// WF11元素工厂
        /// </summary>
        /// <param name="wf11Type"></param>
        /// <returns></returns>
        private UIElement WF11ElementFactory(WF11ElementType wf11Type)
        {
            // Every element starts at 0,0 and receives the canvas size. Callers position it
            // afterwards or, for the no-position overload, leave it there.
            UIElement wf11Element = null;
            double left = 0;
            double top = 0;
            switch (wf11Type)
            {
                case WF11ElementType.WF11Start:
                    wf11Element = new WF11Start(left, top, cnsDesignerContainer.Width, cnsDesignerContainer.Height);
                    break;
                case WF11ElementType.WF11Activity:
                    wf11Element = new WF11Activity(left, top, cnsDesignerContainer.Width, cnsDesignerContainer.Height);
                    ((WF11Activity)wf11Element).Title = WF11Activity.ActivityName + GetActivieyIdentityNo();
                    break;
                case WF11ElementType.WF11Condition:
                    wf11Element = new WF11Condition(left, top, cnsDesignerContainer.Width, cnsDesignerContainer.Height);
                    ((WF11Condition)wf11Element).Title = WF11Condition.ConditonName + GetConditionIdentityNo();
                    break;
                case WF11ElementType.WF11Line:
                    wf11Element = new WF11Line(left, top, cnsDesignerContainer.Width, cnsDesignerContainer.Height);
                    break;
                case WF11ElementType.WF11Finish:
                    wf11Element = new WF11Finish(left, top, cnsDesignerContainer.Width, cnsDesignerContainer.Height);
                    break;
            }
            // Null for any type not covered by the switch.
            return wf11Element;
        }

        /// <summary>
        /// 创建WF11流程元素
        /// </summary>
        /// <param name="wf11Type">创建流程元素的类型</param>
        /// <returns></returns>
        private UIElement CreateWF11Element(WF11ElementType wf11Type)
        {

            // Unlike the other overloads, this one neither calls InitXY nor shows the element at a
            // position; it only adds and focuses it.
            UIElement wf11Element = WF11ElementFactory(wf11Type);

            if (wf11Element != null)
            {
                ((IWF11Element)wf11Element).ZIndex = WF11Elements.Count;
                AddWF11Element(wf11Element);
                SetWF11ElementFocus(wf11Element);
            }
            return wf11Element;
        }

        /// <summary>
        /// 创建WF11流程元素（加载XML字符串）
        /// </summary>
        /// <param name="wf11Type">创建流程元素的类型</param>
        /// <param name="strLeft">创建流程元素的左侧位置</param>
        /// <param name="strTop">创建流程元素的上部位置</param>
        /// <returns></returns>
        private UIElement CreateWF11Element(WF11ElementType wf11Type, string strLeft, string strTop, int zIndex)
        {

            // Used by LoadFromXmlString. Positions arrive as text because they are read straight
            // from XML attributes.
            UIElement wf11Element = WF11ElementFactory(wf11Type);
            Point p = new Point();
            double value = 0;

            if (wf11Element != null)
            {
                ((IWF11Element)wf11Element).ZIndex = zIndex;
                ((IWF11Element)wf11Element).InitXY();
                if (wf11Type != WF11ElementType.WF11Line)
                {
                    // An unparseable coordinate becomes 0, since TryParse writes 0 on failure.
                    double.TryParse(strLeft, out value);
                    p.X = value;
                    double.TryParse(strTop, out value);
                    p.Y = value;
                    ((IWF11Element)wf11Element).ShowShadow(p, WF11PointType.Excursion, wf11Element);
                    ((IWF11Element)wf11Element).ShowMe(p, wf11Element);
                }
                else
                {
                    // Lines store their points as comma-separated lists, X values in Left and Y
                    // values in Top, paired by index. For example, Left "10,50,50" and Top
                    // "20,20,80" give (10,20), (50,20), (50,80).
                    string[] strLefts = strLeft.Split(',');
                    string[] strTops = strTop.Split(',');
                    PointCollection newPointCollection = new PointCollection();
                    // The count follows the Left list, so Top must hold at least as many values,
                    // because strTops is indexed by the same i.
                    for (int i = 0; i < strLefts.Length; i++)
                    {
                        double.TryParse(strLefts[i], out value);
                        p.X = value;
                        double.TryParse(strTops[i], out value);
                        p.Y = value;
                        // Point is a struct, so Add stores a copy and reusing p on the next pass
                        // does not change points already added.
                        newPointCollection.Add(p);
                    }

                    ((WF11Line)wf11Element).ShowShadow(newPointCollection);
                    ((WF11Line)wf11Element).ShowMe(newPointCollection);
                }

                // Each loaded element is focused in turn; LoadFromXmlString clears that selection
                // once all are loaded.
                AddWF11Element(wf11Element);
                SetWF11ElementFocus(wf11Element);
            }
            return wf11Element;
        }

        /// <summary>
        /// 所有活动元素的标识号
        /// </summary>
        /// <returns></returns>
        private int GetActivieyIdentityNo()
        {
            // Collects the numbers already used by activity titles that contain ActivityName. The
            // suffix is read from position ActivityName.Length. For example, a title made of
            // ActivityName followed by "12" contributes 12.
            int identityNo = 0;

            List<int> identityNos = new List<int>();

            for (int i = 0; i < this.WF11Elements.Count; i++)
            {
                if (((IWF11Element)WF11Elements[i]).WF11Type == WF11ElementType.WF11Activity)
                {
                    if (((IWF11Element)WF11Elements[i]).Title.IndexOf(WF11Activity.ActivityName) != -1)
                    {
                        // TryParse writes 0 for a non-numeric suffix, so such a title contributes
                        // nothing.
                        Int32.TryParse(((IWF11Element)WF11Elements[i]).Title.Substring(WF11Activity.ActivityName.Length), out identityNo);
                        // Zero doubles as the "no number" marker, so a title numbered 0 is not
                        // collected either.
                        if (identityNo != 0)
                            identityNos.Add(identityNo);
                    }
                }
            }

            // The next number is chosen by DesignerUtils.GetIdentityNo from the collected list,
            // which may be empty.
            return DesignerUtils.GetIdentityNo(identityNos);
        }

        /// <summary>
        /// 所有条件元素的标识号
        /// </summary>
        /// <returns></returns>
        private int GetConditionIdentityNo()
        {
            // Same scheme as GetActivieyIdentityNo, applied to condition titles and the
            // ConditonName prefix.
            int identityNo = 0;

            List<int> identityNos = new List<int>();

            for (int i = 0; i < this.WF11Elements.Count; i++)
            {
                if (((IWF11Element)WF11Elements[i]).WF11Type == WF11ElementType.WF11Condition)
                {
                    if (((IWF11Element)WF11Elements[i]).Title.IndexOf(WF11Condition.ConditonName) != -1)
                    {
                        Int32.TryParse(((IWF11Element)WF11Elements[i]).Title.Substring(WF11Condition.ConditonName.Length), out identityNo);
                        if (identityNo != 0)
                            identityNos.Add(identityNo);
                    }
                }
            }

            // The next condition number comes from the same helper as for activities.
            return DesignerUtils.GetIdentityNo(identityNos);
        }

        /// <summary>
        /// 添加WF11元素
        /// </summary>
        /// <param name="wf11Element"></param>
        private void AddWF11Element(UIElement wf11Element)
        {
            // Both checks make the call idempotent. Container is set only when the element is
            // first placed on the canvas.
            if (!this.cnsDesignerContainer.Children.Contains(wf11Element))
            {
                cnsDesignerContainer.Children.Add(wf11Element);
                ((IWF11Element)wf11Element).Container = this;
            }
            if (!WF11Elements.Contains(wf11Element))
                WF11Elements.Add(wf11Element);
        }

        /// <summary>
        /// 移动处于解除焦点状态下的流线(Shadow)
        /// </summary>
        private void MoveUnFocusWF11LinesShadow()
        {
            // For each waiting line, reads the shadow hotspot of both attached shapes at the
            // stored hotspot keys and redraws the line's shadow between them. Both ends must be
            // attached, since they are cast and used without null checks.
            Point pBegin, pEnd;
            for (int i = 0; i < NeedMoveUnFocusWF11Lines.Count; i++)
            {
                pBegin = ((IWF11Element)((WF11Line)NeedMoveUnFocusWF11Lines[i]).BeginWF11Element).GetShadowHotspot(((WF11Line)NeedMoveUnFocusWF11Lines[i]).BeginWF11ElementHotspot);
                pEnd = ((IWF11Element)((WF11Line)NeedMoveUnFocusWF11Lines[i]).EndWF11Element).GetShadowHotspot(((WF11Line)NeedMoveUnFocusWF11Lines[i]).EndWF11ElementHotspot);
                ((WF11Line)NeedMoveUnFocusWF11Lines[i]).ShowShadow(pBegin, pEnd);
            }
        }

        /// <summary>
        /// 移动处于解除焦点状态下的流线
        /// </summary>
        private void MoveUnFocusWF11Lines()
        {
            // Committed counterpart of MoveUnFocusWF11LinesShadow: uses the shapes' real hotspots
            // and ShowMe, so lines land where the shapes now are.
            Point pBegin, pEnd;
            for (int i = 0; i < NeedMoveUnFocusWF11Lines.Count; i++)
            {
                pBegin = ((IWF11Element)((WF11Line)NeedMoveUnFocusWF11Lines[i]).BeginWF11Element).GetHotspot(((WF11Line)NeedMoveUnFocusWF11Lines[i]).BeginWF11ElementHotspot);
                pEnd = ((IWF11Element)((WF11Line)NeedMoveUnFocusWF11Lines[i]).EndWF11Element).GetHotspot(((WF11Line)NeedMoveUnFocusWF11Lines[i]).EndWF11ElementHotspot);
                ((WF11Line)NeedMoveUnFocusWF11Lines[i]).ShowMe(pBegin, pEnd);
            }
        }

        /// <summary>
        /// 添加已复制的对象
        /// </summary>
        /// <param name="wf11Element"></param>
        private void CopyedWF11ElementAdd(UIElement wf11Element)
        {
            // Duplicates are ignored.
            if (!CopyedWF11Elements.Contains(wf11Element))
            {
                CopyedWF11Elements.Add(wf11Element);
            }
        }

        /// <summary>
        /// 步长长度
        /// </summary>
        private int MoveStepLenght
        {
            // Ctrl held makes each arrow press step 5 units, otherwise 1. Combined with
            // CtrlKeyIsPress, Ctrl+Shift steps 1.
            get
            {
                if (CtrlKeyIsPress)
                    return 5;
                else
                    return 1;
            }
        }


        /// <summary>
        /// 左边移动Shadow
        /// </summary>
        private void MoveShadowLeft()
        {
            // Negative x moves left, negative y moves up in canvas coordinates.
            MoveShadow(-MoveStepLenght, 0);
        }

        /// <summary>
        /// 上边移动Shadow
        /// </summary>
        private void MoveShadowUp()
        {
            MoveShadow(0, -MoveStepLenght);
        }

        /// <summary>
        /// 右边移动Shadow
        /// </summary>
        private void MoveShadowRight()
        {
            MoveShadow(MoveStepLenght, 0);
        }

        /// <summary>
        /// 下边移动Shadow
        /// </summary>
        private void MoveShadowDown()
        {
            MoveShadow(0, MoveStepLenght);
        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void MoveShadow(double x, double y)
        {
            // The whole selection moves only if every element would stay in bounds, so one blocked
            // element stops the others too and the group keeps its shape.
            if (!CheckMove  (x,y)) return;

            for (int i = 0; i < SelectedWF11Elements.Count; i++)
            {
                ((IWF11Element)SelectedWF11Elements[i]).MoveShadow(x, y);
            }
            // Lines attached to moved shapes but not selected follow the shadows.
            MoveUnFocusWF11LinesShadow();
        }

        /// <summary>
        /// 检查对象是否超出容器范围
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private bool CheckMove(double x, double y)
        {
            // Starts true, so an empty selection passes. Each element's shadow point is offset and
            // tested. For example, a shadow at (2,10) with x = -5 tests (-3,10), and the loop
            // stops at the first failure.
            bool _checkResult = true;
            Point _point;
            for (int i = 0; i < SelectedWF11Elements.Count; i++)
            {
                _point = ((IWF11Element)SelectedWF11Elements[i]).GetShadow();
                _point.X += x;
                _point.Y += y;
                ((IWF11Element)SelectedWF11Elements[i]).InitXY();
                _checkResult = ((IWF11Element)SelectedWF11Elements[i]).CheckPoint(_point);
                if (!_checkResult)
                {
                        break;
                }
            }
            return _checkResult;
        }

        /// <summary>
        /// 移动
        /// </summary>
        private void Move()
        {
            // Commits every selected element from its shadow to its real place, then redraws the
            // waiting lines.
            for (int i = 0; i < SelectedWF11Elements.Count; i++)
            {
                ((IWF11Element)SelectedWF11Elements[i]).Move();
            }
            MoveUnFocusWF11Lines();
            // Cleared so the next move starts with no pending lines.
            NeedMoveUnFocusWF11Lines.Clear();
        }

        /// <summary>
        /// 选中区域内的流程元素
        /// </summary>
        /// <param name="point"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void GetInsideWF11Element(Point point, double width, double height)
        {
            // Adds to the existing selection rather than replacing it. Each hit goes through
            // SelectedWF11ElementAdd, so the z order is recomputed per hit.
            for (int i = 0; i < WF11Elements.Count; i++)
            {
                if (((IWF11Element)WF11Elements[i]).IsInside(point, width, height))
                    SelectedWF11ElementAdd(WF11Elements[i]);
            }
        }

        /// <summary>
        /// 删除所选中的流程元素
        /// </summary>
        private void DeleteSelectedWF11Elements()
        {
            // Walks backward so RemoveAt(i) at the end of each pass stays valid for the indexes
            // still to visit.
            if (SelectedWF11Elements == null || SelectedWF11Elements.Count == 0) return;
            for (int i = SelectedWF11Elements.Count - 1; i >= 0; i--)
            {

                //将活动或条件上连接的流线删除
                if (((IWF11Element)SelectedWF11Elements[i]).WF11Type != WF11ElementType.WF11Line)
                {
                    // For a shape, each attached line drops its reference to the shape but stays
                    // on the canvas. The shape's own line lists are not emptied here.
                    for (int j = 0; j < ((IWF11Element)SelectedWF11Elements[i]).BeginWF11Lines.Count; j++)
                    {
                        ((WF11Line)((IWF11Element)SelectedWF11Elements[i]).BeginWF11Lines[j]).BeginWF11Element = null;
                    }
                    for (int j = 0; j < ((IWF11Element)SelectedWF11Elements[i]).EndWF11Lines.Count; j++)
                    {
                        ((WF11Line)((IWF11Element)SelectedWF11Elements[i]).EndWF11Lines[j]).EndWF11Element = null;
                    }
                }
                else
                {
                    // For a line, it unregisters from each attached shape before clearing its end,
                    // so shapes stop listing a deleted line.
                    if (((WF11Line)SelectedWF11Elements[i]).BeginWF11Element != null)
                    {
                        ((IWF11Element)((WF11Line)SelectedWF11Elements[i]).BeginWF11Element).BeginWF11LinesRemove(SelectedWF11Elements[i]);
                        ((WF11Line)SelectedWF11Elements[i]).BeginWF11Element = null;
                    }

                    if (((WF11Line)SelectedWF11Elements[i]).EndWF11Element != null)
                    {
                        ((IWF11Element)((WF11Line)SelectedWF11Elements[i]).EndWF11Element).EndWF11LinesRemove(SelectedWF11Elements[i]);
                        ((WF11Line)SelectedWF11Elements[i]).EndWF11Element = null;
                    }
                }

                //删除元素
                this.cnsDesignerContainer.Children.Remove(SelectedWF11Elements[i]);
                // Removed from the canvas, the element list and the selection, in that order.
                WF11Elements.Remove(SelectedWF11Elements[i]);
                SelectedWF11Elements.RemoveAt(i);
            }
            // Emptied so a later paste cannot clone deleted elements.
            CopyedWF11Elements.Clear();
            // The selection is now empty, so the workflow-level panel is shown.
            ShowWF11ElementProperty();
        }

        /// <summary>
        /// 选择全部WF11Element
        /// </summary>
        private void SelectAllWF11Element()
        {
            // Each add recomputes the z order. Elements already selected are skipped by the
            // duplicate check.
            for (int i = 0; i < WF11Elements.Count; i++)
            {
                SelectedWF11ElementAdd(WF11Elements[i]);
            }

        }

        /// <summary>
        /// 复制已选中的流程元素
        /// </summary>
        private void CopySelectedWF11Elements()
        {
            // Copies references only. The elements are cloned when Ctrl+V pastes them.
            CopyedWF11Elements.Clear();
            for (int i = 0; i < SelectedWF11Elements.Count; i++)
            {
                CopyedWF11Elements.Add(SelectedWF11Elements[i]);
            }
        }

        /// <summary>
        /// 粘贴已复制的WF11Element
        /// </summary>
        private void PlasterCopyedWF11Elements()
        {
            // The pasted clones become the new selection, so the old selection is dropped first.
            SelectedWF11ElementRemoveAll();
            for (int i = 0; i < CopyedWF11Elements.Count; i++)
            {
                // Each clone is stacked on top and selected as it is added.
                UIElement cloneWF11Element = ((IWF11Element)CopyedWF11Elements[i]).Clone();
                ((IWF11Element)cloneWF11Element).ZIndex = WF11Elements.Count;
                AddWF11Element(cloneWF11Element);
                SelectedWF11ElementAdd(cloneWF11Element);
            }

            // The clipboard is replaced by the clones, so pasting again clones the clones rather
            // than the first originals.
            CopyedWF11Elements.Clear();

            for (int i = 0; i < SelectedWF11Elements.Count; i++)
            {
                CopyedWF11Elements.Add(SelectedWF11Elements[i]);
            }

            // Lines are relinked against the clones only. A pasted line attaches to a pasted shape
            // under its ends, never to the originals, and stays unattached when none is there.
            for (int i = 0; i < CopyedWF11Elements.Count; i++)
            {
                if (((IWF11Element)CopyedWF11Elements[i]).WF11Type == WF11ElementType.WF11Line)
                {
                    SetWF11LineLinkWF11Element(CopyedWF11Elements, CopyedWF11Elements[i]);
                }
            }

            // Raises the pasted selection above every unselected element.
            ReorderZindex();
            // The property panel follows the selection, which now holds the clones.
            ShowWF11ElementProperty();
        }

        /// <summary>
        /// 设置流线连接的流程元素
        /// </summary>
        /// <param name="wf11Elements"></param>
        /// <param name="wf11Line"></param>
        private void SetWF11LineLinkWF11Element(List<UIElement> wf11Elements, UIElement wf11Line)
        {
            // Non-lines are ignored. Each end is looked up in the given list; on a hit the nearest
            // hotspot to the end point is stored and the line registers with that shape. If
            // registration returns false, the end is left unattached.
            if (((IWF11Element)wf11Line).WF11Type != WF11ElementType.WF11Line) return;

            ((WF11Line)wf11Line).wf11Shape.BeginWF11Element = GetWF11ElementByPoint(wf11Elements, ((WF11Line)wf11Line).GetBegin());
            if (((WF11Line)wf11Line).wf11Shape.BeginWF11Element != null)
            {
                ((WF11Line)wf11Line).wf11Shape.BeginWF11ElementHotspot = ((IWF11Element)((WF11Line)wf11Line).wf11Shape.BeginWF11Element).GetNearHotspot(((WF11Line)wf11Line).GetBegin());
                if (!((IWF11Element)((WF11Line)wf11Line).wf11Shape.BeginWF11Element).BeginWF11LinesAdd(((WF11Line)wf11Line).wf11Shape.WF11Line))
                    ((WF11Line)wf11Line).wf11Shape.BeginWF11Element = null;
            }

            // Writes to the debug trace only. This lookup searches the full element list, not
            // wf11Elements, and has no effect on the link.
            System.Diagnostics.Debug.WriteLine(this.GetWF11ElementByPoint(((WF11Line)wf11Line).GetEnd()));

            ((WF11Line)wf11Line).wf11Shape.EndWF11Element = GetWF11ElementByPoint(wf11Elements, ((WF11Line)wf11Line).GetEnd());
            System.Diagnostics.Debug.WriteLine(((WF11Line)wf11Line).wf11Shape.EndWF11Element);
            if (((WF11Line)wf11Line).wf11Shape.EndWF11Element != null)
            {
                ((WF11Line)wf11Line).wf11Shape.EndWF11ElementHotspot = ((IWF11Element)((WF11Line)wf11Line).wf11Shape.EndWF11Element).GetNearHotspot(((WF11Line)wf11Line).GetEnd());
                if (!((IWF11Element)((WF11Line)wf11Line).wf11Shape.EndWF11Element).EndWF11LinesAdd(((WF11Line)wf11Line).wf11Shape.WF11Line))
                    ((WF11Line)wf11Line).wf11Shape.EndWF11Element = null;
            }
        }

        /// <summary>
        /// 根据坐标点取出某WF11Element
        /// </summary>
        /// <param name="wf11Elements"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private UIElement GetWF11ElementByPoint(List<UIElement> wf11Elements, Point point)
        {
            // Same lookup as the public overload, but over the list passed in, so paste can
            // restrict links to the clones.
            for (int i = 0; i < wf11Elements.Count; i++)
            {
                switch (((IWF11Element)wf11Elements[i]).WF11Type)
                {
                    case WF11ElementType.WF11Start:
                        if (((IWF11Element)wf11Elements[i]).PointIsInside(point))
                            return wf11Elements[i];
                        break;
                    case WF11ElementType.WF11Activity:
                    case WF11ElementType.WF11Condition:
                        if (((IWF11Element)wf11Elements[i]).PointIsInside(point))
                            return wf11Elements[i];
                        break;
                    case WF11ElementType.WF11Finish:
                        if (((IWF11Element)wf11Elements[i]).PointIsInside(point))
                            return wf11Elements[i];
                        break;
                }
            }
            // No shape in this list at the point.
            return null;
        }

        /// <summary>
        /// 关闭所有WF11元素属性编辑状态
        /// </summary>
        private void CloseWF11Property()
        {
            // Hides the workflow grid and every element panel, so the caller only has to show the
            // one it wants.
            this.grdWorkflowProperty.Visibility = Visibility.Collapsed;
            this.wf11StartProperty.Visibility = Visibility.Collapsed;
            this.wf11ActivityProperty.Visibility = Visibility.Collapsed;
            this.wf11ConditionProperty.Visibility = Visibility.Collapsed;
            this.wf11LineProperty.Visibility = Visibility.Collapsed;
            this.wf11FinishProperty.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示流程名称
        /// </summary>
        private void ShowWF11ElementName(UIElement wf11Element)
        {
            // Null gives "Workflow11:" plus the flow name. Otherwise the enum name and the title
            // are shown, for example "WF11Activity:" followed by the activity's title.
            if (wf11Element == null)
                this.txtbWF11ElementName.Text = string.Format("Workflow11:{0}", this.txtWF11Name.Text);
            else
                this.txtbWF11ElementName.Text = string.Format("{0}:{1}", ((IWF11Element)wf11Element).WF11Type, ((IWF11Element)wf11Element).Title);
        }

        /// <summary>
        /// 显示流程元素属性
        /// </summary>
        private void ShowWF11ElementProperty()
        {
            // Zero selected shows the workflow panel, one shows the panel matching its type, and
            // two or more leave every panel hidden. In that last case the name line keeps its
            // previous text, since the method returns before updating it.
            CloseWF11Property();
            if (SelectedWF11Elements.Count == 0)
            {
                this.grdWorkflowProperty.Visibility = System.Windows.Visibility.Visible;
                ShowWF11ElementName(null);
            }
            if (SelectedWF11Elements.Count != 1) return;

            // With exactly one selected, the panel for its type is shown and filled from that
            // element.
            UIElement wf11Element = SelectedWF11Elements[0];
            switch (((IWF11Element)wf11Element).WF11Type)
            {
                case WF11ElementType.WF11Start:
                    this.wf11StartProperty.Visibility = Visibility.Visible;
                    this.wf11StartProperty.ShowProperty(wf11Element);

                    break;
                case WF11ElementType.WF11Activity:
                    this.wf11ActivityProperty.Visibility = Visibility.Visible;
                    this.wf11ActivityProperty.ShowProperty(wf11Element);

                    break;
                case WF11ElementType.WF11Condition:
                    this.wf11ConditionProperty.Visibility = Visibility.Visible;
                    this.wf11ConditionProperty.ShowProperty(wf11Element);
                    break;
                case WF11ElementType.WF11Line:
                    this.wf11LineProperty.Visibility = Visibility.Visible;
                    this.wf11LineProperty.ShowProperty(wf11Element);
                    break;
                case WF11ElementType.WF11Finish:
                    this.wf11FinishProperty.Visibility = Visibility.Visible;
                    this.wf11FinishProperty.ShowProperty(wf11Element);
                    break;
            }

            // The name line follows the single selected element.
            ShowWF11ElementName(wf11Element);
        }

        /// <summary>
        /// 导出Xml字符串
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportXml_Click(object sender, RoutedEventArgs e)
        {
            // The cover is shown first, then the dialog opens on top of it.
            ShowContainerCover();
            txtXml.Text = this.ToXmlString();
            // The side text box gets a single-line copy, with line breaks removed.
            txtWF11ExportXml.Text = txtXml.Text.Replace(Environment.NewLine,string.Empty);
            // The same XML dialog serves export and import; hiding btnImport makes it an export
            // view.
            btnImport.Visibility = Visibility.Collapsed;
            XmlContainer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 导入Xml字符串
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImportXml_Click(object sender, RoutedEventArgs e)
        {
            // Import opens the dialog with empty text for the user to paste XML into.
            ShowContainerCover();
            txtXml.Text = string.Empty;
            btnImport.Visibility = Visibility.Visible;
            XmlContainer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Set when the press lands on something other than the bare canvas; mouse move then drags
        /// the selection.
        /// </summary>
        private bool trackingPointMouseMove = false;
        /// <summary>
        /// True after a position change where every selected element passed CheckPoint at the new
        /// point. Mouse up commits only when it is still true.
        /// </summary>
        private bool pointHadActualMove = false;
        /// <summary>
        /// Set when the press lands on the bare canvas; mouse move then grows the selection
        /// rectangle.
        /// </summary>
        private bool startSelectArea = false;
        /// <summary>
        /// 鼠标左键按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DesignerContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Flags from an earlier press are reset before this one is classified.
            pointHadActualMove = false;
            trackingPointMouseMove = false;

            mousePosition = e.GetPosition(cnsDesignerContainer);
            // Both points start equal, so a release without any move counts as a click.
            originalPosition = e.GetPosition(cnsDesignerContainer);

            FrameworkElement feSource = e.OriginalSource as FrameworkElement;

            // A source that is not a FrameworkElement is ignored, and the mouse is not captured.
            if (feSource == null) return;

            // The check compares names. A press on anything other than the designer canvas itself
            // starts a drag of the current selection, and each selected element receives the press
            // point through SetXY.
            if (feSource.Name != cnsDesignerContainer.Name)
            {
                for (int i = 0; i < SelectedWF11Elements.Count; i++)
                {
                    ((IWF11Element)SelectedWF11Elements[i]).SetXY(mousePosition);
                }
                feSource.Cursor = Cursors.Hand;
                trackingPointMouseMove = true;
            }
            else
            {
                // A press on the bare canvas clears the selection and arms the drag-select. Focus
                // lets the keys work afterwards.
                SelectedWF11ElementRemoveAll();
                startSelectArea = true;
                this.Focus();
            }
            // Capture keeps move and up events arriving at the source even when the pointer leaves
            // it.
            feSource.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DesignerContainer_MouseMove(object sender, MouseEventArgs e)
        {
            if (trackingPointMouseMove)
            {
                // Only a changed position counts, so jitter-free presses do not mark a move.
                if (mousePosition != e.GetPosition(cnsDesignerContainer))
                {
                    mousePosition = e.GetPosition(cnsDesignerContainer);
                    pointHadActualMove = true;
                    // Each selected shadow follows the mouse. If any element fails CheckPoint at
                    // this point, pointHadActualMove drops back to false.
                    // MoveUnFocusWF11LinesShadow runs once per selected element.
                    for (int i = 0; i < SelectedWF11Elements.Count; i++)
                    {
                        ((IWF11Element)SelectedWF11Elements[i]).ShowShadow(mousePosition, WF11PointType.Excursion, this);
                        MoveUnFocusWF11LinesShadow();

                        if (!((IWF11Element)SelectedWF11Elements[i]).CheckPoint(mousePosition))
                            pointHadActualMove = false;
                    }
                }

            }
            else if (startSelectArea)
            {
                mousePosition = e.GetPosition(cnsDesignerContainer);
                // The rectangle is created on the first move, so a click with no move creates none
                // and IsMouseSelecting stays false.
                if (_selectArea == null)
                {
                    _selectArea = new Rectangle();
                    SolidColorBrush brush = new SolidColorBrush();
                    brush.Color = Color.FromArgb(255, 234, 213, 2);
                    _selectArea.Fill = brush;
                    _selectArea.Opacity = 0.2;
                    brush = new SolidColorBrush();
                    brush.Color = Colors.Black;
                    _selectArea.Stroke = brush;
                    _selectArea.StrokeMiterLimit = 2;

                    this.cnsDesignerContainer.Children.Add(_selectArea);
                }

                // The top-left corner takes the smaller coordinate on each axis. For example, a
                // press at (100,80) with the mouse at (60,120) gives left 60, top 80, width 40 and
                // height 40.
                if (mousePosition.X >= originalPosition.X)
                {
                    if (mousePosition.Y >= originalPosition.Y)
                    {
                        _selectArea.SetValue(Canvas.TopProperty, originalPosition.Y);
                        _selectArea.SetValue(Canvas.LeftProperty, originalPosition.X);
                    }
                    else
                    {
                        _selectArea.SetValue(Canvas.TopProperty, mousePosition.Y);
                        _selectArea.SetValue(Canvas.LeftProperty, originalPosition.X);
                    }
                }
                else
                {
                    if (mousePosition.Y >= originalPosition.Y)
                    {
                        _selectArea.SetValue(Canvas.TopProperty, originalPosition.Y);
                        _selectArea.SetValue(Canvas.LeftProperty, mousePosition.X);
                    }
                    else
                    {
                        _selectArea.SetValue(Canvas.TopProperty, mousePosition.Y);
                        _selectArea.SetValue(Canvas.LeftProperty, mousePosition.X);
                    }
                }

                _selectArea.Width = Math.Abs(mousePosition.X - originalPosition.X);
                _selectArea.Height = Math.Abs(mousePosition.Y - originalPosition.Y);
            }
        }

        /// <summary>
        /// 鼠标弹起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DesignerContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Capture is released and the cursor reset on whatever the release landed on.
            FrameworkElement feSource = e.OriginalSource as FrameworkElement;

            if (feSource != null)
            {
                feSource.Cursor = Cursors.Arrow;
                feSource.ReleaseMouseCapture();
            }

            if (trackingPointMouseMove)
            {
                // The drag ended at a valid point: each selected element is shown at the final
                // mouse point and the waiting lines are redrawn.
                if (pointHadActualMove)
                {
                    for (int i = 0; i < SelectedWF11Elements.Count; i++)
                    {
                        ((IWF11Element)SelectedWF11Elements[i]).ShowMe(mousePosition, this);
                    }
                    MoveUnFocusWF11Lines();
                    pointHadActualMove = false;
                }
                else
                {
                    // The drag moved but its last point failed CheckPoint: the shadows snap back
                    // to where each element now is and the lines are redrawn. A plain click leaves
                    // both points equal and skips this.
                    if (mousePosition != originalPosition)
                    {
                        for (int i = 0; i < SelectedWF11Elements.Count; i++)
                        {
                            Point p = ((IWF11Element)SelectedWF11Elements[i]).GetMe();
                            ((IWF11Element)SelectedWF11Elements[i]).ShowShadow(p, WF11PointType.Precision, this);
                        }
                        MoveUnFocusWF11Lines();
                    }
                }
                // Cleared on every drag release, committed or not.
                NeedMoveUnFocusWF11Lines.Clear();
                trackingPointMouseMove = false;

            }
            else if (startSelectArea)
            {
                if (_selectArea != null)
                {

                    // The rectangle's canvas position and size define the area to test.
                    Point p = new Point(Canvas.GetLeft(_selectArea), Canvas.GetTop(_selectArea));

                    // Hits are added to the selection, which was cleared on button down.
                    GetInsideWF11Element(p, _selectArea.Width, _selectArea.Height);

                    // Removed from the canvas and the field nulled, so IsMouseSelecting reads
                    // false again.
                    this.cnsDesignerContainer.Children.Remove(_selectArea);
                    _selectArea = null;
                }
                startSelectArea = false;
            }

            // Runs on every release, so the panel matches whatever selection the click or drag
            // produced.
            ShowWF11ElementProperty();
            e.Handled = true;
        }


        /// <summary>
        /// 消息关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCloseMessageButton_Click(object sender, RoutedEventArgs e)
        {
            // Hides the message box; its text stays until ShowMessage replaces it.
            MessageBody.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 当按键被按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed into a text box are the box's own and are no canvas commands.
            if (e.OriginalSource is TextBox) return;
            // Arrow keys only move shadows here, repeating while held, and the commit happens on
            // key up. Ctrl+A selects all and Ctrl+C copies.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Left:
                    MoveShadowLeft(); break;
                case System.Windows.Input.Key.Up:
                    MoveShadowUp(); break;
                case System.Windows.Input.Key.Right:
                    MoveShadowRight(); break;
                case System.Windows.Input.Key.Down:
                    MoveShadowDown(); break;
                case System.Windows.Input.Key.A:
                    // The break sits outside the if, so A without Ctrl simply ends the case.
                    if (CtrlKeyIsPress)
                        SelectAllWF11Element(); break;
                case System.Windows.Input.Key.C:
                    if (CtrlKeyIsPress)
                        CopySelectedWF11Elements(); break;
                case System.Windows.Input.Key.B:
                    // B has no action.
                    break;
            }
        }

        /// <summary>
        /// 当按键被松开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is TextBox) return;
            // Delete acts on release, and the release of an arrow commits the shadow offset built
            // up by repeated key downs.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Delete:   //delete键

                    DeleteSelectedWF11Elements();

                    break;
                case System.Windows.Input.Key.Left:
                case System.Windows.Input.Key.Up:
                case System.Windows.Input.Key.Right:
                case System.Windows.Input.Key.Down:

                    // Commits every selected element and redraws the lines attached to them.
                    Move();
                    break;
                case System.Windows.Input.Key.V:
                    // Paste runs on V's release only while Ctrl is still held.
                    if (CtrlKeyIsPress)
                        PlasterCopyedWF11Elements(); break;
                case System.Windows.Input.Key.Insert:
                    // Insert has no action.
                    break;
            }

        }
        #region 图层

        /// <summary>
        /// 关闭容器遮罩
        /// </summary>
        private void CloseContainerCover()
        {
            // The cover is collapsed only after the fade-out finishes, so it stays over the
            // designer during the animation. The handler of an earlier close is removed first, so
            // it runs once.
            sbContainerCoverClose.Completed -= new EventHandler(sbContainerCoverClose_Completed);
            sbContainerCoverClose.Completed += new EventHandler(sbContainerCoverClose_Completed);
            sbContainerCoverClose.Begin();
        }

        /// <summary>
        /// 遮罩关闭动画完成后隐藏遮罩
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sbContainerCoverClose_Completed(object sender, EventArgs e)
        {
            // Runs when the fade-out storyboard ends, so the cover disappears only after the
            // animation.
            this.canContainerCover.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示canContainerCover
        /// </summary>
        private void ShowContainerCover()
        {
            // Made visible before the storyboard starts, so the fade-in is seen.
            this.canContainerCover.Visibility = Visibility.Visible;
            sbContainerCoverDisplay.Begin();
        }

        #endregion        

        /// <summary>
        /// 关闭导出文档按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCloseXmlContainer_Click(object sender, RoutedEventArgs e)
        {
            // Hides the dialog first, then fades out the cover behind it.
            this.XmlContainer.Visibility = Visibility.Collapsed;
            CloseContainerCover();
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // The canvas is cleared before loading so imported elements do not mix with existing
            // ones. Empty text leaves the current flow, as LoadFromXmlString does.
            if (!string.IsNullOrEmpty(txtXml.Text))
                CleareContainer();
            this.XmlContainer.Visibility = Visibility.Collapsed;
            // The loaded root's Name and UniqueID replace the designer's own in the text boxes and
            // the ID.
            LoadFromXmlString(txtXml.Text);
            // The side text box keeps a single-line copy of the imported XML.
            txtWF11ImportXml.Text = txtXml.Text.Replace(Environment.NewLine, string.Empty);
            CloseContainerCover();
            // The load leaves nothing selected, so this shows the workflow panel with the imported
            // name.
            ShowWF11ElementProperty();
        }
    }
}
