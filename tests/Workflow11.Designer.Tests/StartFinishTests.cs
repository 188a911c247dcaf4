/*
 * Tests placing and handling Start and Finish on the canvas. Each test drops one or both of them
 * from the palette with a scripted pointer, then reads the live designer's elements, their
 * locations and the positions of the shadows. Clicks, Ctrl-clicks and rubber bands are checked for
 * selection; drags and arrow keys are checked for moves, along with the refusal of any move that
 * would leave the canvas. After Drops, only Finish is selected, because it was dropped last.
 */
using System;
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
    /// Start and Finish placed from the palette, selected, moved and shown in their panels.
    /// </summary>
    public class StartFinishTests
    {
        // Start dropped from the palette (grabbed 9,5 from its palette corner 1,5) by the pointer at
        // 400,300, then Finish (grabbed 9,5 from 421,5) at 600,500. wf11Shape#5 is Start, #6 Finish.
        const string Drops = "down wf11Shape#1 10,10\nmove 400,300\nup 400,300\ndown wf11Shape#4 430,10\nmove 600,500\nup 600,500";


        /// <summary>
        /// Single throws unless exactly one Start is on the canvas.
        /// </summary>
        private static IWF11Element Start()
        {
            return Live.Designer().WF11Elements.OfType<WF11Start>().Single();
        }

        private static IWF11Element Finish()
        {
            return Live.Designer().WF11Elements.OfType<WF11Finish>().Single();
        }

        /// <summary>
        /// Moves 5,5 inside the element's top-left corner so that a press lands on its shape; a
        /// location of 391,295 gives "396,300".
        /// </summary>
        private static string At(Point p)
        {
            return (p.X + 5) + "," + (p.Y + 5);
        }

        /// <summary>
        /// Reads the Canvas.Left and Canvas.Top attached values of the named element.
        /// </summary>
        private static Point Position(Session session, string name)
        {
            UIElement element = session.Find(name);
            return new Point(Canvas.GetLeft(element), Canvas.GetTop(element));
        }

        [Fact]
        public void PaletteDropCreatesStartAndFinishAtTheDropPoint()
        {
            Session session = new Session();
            session.Run("down wf11Shape#1 10,10\nmove 400,300\nup 400,300");
            // The pattern matches a tree line that holds only indentation and WF11Start.
            Assert.Matches(@"\n +WF11Start\n", session.Run("tree"));
            // Each new element gets a GUID id, shown in the first txtUniqueID box.
            Assert.True(Guid.TryParse(session.Run("print txtUniqueID#1").Trim(), out _));
            Assert.Equal("开始", session.Run("print txtName#1").Trim());

            session.Run("down wf11Shape#4 430,10\nmove 600,500\nup 600,500");
            Assert.Matches(@"\n +WF11Finish\n", session.Run("tree"));
            Assert.Equal("WF11Finish:结束", session.Run("print txtbWF11ElementName").Trim());

            // The drop math takes each palette item to stand at the location Container hands it.
            Assert.Equal(new Point(1, 5), Position(session, "swf11Start"));
            Assert.Equal(new Point(421, 5), Position(session, "swf11Finish"));
            double offset = Live.Designer().SimpleShapeLeft;
            // The press at 10,10 on the item at 1,5 grabs it 9,5 from its corner. Releasing at
            // 400,300 therefore gives 391,295, and X is then shifted by SimpleShapeLeft.
            Assert.Equal(new Point(400 - 9 + offset, 295), Start().Location);
            Assert.Equal(new Point(600 - 9 + offset, 495), Finish().Location);
        }

        [Fact]
        public void DropsEndingOutsideTheCanvasCreateNothing()
        {
            Session session = new Session();
            // The first drop ends past the right edge, the second below the bottom, the third
            // passes over the canvas but ends below it, and the fourth is released where it was
            // pressed; none of them adds an element.
            session.Run("down wf11Shape#1 10,10\nmove 2000,300\nup 2000,300");
            session.Run("down wf11Shape#4 430,10\nmove 600,1300\nup 600,1300");
            session.Run("down wf11Shape#1 10,10\nmove 400,300\nmove 400,1300\nup 400,1300");
            session.Run("down wf11Shape#4 430,10\nup 430,10");

            Assert.Empty(Live.Designer().WF11Elements);
            // After each refused drop, the palette shadows are back at their rest positions.
            Assert.Equal(new Point(3, 3), Position(session, "Shadow#1"));
            Assert.Equal(new Point(4, 4), Position(session, "Shadow#4"));
        }

        [Fact]
        public void ClickSelectsTheElementAndShowsItsPanel()
        {
            Session session = new Session();
            session.Run(Drops);
            // A plain click on Start makes it the only selection, so Finish, selected from its
            // drop, loses focus.
            session.Run("down wf11Shape#5 " + At(Start().Location) + "\nup " + At(Start().Location));

            Assert.Equal(new[] { (UIElement)Start() }, Live.Designer().SelectedWF11Elements);
            Assert.Equal(WF11ElementState.UnFocus, Finish().WF11State);
            string tree = session.Run("tree");
            // The trailing "\n" shows that the Start panel carries no [Collapsed] mark, while the
            // Finish panel is collapsed.
            Assert.Contains("WF11StartProperty wf11StartProperty\n", tree);
            Assert.Contains("WF11FinishProperty wf11FinishProperty [Collapsed]", tree);
            Assert.Equal(Start().UniqueID, session.Run("print txtUniqueID#1").Trim());
            Assert.Equal("开始", session.Run("print txtName#1").Trim());
        }

        [Fact]
        public void CtrlClickAddsToTheSelectionAndRemovesAgain()
        {
            Session session = new Session();
            session.Run(Drops);
            string start = At(Start().Location);

            // Ctrl-click adds Start to Finish, which is already selected from its drop, giving two
            // selected elements; with two selected, the Finish panel stays collapsed.
            session.Run("down wf11Shape#5 " + start + " ctrl\nup " + start + " ctrl");
            Assert.Equal(2, Live.Designer().SelectedWF11Elements.Count);
            Assert.Contains("WF11FinishProperty wf11FinishProperty [Collapsed]", session.Run("tree"));

            // A second Ctrl-click removes Start again, leaving only Finish, whose id shows in
            // txtUniqueID#5.
            session.Run("down wf11Shape#5 " + start + " ctrl\nup " + start + " ctrl");
            Assert.Equal(new[] { (UIElement)Finish() }, Live.Designer().SelectedWF11Elements);
            Assert.Equal(WF11ElementState.UnFocus, Start().WF11State);
            Assert.Equal(Finish().UniqueID, session.Run("print txtUniqueID#5").Trim());
        }

        [Fact]
        public void RubberBandSelectsOnlyWhatItCovers()
        {
            Session session = new Session();
            session.Run(Drops);
            Point s = Start().Location, f = Finish().Location;

            // A 40 by 40 band around Start's corner covers only Start.
            session.Run(string.Format("down cnsDesignerContainer {0},{1}\nmove {2},{3}\nup {2},{3}", s.X - 20, s.Y - 20, s.X + 20, s.Y + 20));
            Assert.Equal(new[] { (UIElement)Start() }, Live.Designer().SelectedWF11Elements);

            // This band is dragged from lower right to upper left and still covers both elements.
            session.Run(string.Format("down cnsDesignerContainer {0},{1}\nmove {2},{3}\nup {2},{3}", f.X + 60, f.Y + 60, s.X - 10, s.Y - 10));
            Assert.Equal(2, Live.Designer().SelectedWF11Elements.Count);
            Assert.Equal(3, ((Canvas)session.Find("cnsDesignerContainer")).Children.Count);
        }

        [Fact]
        public void DragShowsTheShadowAndMovesOnRelease()
        {
            Session session = new Session();
            session.Run(Drops);
            Point s = Start().Location;

            // While the pointer moves, only the shadow follows: the element stays put, and the
            // shadow sits at the new location plus 4,4.
            session.Run("down wf11Shape#5 " + At(s) + "\nmove " + At(new Point(s.X + 100, s.Y + 50)));
            Assert.Equal(s, Start().Location);
            Assert.Equal(new Point(s.X + 104, s.Y + 54), Position(session, "Shadow#5"));

            session.Run("up " + At(new Point(s.X + 100, s.Y + 50)));
            // Release commits the move by the pointer's delta of 100,50.
            Assert.Equal(new Point(s.X + 100, s.Y + 50), Start().Location);
        }

        [Fact]
        public void DragOfAMultiSelectionMovesAllOfIt()
        {
            Session session = new Session();
            session.Run(Drops);
            Point s = Start().Location, f = Finish().Location;
            // Ctrl-click adds Start to the selected Finish, so the drag below moves both by 10,20.
            session.Run("down wf11Shape#5 " + At(s) + " ctrl\nup " + At(s) + " ctrl");

            session.Run("down wf11Shape#5 " + At(s) + "\nmove " + At(new Point(s.X + 10, s.Y + 20)) + "\nup " + At(new Point(s.X + 10, s.Y + 20)));
            Assert.Equal(new Point(s.X + 10, s.Y + 20), Start().Location);
            Assert.Equal(new Point(f.X + 10, f.Y + 20), Finish().Location);
        }

        [Fact]
        public void DragLeavingTheCanvasIsRefusedAndTheShadowGoesBack()
        {
            Session session = new Session();
            session.Run(Drops);
            Point f = Finish().Location;

            // The drag ends below the canvas, so Finish keeps its location and its shadow returns
            // to location plus 4,4.
            session.Run("down wf11Shape#6 " + At(f) + "\nmove 300,300\nmove 300,1300\nup 300,1300");
            Assert.Equal(f, Finish().Location);
            Assert.Equal(new Point(f.X + 4, f.Y + 4), Position(session, "Shadow#6"));
        }

        [Fact]
        public void ArrowKeysNudgeTheSelectionBy1AndBy5WithCtrl()
        {
            Session session = new Session();
            session.Run(Drops);
            Point s = Start().Location, f = Finish().Location;
            // Only Finish is selected. Right and Left cancel out, and Down with Ctrl adds 5, so
            // Finish ends at f plus 0,5 and its shadow 4,4 beyond that.
            session.Run("key Right\nkey Down ctrl\nkey Left");

            Assert.Equal(new Point(f.X, f.Y + 5), Finish().Location);
            Assert.Equal(new Point(f.X + 4, f.Y + 9), Position(session, "Shadow#6"));
            Assert.Equal(s, Start().Location);
        }

        [Fact]
        public void ArrowKeyIsRefusedForAllWhenOneWouldLeaveTheCanvas()
        {
            Session session = new Session();
            // With the pointer at this X, the drop gives X = edge - 9 + SimpleShapeLeft = 0, so
            // Start lands on the left edge.
            double edge = 9 - Live.Designer().SimpleShapeLeft;
            session.Run(string.Format("down wf11Shape#1 10,10\nmove {0},300\nup {0},300\ndown wf11Shape#4 430,10\nmove 600,500\nup 600,500", edge));
            // The point 5,300 is At of Start's location 0,295; Ctrl adds Start to the selection,
            // so both are selected.
            session.Run("down wf11Shape#5 5,300 ctrl\nup 5,300 ctrl");
            Point f = Finish().Location;

            // Left would take Start to -1, so the nudge is refused for the whole selection and
            // Finish does not move either.
            session.Run("key Left");
            Assert.Equal(new Point(0, 295), Start().Location);
            Assert.Equal(f, Finish().Location);

            // Right keeps both inside the canvas, so both move by 1.
            session.Run("key Right");
            Assert.Equal(new Point(1, 295), Start().Location);
            Assert.Equal(new Point(f.X + 1, f.Y), Finish().Location);
        }
    }
}
