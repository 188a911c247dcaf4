/*
 * Tests the pickers opened from the approver dialog of an activity dropped onto the canvas. Each
 * test runs a script in a Session, reads the dialog's tree or grid, and checks the text the picker
 * writes back into its box. Department, employee and role pickers are covered, including paging
 * and the cases where nothing is chosen.
 */
using System.Linq;
using System.Windows.Controls;
using Silverlight.Host;
using Workflow11.Designer.SelectDialog;
using Workflow11.Designer.UControls;
using Xunit;

namespace Workflow11.Designer.Tests
{
    /// <summary>
    /// The selection dialogs opened from the approver dialog of a dropped activity, and
    /// the data they read from Resources/*.xml.
    /// </summary>
    public class SelectDialogTests
    {
        /// <summary>
        /// Drags palette item wf11Shape#2 from 10,10 and releases it at 200,150 to drop an
        /// activity, then opens its approver dialog; each test appends its own steps to this
        /// script.
        /// </summary>
        const string Approver = "down wf11Shape#2 10,10\nmove 200,150\nup 200,150\nclick btnApprover\n";

        /// <summary>
        /// Casts each grid item to WF11Employee, or otherwise to WF11Role, and takes its name; an
        /// item of any other type fails the cast.
        /// </summary>
        private static string[] Rows(Session s, string grid)
        {
            return ((DataGrid)s.Find(grid)).ItemsSource.Cast<object>()
                .Select(item => item is WF11Employee ? ((WF11Employee)item).name : ((WF11Role)item).name).ToArray();
        }

        [Fact]
        public void DepartmentDialogShowsTreeAndWritesChosenDepartment()
        {
            Session s = new Session();
            // Removing "\r" lets the checks below match on "\n"; the indentation before each "-
            // Rec_No" line reflects how deep that department sits in the tree.
            string tree = s.Run(Approver + "click rdobtnDefineType4\nclick btnDeptroleDeptDirect\ntree").Replace("\r", "");
            Assert.Contains("  - Rec_No=1, Code=HQ, Father_No=0, Name=总公司", tree);
            Assert.Contains("\n          - Rec_No=4, Code=DEV, Father_No=3, Name=开发组", tree);
            // Path 0/1 picks the second child of the first root node; the tree text then shows
            // that department's name after "选择部门 - ".
            Assert.Contains("选择部门 - 信息部", s.Run("pick tvFeature 0/1\ntree"));
            s.Run("click OKButton#2");
            // The box receives Rec_No:Name, so 信息部 gives "3:信息部"; the DEV row above has
            // Father_No=3 under it.
            Assert.Equal("3:信息部", s.Run("print txtDeptroleDeptDirect").Trim());
        }

        [Fact]
        public void DepartmentOkWithNothingChosenShowsMessageAndCancelWritesNothing()
        {
            Session s = new Session();
            s.Run(Approver + "click rdobtnDefineType4\ntype txtDeptroleDeptDirect 旧值\nclick btnDeptroleDeptDirect");
            // OK with no department picked only shows the message, and the dialog stays in the
            // tree.
            Assert.Contains("请您选择一个部门！", s.Run("click OKButton#2"));
            Assert.Contains("CWSelectDepartment", s.Run("tree"));
            // A department is picked but then cancelled, so the box keeps 旧值.
            s.Run("pick tvFeature 0\nclick CancelButton#2");
            Assert.DoesNotContain("CWSelectDepartment", s.Run("tree"));
            Assert.Equal("旧值", s.Run("print txtDeptroleDeptDirect").Trim());
        }

        [Fact]
        public void EmployeeDialogPagesEightAndStaysOnLastPage()
        {
            Session s = new Session();
            s.Run(Approver + "click btnDirectEmp");
            // The first page holds 8 rows, and the last page holds the remaining 2.
            Assert.Equal(8, Rows(s, "grdEmployee").Length);
            s.Run("click btnNext");
            Assert.Equal(new[] { "钱一", "陈二" }, Rows(s, "grdEmployee"));
            s.Run("click btnNext");
            Assert.Equal(new[] { "钱一", "陈二" }, Rows(s, "grdEmployee"));
            // PageIndex counts from 1, so the second page reads 2 even after a further click on
            // 下一个.
            Assert.Equal(2, ((Pager)((StackPanel)s.Find("spPager")).Children[0]).PageIndex);
            s.Run("pick grdEmployee 1\nclick OKButton#2");
            // Row 1 of page 2 is the tenth employee, written as "10:陈二".
            Assert.Equal("10:陈二", s.Run("print txtDirectEmp").Trim());
        }

        [Fact]
        public void PageButtonsAndPreviousOnFirstPage()
        {
            Session s = new Session();
            s.Run(Approver + "click btnDirectEmp\nclick btnPage2");
            Assert.Equal(new[] { "钱一", "陈二" }, Rows(s, "grdEmployee"));
            // The second 上一个 click on page 1 stays on page 1.
            s.Run("click btnPrevious\nclick btnPrevious");
            Assert.Equal("张三", Rows(s, "grdEmployee").First());
            Assert.Equal(1, ((Pager)((StackPanel)s.Find("spPager")).Children[0]).PageIndex);
        }

        [Fact]
        public void EmployeeOkWithoutRowAndCancelKeepTheBox()
        {
            Session s = new Session();
            // Neither OK without a row nor Cancel after picking a row changes the box.
            s.Run(Approver + "type txtDirectEmp 旧值\nclick btnDirectEmp\nclick OKButton#2\nclick btnDirectEmp\npick grdEmployee 0\nclick CancelButton#2");
            Assert.Equal("旧值", s.Run("print txtDirectEmp").Trim());
        }

        [Fact]
        public void RoleDialogsListOnlyTheirCatalogueAndWriteChosenRole()
        {
            Session s = new Session();
            // One page each, so 后一个 stays on it.
            s.Run(Approver + "click rdobtnDefineType3\nclick btnEmproleRole\nclick btnNext");
            // The employee-role picker lists only its own two roles.
            Assert.Equal(new[] { "经理", "审核员" }, Rows(s, "grdRole"));
            s.Run("pick grdRole 1\nclick OKButton#2");
            Assert.Equal("2:审核员", s.Run("print txtEmproleRole").Trim());

            s.Run("click rdobtnDefineType4\nclick btnDeptroleRole\nclick btnNext");
            Assert.Equal(new[] { "部门负责人", "部门秘书" }, Rows(s, "grdRole"));
            s.Run("pick grdRole 0\nclick OKButton#2");
            // The value written is the role's number and name; the first department role is number
            // 3.
            Assert.Equal("3:部门负责人", s.Run("print txtDeptroleRole").Trim());
        }
    }
}
