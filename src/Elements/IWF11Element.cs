/*
 * Contract for designer elements on the canvas: each one reports its type and focus state, keeps
 * lists of the lines that begin and end at it alongside declared maximum counts, and exposes
 * positioning, shadow-drag, hotspot and hit-test calls plus XML serialization and cloning.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Workflow11.Designer.Elements
{
    public interface IWF11Element
    {
        Workflow11.Designer.Designer.IContainer Container { get; set; }
        WF11ElementState WF11State { get; }
        WF11ElementType WF11Type { get; }
        int MaxBeginWF11Lines { get; }
        List<UIElement> BeginWF11Lines { get; }
        List<UIElement> EndWF11Lines { get; }
        int MaxEndWF11Lines { get; }
        String UniqueID { get; set; }
        String Title { get; set; }
        int ZIndex { get; set; }

        Boolean BeginWF11LinesAdd(UIElement wf11Element);
        void BeginWF11LinesRemove(UIElement wf11Element);
        Boolean EndWF11LinesAdd(UIElement wf11Element);
        void EndWF11LinesRemove(UIElement wf11Element);
        void SetFocus();
        void SetUnFocus();
        void SetSelected();
        void InitXY();
        void SetXY(Point mousePoint);
        /// <summary>
        /// The shadow members (ShowShadow, GetShadow, MoveShadow, GetShadowHotspot) track a
        /// position kept apart from Location and GetMe; Move takes no arguments, so any target it
        /// uses must come from state the element already holds.
        /// </summary>
        void ShowShadow(Point point, WF11PointType wf11PointType, Object sender);
        Point GetShadow();
        void ShowMe(Point mousePoint,Object sender);
        Point GetMe();
        Boolean CheckPoint(Point mousePoint);
        Boolean IsInside(Point point, double x, double y);
        Point Location { get; }
        Point GetHotspot(WF11HotspotType wf11HotspotType);
        Point GetShadowHotspot(WF11HotspotType wf11HotspotType);
        WF11HotspotType GetNearHotspot(Point point);
        Boolean PointIsInside(Point point);
        void MoveShadow(double x, double y);
        void Move();
        String ToXmlString();
        UIElement Clone();
    }
}
