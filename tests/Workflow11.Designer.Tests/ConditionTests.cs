/*
 * Builds a canvas with a condition, two activities and three free lines from the palette, then
 * links two lines from the condition into the activities and selects the condition. Helpers read
 * the live designer's WF11Elements by type and position, so Activity(k) and Line(k) depend on drop
 * order. Tests check that drops get the lowest free number, that hits land on the diamond rather
 * than its box, and how many lines the condition takes in and out. Others check that its lines
 * follow it, how its panel stores the name and the true and false targets, and how its dialog
 * adds, removes and clears rows.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Silverlight.Host;
using Workflow11.Designer.Designer;
using Workflow11.Designer.Elements;
using Xunit;

namespace Workflow11.Designer.Tests
{
    /// <summary>
    /// A condition dropped from the palette, linked by two lines to two activities, its
    /// panel and its condition dialog.
    /// </summary>
    public class ConditionTests
    {
        // The condition (wf11Shape#5, 144.2x56 at 300,100), 新建活动1 (#6 at 150,300) and
        // 新建活动2 (#7 at 450,300), then three free lines (ellipseBegin#2..#4) with their begins at
        // 600,500 / 600,600 / 600,700.
        const string Drops = "down wf11Shape#3 200,20\nmove 553,114\nup 553,114\n"
            + "down wf11Shape#2 80,10\nmove 399,309\nup 399,309\n"
            + "down wf11Shape#2 80,10\nmove 699,309\nup 699,309\n"
            + "down ellipseBegin#1 346,14\nmove 844,572\nup 844,572\n"
            + "down ellipseBegin#1 346,14\nmove 844,672\nup 844,672\n"
            + "down ellipseBegin#1 346,14\nmove 844,772\nup 844,772\n";

        // Line 1 from the condition to 新建活动1, line 2 to 新建活动2, then the condition selected.
        const string Linked = "down ellipseBegin#2 600,500\nmove 372,128\nup 372,128\n"
            + "down ellipseEnd#2 660,540\nmove 200,325\nup 200,325\n"
            + "down ellipseBegin#3 600,600\nmove 372,130\nup 372,130\n"
            + "down ellipseEnd#3 660,640\nmove 500,325\nup 500,325\n"
            + "down wf11Shape#5 372,128\nup 372,128\n";


        private static WF11Condition Condition()
        {
            // Single fails the test unless exactly one condition exists.
            return Live.Designer().WF11Elements.OfType<WF11Condition>().Single();
        }

        private static WF11Activity Activity(int k)
        {
            // k counts from 1 in WF11Elements order, so Activity(1) is 新建活动1 as dropped in Drops.
            return Live.Designer().WF11Elements.OfType<WF11Activity>().ElementAt(k - 1);
        }

        private static WF11Line Line(int k)
        {
            return Live.Designer().WF11Elements.OfType<WF11Line>().ElementAt(k - 1);
        }

        private static Session Start()
        {
            Session s = new Session();
            // Both scripts run in one call. Any unhandled exception, from the app or from the
            // host, fails setup.
            Assert.DoesNotContain("nhandled", s.Run(Drops + Linked));
            return s;
        }

        private static bool Shown(Session s, string name)
        {
            return s.Find(name).Visibility == Visibility.Visible;
        }

        [Fact]
        public void DropsAreNumberedWithTheLowestFreeNumber()
        {
            const string drop = "down wf11Shape#3 200,20\nmove 553,114\nup 553,114\n";
            Session s = new Session();
            // Dropping the condition at 553,114 on its own gives it the first number and shows its
            // property panel.
            s.Run(drop);
            Assert.Equal("新建条件1", s.Run("print txtName#3").Trim());
            Assert.Contains("WF11ConditionProperty wf11ConditionProperty\n", s.Run("tree"));

            // A second condition is dropped lower, the first is selected and deleted, and a third
            // is dropped. It reuses number 1 and comes after 新建条件2 in WF11Elements.
            s.Run(drop.Replace("553,114", "553,314") + "down wf11Shape#5 372,128\nup 372,128\nkey Delete\n" + drop);
            Assert.Equal(new[] { "新建条件2", "新建条件1" }, Live.Designer().WF11Elements.Select(e => ((IWF11Element)e).Title));
        }

        [Fact]
        public void RubberBandAndLineEndsHitTheDiamond()
        {
            Session s = new Session();
            s.Run(Drops);
            // A band across the condition's top-left corner selects the condition and nothing
            // else.
            s.Run("down cnsDesignerContainer 290,90\nmove 320,120\nup 320,120");
            Assert.Equal(new[] { (UIElement)Condition() }, Live.Designer().SelectedWF11Elements);

            // 305,105 is inside the bounding box but outside the diamond.
            s.Run("down ellipseBegin#2 600,500\nmove 305,105\nup 305,105");
            // The begin dropped at 305,105 stays free.
            Assert.Null(Line(1).BeginWF11Element);
            // Near the diamond's left tip the begin links and snaps to the hotspot at 302,128.
            s.Run("down ellipseBegin#2 305,105\nmove 310,128\nup 310,128");
            Assert.Same(Condition(), Line(1).BeginWF11Element);
            Assert.Equal(new Point(302, 128), Line(1).GetBegin());
        }

        [Fact]
        public void TwoLinesLeaveTheConditionAThirdIsRefusedOneEnters()
        {
            Session s = Start();
            Assert.Same(Activity(1), Line(1).EndWF11Element);
            Assert.Same(Activity(2), Line(2).EndWF11Element);
            // BeginWF11Lines keeps the lines in the order they were linked.
            Assert.Equal(new[] { (UIElement)Line(1), Line(2) }, Condition().BeginWF11Lines);

            // A third outgoing line is refused, so it stays free and the count stays at 2.
            s.Run("down ellipseBegin#4 600,700\nmove 372,132\nup 372,132");
            Assert.Null(Line(3).BeginWF11Element);
            Assert.Equal(2, Condition().BeginWF11Lines.Count);

            s.Run("down ellipseBegin#1 346,14\nmove 844,872\nup 844,872\n"
                + "down ellipseEnd#4 660,740\nmove 372,128\nup 372,128\n"
                + "down ellipseEnd#5 660,840\nmove 372,128\nup 372,128");
            Assert.Same(Condition(), Line(3).EndWF11Element);
            Assert.Null(Line(4).EndWF11Element);
        }

        [Fact]
        public void MovingTheConditionMovesItsLines()
        {
            Session s = Start();
            // A 40-pixel drag upward moves Location from 300,100 to 300,60. Each linked end must
            // then sit on its element's current hotspot.
            s.Run("down wf11Shape#5 372,128\nmove 372,88\nup 372,88");

            Assert.Equal(new Point(300, 60), Condition().Location);
            Assert.Equal(Condition().GetHotspot(Line(1).BeginWF11ElementHotspot), Line(1).GetBegin());
            Assert.Equal(Condition().GetHotspot(Line(2).BeginWF11ElementHotspot), Line(2).GetBegin());
            Assert.Equal(Activity(1).GetHotspot(Line(1).EndWF11ElementHotspot), Line(1).GetEnd());
        }

        [Fact]
        public void NameIsWrittenOnEnterAndOnLostFocus()
        {
            Session s = Start();
            // Enter writes the name. Typing into txtConditon afterwards moves focus away, and that
            // lost focus writes the second name.
            s.Run("type txtName#3 金额判断\nkey Enter");
            Assert.Equal("金额判断", Condition().Title);
            s.Run("type txtName#3 金额复核\ntype txtConditon x");
            Assert.Equal("金额复核", Condition().Title);
        }

        [Fact]
        public void PanelOffersBothActivitiesAndKeepsThePicks()
        {
            Session s = Start();
            string tree = s.Run("tree");
            // Both combos list the two linked activities in link order. The indentation is the
            // dump's nesting depth.
            Assert.Contains("ComboBox cboActivityForTrue\n                  - 新建活动1\n                  - 新建活动2\n", tree);
            Assert.Contains("ComboBox cboActivityForFalse\n                  - 新建活动1\n                  - 新建活动2\n", tree);

            // Selecting an activity and then the condition again rebuilds the panel. The picks
            // must survive, and the true target is stored as the activity's UniqueID.
            s.Run("pick cboActivityForTrue 0\npick cboActivityForFalse 1\ndown wf11Shape#6 200,325\nup 200,325\ndown wf11Shape#5 372,128\nup 372,128");
            Assert.Equal("新建活动1", s.Run("print cboActivityForTrue").Trim());
            Assert.Equal("新建活动2", s.Run("print cboActivityForFalse").Trim());
            Assert.Equal(Activity(1).UniqueID, Condition().ConditionProperty.ActivityForTrue);
        }

        [Fact]
        public void DeletedTrueTargetShowsNoSelection()
        {
            Session s = Start();
            // The activity picked as true target is deleted. Reselecting the condition must not
            // throw; the true combo prints empty while the false one keeps its pick.
            s.Run("pick cboActivityForTrue 0\npick cboActivityForFalse 1\ndown wf11Shape#6 200,325\nup 200,325\nkey Delete");
            string output = s.Run("down wf11Shape#5 372,128\nup 372,128");

            Assert.DoesNotContain("nhandled", output);
            Assert.Equal("", s.Run("print cboActivityForTrue").Trim());
            Assert.Equal("新建活动2", s.Run("print cboActivityForFalse").Trim());
        }

        [Fact]
        public void ActivityReachedByTwoLinesIsOfferedOnce()
        {
            Session s = new Session();
            // Both lines end on 新建活动1.
            s.Run(Drops + "down ellipseBegin#2 600,500\nmove 372,128\nup 372,128\n"
                + "down ellipseEnd#2 660,540\nmove 200,325\nup 200,325\n"
                + "down ellipseBegin#3 600,600\nmove 372,130\nup 372,130\n"
                + "down ellipseEnd#3 660,640\nmove 200,325\nup 200,325\n");
            Assert.Same(Activity(1), Line(2).EndWF11Element);

            string output = s.Run("down wf11Shape#5 372,128\nup 372,128\ntree");
            Assert.DoesNotContain("nhandled", output);
            // FollowWF11Activitys is keyed by UniqueID, so the twice-reached activity is one
            // entry.
            Assert.Equal(new[] { Activity(1).UniqueID }, Condition().FollowWF11Activitys.Keys);
            // Two matches means one item in each of the two combos.
            Assert.Equal(2, Regex.Matches(output, "- 新建活动1\n").Count);
        }

        [Fact]
        public void ConditionDialogAddsRowsUpToFive()
        {
            Session s = Start();
            s.Run("click btnConditon");
            Assert.Contains("CWConditionCondition \"条件设置 - 新建条件1\"", s.Run("tree"));
            // Each row's add button appends the next row, up to five.
            s.Run("click btnAddCondition1\nclick btnAddCondition2\nclick btnAddCondition3\nclick btnAddCondition4\nclick btnAddCondition5");

            Assert.Equal(5, ((StackPanel)s.Find("spnlConditions")).Children.Count);
            // At five rows the last add button is disabled, and the last row's logical operator is
            // hidden. Earlier rows show their operator and hide their add button.
            Assert.False(((Button)s.Find("btnAddCondition5")).IsEnabled);
            Assert.False(Shown(s, "cboLogicalOperator5"));
            for (int i = 1; i < 5; i++)
            {
                Assert.True(Shown(s, "cboLogicalOperator" + i));
                Assert.False(Shown(s, "btnAddCondition" + i));
            }
        }

        [Fact]
        public void ConditionDialogDeletesRowsAndClearsTheLastOne()
        {
            Session s = Start();
            // Four add clicks build rows 1 to 5, and row 4's operator is set to index 1.
            s.Run("click btnConditon\nclick btnAddCondition1\nclick btnAddCondition2\nclick btnAddCondition3\nclick btnAddCondition4\npick cboLogicalOperator4 1");

            // After rows 3 and 5 go, row 4 is last: its add button is visible and enabled again
            // and its operator is hidden, yet the operator keeps its selection.
            s.Run("click btnDeleteCondition3\nclick btnDeleteCondition5");
            Assert.Equal(new[] { "spnlCondition1", "spnlCondition2", "spnlCondition4" }, ((StackPanel)s.Find("spnlConditions")).Children.Cast<FrameworkElement>().Select(e => e.Name));
            Assert.True(Shown(s, "btnAddCondition4"));
            Assert.True(((Button)s.Find("btnAddCondition4")).IsEnabled);
            Assert.False(Shown(s, "cboLogicalOperator4"));

            Assert.Equal(1, ((ComboBox)s.Find("cboLogicalOperator4")).SelectedIndex);
            // Deleting rows 1 and 2 leaves only row 4. Deleting that last row keeps it but clears
            // it, so its operator goes back to -1.
            s.Run("click btnDeleteCondition1\nclick btnDeleteCondition2\nclick btnDeleteCondition4");
            Assert.Equal(new[] { "spnlCondition4" }, ((StackPanel)s.Find("spnlConditions")).Children.Cast<FrameworkElement>().Select(e => e.Name));
            Assert.Equal(-1, ((ComboBox)s.Find("cboLogicalOperator4")).SelectedIndex);
        }

        [Fact]
        public void ConditionDialogClosesOnOkAndOnCancel()
        {
            Session s = Start();
            // Both OK and Cancel close the dialog.
            Assert.DoesNotContain("CWConditionCondition", s.Run("click btnConditon\nclick OKButton\ntree"));
            Assert.DoesNotContain("CWConditionCondition", s.Run("click btnConditon\nclick CancelButton\ntree"));
        }
    }
}
