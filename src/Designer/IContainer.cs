/*
 * Contract a designer canvas fulfils for the elements placed on it. It exposes every element, the
 * current selection, a copy buffer and a list of connectors queued for moving. It also finds an
 * element by point, creates one from a type and points, and draws grid lines. It shows messages
 * and saves and loads the diagram as XML.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Workflow11.Designer.Elements;
using Workflow11.Designer.ElementShape;
using Workflow11.Designer.Utils;

namespace Workflow11.Designer.Designer
{
    /// <summary>
    /// 容器接口
    /// </summary>
    public interface IContainer
    {
        #region 对象属性

        string UniqueID { get; set; }
        List<UIElement> WF11Elements { get; }
        List<UIElement> SelectedWF11Elements { get;}
        List<UIElement> NeedMoveUnFocusWF11Lines { get; }
        List<UIElement> CopyedWF11Elements { get; }
        List<UIElement> GetWF11Activitys();

        #endregion

        #region 对象方法

        /// <summary>
        /// Elements call this while redrawing their connectors during a move, for lines whose two
        /// ends are both attached but are not all focused.
        /// </summary>
        void NeedMoveUnFocusWF11LineAdd(UIElement wf11Element);

        #region 选中的对象处理

        bool CtrlKeyIsPress { get;}
        void SetWF11ElementSelected(UIElement wf11Element);
        bool IsMultiSelected(UIElement wf11Element);
        #endregion

        UIElement GetWF11ElementByPoint(Point point);
        UIElement CreateWF11Element(WF11ElementType wf11Type, PointCollection locations);

        #endregion

        #region 网格线相关

        double SimpleShapeLeft { get; }
        bool IsMouseSelecting { get; }

        #endregion

        #region 网格线相关

        void SetGridLines();

        #endregion

        void ShowMessage(string message);

        string ToXmlString();

        void LoadFromXmlString(string xmlString);
    }
}
