/*
 * Each test sends a Session text lines that act on named controls: down, move and up with a point,
 * key, type, click, pick, print and tree. Drop and Select build those lines, and Titles reads the
 * activity titles back from the tree output. The tests then check how dropped activities are
 * numbered and how the property panel stores the name, order, approve type and check boxes and
 * shows them again when an activity is selected.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Silverlight.Host;
using Xunit;

namespace Workflow11.Designer.Tests
{
    public class ActivityTests
    {
        // Drags the palette's Activity (wf11Shape#2) onto the designer canvas.
        private const string Drop = "down wf11Shape#2 100,20\nmove 400,300\nup 400,300\n";

        // Canvas activities are wf11Shape#5, #6, ... in creation order; a click selects one.
        private static string Select(int k)
        {
            // k is 1-based, so Select(1) clicks wf11Shape#5, the first activity on the canvas.
            return "down wf11Shape#" + (k + 4) + " 1,1\nup 1,1\n";
        }

        // Titles of the canvas activities in creation order (the first match is the palette's).
        private static string[] Titles(Session s)
        {
            // Each match captures the quoted text after txtbActivityTitle in the tree output.
            return Regex.Matches(s.Run("tree"), "txtbActivityTitle \"([^\"]*)\"").Cast<Match>().Skip(1).Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void DropsAreNumberedFromOne()
        {
            Session s = new Session();
            s.Run(Drop + Drop);
            Assert.Equal(new[] { "新建活动1", "新建活动2" }, Titles(s));
        }

        [Fact]
        public void DeletedNumberIsGivenAgain()
        {
            Session s = new Session();
            // Deleting 新建活动1 leaves only 新建活动2, so the next drop takes the lowest free number, 1,
            // and comes after it in creation order.
            s.Run(Drop + Drop + Select(1) + "key Delete\n" + Drop);
            Assert.Equal(new[] { "新建活动2", "新建活动1" }, Titles(s));
        }

        [Fact]
        public void RepeatedNumberIsNotGivenAgain()
        {
            // Titles 1, 2, 1 in use: the next free number is 3, not the repeated 1's successor 2.
            Session s = new Session();
            s.Run(Drop + Drop + Drop + "type txtName#2 新建活动1\nkey Enter\n" + Drop);
            Assert.Equal(new[] { "新建活动1", "新建活动2", "新建活动1", "新建活动3" }, Titles(s));
        }

        [Fact]
        public void NameIsWrittenOnEnterAndOnLostFocus()
        {
            Session s = new Session();
            s.Run(Drop + "type txtName#2 审批甲\nkey Enter\n");
            Assert.Equal(new[] { "审批甲" }, Titles(s));
            // No Enter here: typing into txtOrder takes focus from the name box, and that alone
            // writes 审批乙.
            s.Run("type txtName#2 审批乙\ntype txtOrder 0\n");
            Assert.Equal(new[] { "审批乙" }, Titles(s));
        }

        [Fact]
        public void OrderIsKeptAndEmptyOrNonNumericOrderLeavesIt()
        {
            Session s = new Session();
            // Selecting the other activity and then this one again reloads the panel, so 7 shows
            // that the value was stored.
            s.Run(Drop + Drop + Select(1) + "type txtOrder 7\nkey Enter\n" + Select(2) + Select(1));
            Assert.Equal("7", s.Run("print txtOrder").Trim());
            s.Run("type txtOrder \nkey Enter\ntype txtName#2 新建活动1\n" + Select(2) + Select(1));
            Assert.Equal("7", s.Run("print txtOrder").Trim());
            // Text that is no Int32, on Enter and on leaving the box, is not stored and raises nothing.
            string output = s.Run("type txtOrder abc\nkey Enter\ntype txtOrder 99999999999\ntype txtName#2 新建活动1\n" + Select(2) + Select(1));
            Assert.DoesNotContain("Unhandled Error", output);
            Assert.Equal("7", s.Run("print txtOrder").Trim());
            s.Run("type txtOrder 9\ntype txtName#2 新建活动1\n" + Select(2) + Select(1));
            Assert.Equal("9", s.Run("print txtOrder").Trim());
        }

        [Fact]
        public void ApproveTypeAndCheckBoxesAreShownOnReselect()
        {
            Session s = new Session();
            s.Run(Drop + Drop + Select(1) + "pick cboApproveType 1\nclick chkAllowMail\nclick chkStop\n" + Select(2));
            // The second activity still shows 串签 and unchecked boxes, so the first one's choices
            // did not reach it.
            Assert.Equal("串签\nFalse\nFalse\n", s.Run("print cboApproveType\nprint chkAllowMail\nprint chkStop").Replace("\r", ""));
            s.Run(Select(1));
            Assert.Equal("会签\nTrue\nTrue\nFalse\n", s.Run("print cboApproveType\nprint chkAllowMail\nprint chkStop\nprint chkCollect").Replace("\r", ""));
        }
    }
}
