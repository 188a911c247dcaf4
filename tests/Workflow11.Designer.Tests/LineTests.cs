/*
 * Drops a Start, a Finish and a free line from the palette, then links and moves the line with
 * drags built from live positions. Link reads line k's current ends and the elements' hotspots to
 * write the drag script, so it must be called after Flow has run. Linked replays Flow and then
 * Link(1). At and Drag turn points into the "x,y" text the script expects, and Middle gives a
 * drawn segment's midpoint so a press lands on the line itself. Tests cover dropping and selecting
 * a line, snapping to hotspots, refusals by Start and Finish, unlinking on delete, the middle
 * handle, moving with a selection, and import.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Silverlight.Host;
using Workflow11.Designer.Designer;
using Workflow11.Designer.Elements;
using Xunit;

namespace Workflow11.Designer.Tests
{
    /// <summary>
    /// Lines dropped from the palette, linked to a Start and a Finish by their handles,
    /// following, refused, unlinked, reshaped and moved.
    /// </summary>
    public class LineTests
    {
        // Start (wf11Shape#5) and Finish (wf11Shape#6) from the palette, then a free line
        // (ellipseBegin#2) pressed on the palette line's begin handle; its begin lands at 300,400.
        const string Flow = "down wf11Shape#1 10,10\nmove 400,300\nup 400,300\n"
            + "down wf11Shape#4 430,10\nmove 749,305\nup 749,305\n"
            + "down ellipseBegin#1 346,14\nmove 544,472\nup 544,472\n";

        // A second free line (ellipseBegin#3) with its begin at 300,500.
        const string SecondLine = "down ellipseBegin#1 346,14\nmove 544,572\nup 544,572\n";


        private static IWF11Element Start()
        {
            return Live.Designer().WF11Elements.OfType<WF11Start>().Single();
        }

        private static IWF11Element Finish()
        {
            return Live.Designer().WF11Elements.OfType<WF11Finish>().Single();
        }

        private static WF11Line Line(int k)
        {
            return Live.Designer().WF11Elements.OfType<WF11Line>().ElementAt(k - 1);
        }

        private static string At(Point p)
        {
            // InvariantCulture keeps '.' as the decimal mark, so the comma only ever separates x
            // from y, as in 302.5,128.
            return p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture);
        }

        private static Point Offset(Point p, double x, double y)
        {
            return new Point(p.X + x, p.Y + y);
        }

        private static string Drag(string name, Point from, Point to)
        {
            // A drag is one press, one move and a release at the target.
            return "down " + name + " " + At(from) + "\nmove " + At(to) + "\nup " + At(to) + "\n";
        }

        /// <summary>Drags line k's begin just inside the Start's right hotspot and its end just inside the Finish's left one.</summary>
        private static string Link(int k)
        {
            // Each end is dropped 2 pixels inside its hotspot, so linking must snap it exactly
            // onto the hotspot.
            return Drag("ellipseBegin#" + (k + 1), Line(k).GetBegin(), Offset(Start().GetHotspot(WF11HotspotType.Right), -2, 0))
                + Drag("ellipseEnd#" + (k + 1), Line(k).GetEnd(), Offset(Finish().GetHotspot(WF11HotspotType.Left), 2, 0));
        }

        private static Session Linked()
        {
            Session s = new Session();
            s.Run(Flow);
            Assert.DoesNotContain("nhandled", s.Run(Link(1)));
            return s;
        }

        private static Point Middle(Session s, string name)
        {
            System.Windows.Shapes.Line line = (System.Windows.Shapes.Line)s.Find(name);
            // lineCenter#2, lineLeft#2 and the handles with #2 belong to Line(1), because #1 is
            // the palette line.
            return new Point((line.X1 + line.X2) / 2, (line.Y1 + line.Y2) / 2);
        }

        [Fact]
        public void PaletteLineIsDroppedOntoTheCanvasAndSelected()
        {
            Session s = new Session();
            // Dragging the palette line by its middle segment drops a new line onto the canvas.
            s.Run("down lineCenter#1 35,25\nmove 233,483\nup 233,483");

            WF11Line line = Line(1);
            // The expected begin is built from fixed offsets plus SimpleShapeLeft, so it follows
            // that layout value. The end sits 60,40 from the begin.
            Point begin = new Point(5 + 198 - 4 + 341 + Live.Designer().SimpleShapeLeft, 5 + 458 - 72 + 9);
            Assert.Equal(begin, line.GetBegin());
            Assert.Equal(Offset(begin, 60, 40), line.GetEnd());
            Assert.Equal(new[] { (UIElement)line }, Live.Designer().SelectedWF11Elements);
            Assert.Contains("WF11LineProperty wf11LineProperty\n", s.Run("tree"));
        }

        [Fact]
        public void ClickOnALineSelectsItAndShowsItsPanel()
        {
            Session s = new Session();
            // The Start is selected first, so the assertions can show that clicking the line takes
            // focus away from it.
            s.Run(Flow + "down wf11Shape#5 170,315\nup 170,315\n");
            Point p = Middle(s, "lineCenter#2");
            s.Run("down lineCenter#2 " + At(p) + "\nup " + At(p));

            Assert.Equal(new[] { (UIElement)Line(1) }, Live.Designer().SelectedWF11Elements);
            Assert.Equal(WF11ElementState.UnFocus, Start().WF11State);
            // The panel shows the line's UniqueID, its default title 连线, and its type and title
            // joined by a colon.
            Assert.Equal(Line(1).UniqueID, s.Run("print txtUniqueID#4").Trim());
            Assert.Equal("连线", s.Run("print txtName#4").Trim());
            Assert.Equal("WF11Line:连线", s.Run("print txtbWF11ElementName").Trim());
        }

        [Fact]
        public void EndsDraggedOntoStartAndFinishLinkThemOnHotspots()
        {
            Linked();
            WF11Line line = Line(1);

            Assert.Same(Start(), line.BeginWF11Element);
            Assert.Same(Finish(), line.EndWF11Element);
            Assert.Equal(new[] { (UIElement)line }, Start().BeginWF11Lines);
            Assert.Equal(new[] { (UIElement)line }, Finish().EndWF11Lines);
            // The 2-pixel offset from Link is gone: both ends sit exactly on the hotspots.
            Assert.Equal(Start().GetHotspot(WF11HotspotType.Right), line.GetBegin());
            Assert.Equal(Finish().GetHotspot(WF11HotspotType.Left), line.GetEnd());
        }

        [Fact]
        public void MovingTheStartMovesTheLinesBegin()
        {
            Session s = Linked();
            Point begin = Line(1).GetBegin(), end = Line(1).GetEnd();
            // Moving the Start 100 pixels up moves only the linked begin; the end on the Finish
            // stays put.
            s.Run(Drag("wf11Shape#5", new Point(170, 315), new Point(170, 215)));

            Assert.Equal(Offset(begin, 0, -100), Line(1).GetBegin());
            Assert.Equal(end, Line(1).GetEnd());
            Assert.Same(Start(), Line(1).BeginWF11Element);
        }

        [Fact]
        public void EndsAnElementRefusesStayFreeWhereDropped()
        {
            // Start takes one outgoing line and none incoming; Finish one incoming and none outgoing.
            Session s = Linked();
            s.Run(SecondLine);
            Point start = Offset(Start().GetHotspot(WF11HotspotType.Right), -2, 0);
            Point finish = Offset(Finish().GetHotspot(WF11HotspotType.Left), 2, 0);

            // The Start already has its one outgoing line, so the begin stays free, left exactly
            // where it was dropped.
            s.Run(Drag("ellipseBegin#3", Line(2).GetBegin(), start));
            Assert.Null(Line(2).BeginWF11Element);
            Assert.Equal(start, Line(2).GetBegin());
            s.Run(Drag("ellipseEnd#3", Line(2).GetEnd(), finish));
            Assert.Null(Line(2).EndWF11Element);
            // Swapped ends are refused as well, since the Start takes no incoming line and the
            // Finish no outgoing one.
            s.Run(Drag("ellipseBegin#3", Line(2).GetBegin(), finish) + Drag("ellipseEnd#3", Line(2).GetEnd(), start));
            Assert.Null(Line(2).BeginWF11Element);
            Assert.Null(Line(2).EndWF11Element);

            Assert.Equal(new[] { (UIElement)Line(1) }, Start().BeginWF11Lines);
            Assert.Empty(Start().EndWF11Lines);
            Assert.Equal(new[] { (UIElement)Line(1) }, Finish().EndWF11Lines);
            Assert.Empty(Finish().BeginWF11Lines);
        }

        [Fact]
        public void DeletingAnElementOrALineUnlinksThem()
        {
            Session s = Linked();
            Point end = Line(1).GetEnd();
            // The Finish is selected and deleted; the line keeps its end point but loses the link.
            s.Run("down wf11Shape#6 525,325\nup 525,325\nkey Delete");

            Assert.Null(Line(1).EndWF11Element);
            Assert.Equal(end, Line(1).GetEnd());
            Assert.Same(Start(), Line(1).BeginWF11Element);

            Point p = Middle(s, "lineCenter#2");
            // Deleting the line clears the Start's list and leaves the Start as the only element.
            s.Run("down lineCenter#2 " + At(p) + "\nup " + At(p) + "\nkey Delete");
            Assert.Empty(Start().BeginWF11Lines);
            Assert.Equal(new[] { typeof(WF11Start) }, Live.Designer().WF11Elements.Select(e => e.GetType()));
        }

        [Fact]
        public void MiddleHandleMovesOnlyTheMiddleSegment()
        {
            Session s = Linked();
            Point begin = Line(1).GetBegin(), end = Line(1).GetEnd();
            Point center = Middle(s, "lineCenter#2");
            // The middle handle shifts only the middle segment, so both its X values become
            // center.X + 40. The ends and the link to the Finish stay.
            s.Run(Drag("rectangleCenter#2", center, Offset(center, 40, 0)));

            System.Windows.Shapes.Line middle = (System.Windows.Shapes.Line)s.Find("lineCenter#2");
            Assert.Equal(center.X + 40, middle.X1);
            Assert.Equal(center.X + 40, middle.X2);
            Assert.Equal(begin, Line(1).GetBegin());
            Assert.Equal(end, Line(1).GetEnd());
            Assert.Same(Finish(), Line(1).EndWF11Element);
        }

        [Fact]
        public void DraggingTheLineMovesItAndRelinksBothEnds()
        {
            Session s = Linked();
            Point begin = Line(1).GetBegin(), end = Line(1).GetEnd();
            Point p = Middle(s, "lineLeft#2");

            s.Run(Drag("lineLeft#2", p, Offset(p, 0, 100)));
            Assert.Equal(Offset(begin, 0, 100), Line(1).GetBegin());
            Assert.Equal(Offset(end, 0, 100), Line(1).GetEnd());
            Assert.Null(Line(1).BeginWF11Element);
            Assert.Null(Line(1).EndWF11Element);
            Assert.Empty(Start().BeginWF11Lines);
            Assert.Empty(Finish().EndWF11Lines);

            // Dragging back to 2 pixels below the old place relinks both ends and snaps them onto
            // the exact earlier points.
            s.Run(Drag("lineLeft#2", Offset(p, 0, 100), Offset(p, 0, 2)));
            Assert.Same(Start(), Line(1).BeginWF11Element);
            Assert.Same(Finish(), Line(1).EndWF11Element);
            Assert.Equal(begin, Line(1).GetBegin());
            Assert.Equal(end, Line(1).GetEnd());

            // A drag that leaves the canvas and is released there keeps the line as drawn and linked.
            s.Run("down lineLeft#2 " + At(p) + "\nmove " + At(Offset(p, 0, 100)) + "\nmove -50,-50\nup -50,-50\n");
            Assert.Equal(begin, Line(1).GetBegin());
            Assert.Same(Start(), Line(1).BeginWF11Element);
            Assert.Equal(new[] { (UIElement)Line(1) }, Finish().EndWF11Lines);
        }

        [Fact]
        public void LineInASelectionMovesWithItByDragAndByArrowKey()
        {
            // With all selected, a press on the line is left to Container, which drags the group.
            Session s = Linked();
            Point start = Start().Location, begin = Line(1).GetBegin(), end = Line(1).GetEnd();
            Point p = Middle(s, "lineCenter#2");
            // Ctrl+A selects all three elements, and the drag pressed on the line moves the whole
            // group 20 down.
            s.Run("key A ctrl\n" + Drag("lineCenter#2", p, Offset(p, 0, 20)));
            Assert.Equal(3, Live.Designer().SelectedWF11Elements.Count);
            Assert.Equal(Offset(start, 0, 20), Start().Location);
            Assert.Equal(Offset(begin, 0, 20), Line(1).GetBegin());
            Assert.Equal(Offset(end, 0, 20), Line(1).GetEnd());

            // Ctrl+Right moves the selection 5 to the right, and the line stays linked to the
            // Finish.
            s.Run("key Right ctrl");
            Assert.Equal(Offset(start, 5, 20), Start().Location);
            Assert.Equal(Offset(begin, 5, 20), Line(1).GetBegin());
            Assert.Equal(Offset(end, 5, 20), Line(1).GetEnd());
            Assert.Same(Finish(), Line(1).EndWF11Element);
        }

        [Fact]
        public void ImportLeavesEndsAnElementRefusesFree()
        {
            // Both lines run from the Start's right hotspot into the Finish: only the first is taken.
            Session s = new Session();
            // Left and Top each hold four comma-separated coordinates for the line's points, and
            // both imported lines use the same ones.
            string line = "<WF11Element Title=\"连线\" WF11ElementType=\"WF11Line\" Left=\"137,220,220,303\" Top=\"120,120,120,120\" ZIndex=\"0\"/>";
            s.Run("click btnImportXml\ntype txtXml <WorkFlow11 UniqueID=\"f\" Name=\"n\"><WF11Elements>"
                + "<WF11Element Title=\"开始\" WF11ElementType=\"WF11Start\" Left=\"100\" Top=\"100\" ZIndex=\"0\"/>"
                + "<WF11Element Title=\"结束\" WF11ElementType=\"WF11Finish\" Left=\"300\" Top=\"95\" ZIndex=\"0\"/>"
                + line + line + "</WF11Elements></WorkFlow11>\nclick btnImport");

            // The first imported line links both ends. The second finds the Start's outgoing slot
            // and the Finish's incoming slot taken, so it stays free.
            Assert.Same(Start(), Line(1).BeginWF11Element);
            Assert.Same(Finish(), Line(1).EndWF11Element);
            Assert.Null(Line(2).BeginWF11Element);
            Assert.Null(Line(2).EndWF11Element);
        }
    }
}
