/*
 * Drives the workflow designer through a scripted Session and checks both what the dialogs show
 * and what reaches the model. Start replays Flow to build three activities and two lines, selects
 * the first activity, and hands back its WF11Activity so assertions can read the stored approvers,
 * contactors and procedures. Each test sends click, type, pick and key commands, then reads
 * results through "print", "tree" or the activity's collections. The approver tests cover the
 * dialog title, approver ordering, the define-type panels, employee picking, and OK against
 * Cancel. The action tests cover contactor rows and stored procedures with their parameters.
 */
using System.Linq;
using System.Windows;
using Silverlight.Host;
using Workflow11.Designer.Elements;
using Xunit;

namespace Workflow11.Designer.Tests
{
    /// <summary>
    /// The approver dialog (CWActivityApprover) and the action dialog (CWActivityAction),
    /// opened from the activity panel of 新建活动1, which two lines link to 新建活动2 and 新建活动3.
    /// </summary>
    public class ActivityDialogTests
    {
        // Three activities (wf11Shape#5..#7 at 21,141 / 321,91 / 321,291, each 100x50), the line
        // wf11Shape#8 from #5 to #6 and wf11Shape#9 from #5 to #7; #5 is then selected.
        const string Flow = @"down wf11Shape#2 10,10
move 200,150
up 200,150
down wf11Shape#2 10,10
move 500,100
up 500,100
down wf11Shape#2 10,10
move 500,300
up 500,300
down ellipseBegin#1 10,10
move 300,300
up 300,300
down ellipseBegin#1 10,10
move 300,400
up 300,400
down ellipseBegin#2 392,232
move 70,165
up 70,165
down ellipseEnd#2 452,272
move 370,115
up 370,115
down ellipseBegin#3 392,332
move 70,170
up 70,170
down ellipseEnd#3 452,372
move 370,315
up 370,315
down wf11Shape#5 70,165
up 70,165";

        // Approve type 会签 (several approvers) for the selected activity.
        const string Several = "pick cboApproveType 1\n";

        /// <summary>
        /// Returns the session and, through the out parameter, the model element behind
        /// wf11Shape#5. Find gives the named shape inside the element, so the loop climbs Parent
        /// until it reaches the WF11Activity. The count check proves both lines in Flow really
        /// attached, which later tests rely on when they pick target activities by index.
        /// </summary>
        private static Session Start(out WF11Activity activity)
        {
            Session s = new Session();
            // A failure while building the flow stops here, not in a later and more confusing
            // assertion.
            NoError(s.Run(Flow));
            DependencyObject d = s.Find("wf11Shape#5");
            while (!(d is WF11Activity)) d = ((FrameworkElement)d).Parent;
            activity = (WF11Activity)d;
            Assert.Equal(2, activity.FollowWF11Activitys.Count);
            return s;
        }

        // The app reports an exception as "Unhandled Error in Silverlight Application …", the host
        // one the app leaves unhandled as "unhandled: …".
        private static void NoError(string output)
        {
            // Matching "nhandled" without its first letter catches both spellings, "Unhandled
            // Error" and "unhandled:".
            Assert.DoesNotContain("nhandled", output);
        }

        private static bool Shown(Session s, string name)
        {
            // Only Visible counts as shown, so a collapsed panel reads as hidden.
            return s.Find(name).Visibility == Visibility.Visible;
        }

        #region 审批人

        [Fact]
        public void ApproverDialogOpensTitledWithActivityAndApproveType()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // The tree dump lists the open dialog with its title in quotes and each list item as a
            // "- text" line.
            string tree = s.Run("click btnApprover\ntree");
            // With the default approve type 串签, the title joins the activity name and that type's
            // label.
            Assert.Contains("CWActivityApprover \"新建活动1 - 串签审批人设置\"", tree);
            // Removing \r makes the expected "\n" match whatever line ending the dump uses. The
            // newline also stops a title such as 审批人10 from matching.
            Assert.Contains("- 审批人1\n", tree.Replace("\r", ""));
            Assert.DoesNotContain("- 审批人2", tree);
        }

        [Fact]
        public void SecondApproverOnlyOnSeveralApproversActivity()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // The default type allows one approver, so adding a second shows the message and the
            // list stays at one.
            Assert.Contains("审批环节<新建活动1>是串签环节，只能定义一个审批人！", s.Run("click btnApprover\nclick btnAddApprover"));
            Assert.DoesNotContain("- 审批人2", s.Run("tree"));
            // Cancel closes the dialog. Switching the panel's type to 会签 and reopening then lets
            // the add succeed, and the list prints the new 审批人2.
            s.Run("click CancelButton\n" + Several + "click btnApprover\nclick btnAddApprover");
            Assert.Equal("审批人2", s.Run("print lstApprovers").Trim());
            Assert.Contains("- 审批人1\n", s.Run("tree").Replace("\r", ""));
        }

        [Fact]
        public void UsedOrderShowsMessageAndEmptyOrderIsIgnored()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            s.Run(Several + "click btnApprover\nclick btnAddApprover");
            // Order 1 already belongs to the first approver, so Enter shows the message and the
            // box goes back to 2.
            Assert.Contains("审批顺序为1的审批人已经存在，请输入别的审批顺序！", s.Run("type txtOrder#2 1\nkey Enter"));
            Assert.Equal("2", s.Run("print txtOrder#2").Trim());
            // An emptied order is dropped without any message, and the box again reads 2.
            string output = s.Run("type txtOrder#2 \nkey Enter\nprint txtOrder#2");
            Assert.DoesNotContain("审批顺序", output);
            Assert.Equal("2", output.Trim());
            // A free order moves the approver: 3 sorts after 1 and its default title follows.
            Assert.Equal("审批人3", s.Run("type txtOrder#2 3\nkey Enter\nprint lstApprovers").Trim());
        }

        [Fact]
        public void DefineTypeShowsOnlyItsPanel()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // Define type 3 shows only its own border. Type 1 has no border among 2 to 4, so after
            // it all three stay hidden.
            s.Run("click btnApprover\nclick rdobtnDefineType3");
            Assert.True(Shown(s, "borderDefineType3"));
            Assert.False(Shown(s, "borderDefineType2") || Shown(s, "borderDefineType4"));
            s.Run("click rdobtnDefineType1");
            Assert.False(Shown(s, "borderDefineType2") || Shown(s, "borderDefineType3") || Shown(s, "borderDefineType4"));
        }

        [Fact]
        public void DirectEmpIsChosenThroughEmployeeDialog()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // btnDirectEmp opens an employee dialog. Both dialogs then have an OK button, so
            // OKButton#2 closes the picker and writes "id:name" for row 1 into txtDirectEmp.
            s.Run("click btnApprover\nclick btnDirectEmp\npick grdEmployee 1\nclick OKButton#2");
            Assert.Equal("2:李四", s.Run("print txtDirectEmp").Trim());
            // The value reaches the model only on the approver dialog's own OK, and Single also
            // proves that one approver is stored.
            s.Run("click OKButton");
            Assert.Equal("2:李四", activity.ActivityApprovers.Single().direct_emp);
        }

        [Fact]
        public void OkFillsTxtApproverAndCancelLeavesApprovers()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // The titles of all approvers are joined with commas into txtApprover.
            s.Run(Several + "click btnApprover\nclick btnAddApprover\ntype txtApproverTitle 复核\nkey Enter\nclick OKButton");
            Assert.Equal("审批人1,复核", s.Run("print txtApprover").Trim());

            // A title, a define type, a direct employee and a deletion are all changed and then
            // cancelled. Model and panel must keep exactly what the earlier OK stored: type 1 and
            // an empty direct_emp for every approver.
            s.Run("click btnApprover\ntype txtApproverTitle 改过\nkey Enter\nclick rdobtnDefineType4\ntype txtDirectEmp 9:钱一\nclick btnDeleteApprover\nclick CancelButton");
            Assert.Equal("审批人1,复核", activity.GetApproverText());
            Assert.All(activity.ActivityApprovers, a => Assert.Equal(1, a.define_type));
            Assert.All(activity.ActivityApprovers, a => Assert.Equal(string.Empty, a.direct_emp));
            Assert.Equal("审批人1,复核", s.Run("print txtApprover").Trim());
        }

        [Fact]
        public void StoredDefaultTitleFollowsOrderAfterReopen()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // The first OK stores approver 1 with its default title. Reopening and changing its
            // order to 5 still renames it, so the stored default title follows the order.
            s.Run("click btnApprover\nclick OKButton\nclick btnApprover\ntype txtOrder#2 5\nkey Enter\nclick OKButton");
            Assert.Equal("审批人5", s.Run("print txtApprover").Trim());
        }

        [Fact]
        public void OnlyApproverCannotBeDeleted()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // Deleting the only approver is refused, and the message names it.
            Assert.Contains("只有一个审批人，不能删除审批人<审批人1>", s.Run("click btnApprover\nclick btnDeleteApprover"));
        }

        #endregion

        #region 目标环节

        [Fact]
        public void DeletedTargetShowsAsNoSelectionInBothDialogs()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // Define type 3 takes entry 1 of cboEmproleOrder, and the action dialog gets a
            // contactor and target 1. The approver combo then prints 新建活动3.
            s.Run("click btnApprover\nclick rdobtnDefineType3\npick cboEmproleOrder 1\nclick OKButton");
            s.Run("click btnAction\npick cboContactor1 0\npick cboActivity1 1\nclick OKButton");
            Assert.Equal("新建活动3", s.Run("click btnApprover\nprint cboEmproleOrder\nclick CancelButton").Trim());

            // Select the line to 新建活动3 and delete it.
            s.Run("down lineCenter#3 200,245\nup 200,245\nkey Delete\ndown wf11Shape#5 70,165\nup 70,165");
            // Removing the line also drops 新建活动3 from the follow activities.
            Assert.Single(activity.FollowWF11Activitys);

            // Reopening must neither throw nor show a stale name. Combos that pointed at the
            // removed target print empty, while the contactor choice survives.
            string output = s.Run("click btnApprover\ntree");
            NoError(output);
            Assert.Contains("CWActivityApprover", output);
            Assert.Equal(string.Empty, s.Run("print cboEmproleOrder").Trim());
            s.Run("click CancelButton");

            output = s.Run("click btnAction\ntree");
            NoError(output);
            Assert.Contains("CWActivityAction", output);
            Assert.Equal("contactor_01", s.Run("print cboContactor1").Trim());
            Assert.Equal(string.Empty, s.Run("print cboActivity1").Trim());
        }

        #endregion

        #region 动作

        [Fact]
        public void ContactorAndProcedureAreStoredAndDeletionsKept()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // Contactor index 2 and target index 0 are picked, then one procedure with one
            // parameter of value type index 0 is added, all committed by OK.
            s.Run(@"click btnAction
pick cboContactor1 2
pick cboActivity1 0
click btnAddProcdure
click btnAddParam
type txtParamName1 p_id
pick cboParamValueType1 0
type txtParamValue1 7
click OKButton");
            WF11ActivityContactor contactor = activity.ActivityContactors.Single();
            // Contactor index 2 is stored as contactor_03.
            Assert.Equal("contactor_03", contactor.Contactor);
            // Target index 0 is stored as the first key of FollowWF11Activitys.
            Assert.Equal(activity.FollowWF11Activitys.Keys.First(), contactor.Activity);
            WF11ActivityProcedure procedure = activity.ActivityProcedures.Single();
            // A newly added procedure keeps the default name Procedure1, and value type index 0 is
            // stored as 数字.
            Assert.Equal("Procedure1", procedure.ProcName);
            ProcedureParem param = procedure.ProcedureParams.Single();
            Assert.Equal(new[] { "p_id", "数字", "7" }, new[] { param.ParamName, param.ParamValueType, param.ParamValue });

            // Deleting both rows and pressing OK empties both collections.
            s.Run("click btnAction\nclick btnDeleteContactor1\nclick btnDeleteProcdure\nclick OKButton");
            Assert.Empty(activity.ActivityContactors);
            Assert.Empty(activity.ActivityProcedures);
        }

        [Fact]
        public void ProcedureWithoutNameShowsMessage()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // A blank name is refused on Enter and again before a parameter is added, and the box
            // falls back to Procedure1.
            Assert.Contains("存储过程名称不能为空！", s.Run("click btnAction\nclick btnAddProcdure\ntype txtProcName \nkey Enter"));
            Assert.Contains("存储过程名称不能为空！", s.Run("type txtProcName \nclick btnAddParam"));
            Assert.Equal("Procedure1", s.Run("print txtProcName").Trim());
        }

        [Fact]
        public void ParameterWithoutValueRefusesOk()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // A parameter with only a name blocks OK. Nothing is stored, and the dialog stays
            // open.
            Assert.Contains("请您填写完整存储过程Procedure1的参数！", s.Run("click btnAction\nclick btnAddProcdure\nclick btnAddParam\ntype txtParamName1 p\nclick OKButton"));
            Assert.Empty(activity.ActivityProcedures);
            Assert.Contains("CWActivityAction", s.Run("tree"));
        }

        [Fact]
        public void CancelLeavesProcedureNameAndParameters()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            s.Run("click btnAction\nclick btnAddProcdure\nclick btnAddParam\ntype txtParamName1 p\npick cboParamValueType1 1\ntype txtParamValue1 v\nclick OKButton");
            // A rename, a changed value and an added parameter are all dropped by Cancel, leaving
            // the procedure as first committed.
            s.Run("click btnAction\ntype txtProcName sp_x\nkey Enter\ntype txtParamValue1 w\nclick btnAddParam\nclick CancelButton");
            WF11ActivityProcedure procedure = activity.ActivityProcedures.Single();
            Assert.Equal("Procedure1", procedure.ProcName);
            Assert.Equal("v", procedure.ProcedureParams.Single().ParamValue);
        }

        [Fact]
        public void OkKeepsRowDeletionsAndMultiTick()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // Two contactor rows are filled, row 2 with contactor 1 and target 1.
            s.Run("click btnAction\npick cboContactor1 0\npick cboActivity1 0\nclick btnAddContactor1\npick cboContactor2 1\npick cboActivity2 1\nclick OKButton");
            Assert.Equal(2, activity.ActivityContactors.Count);

            // Only ticking 多 on a stored row.
            s.Run("click btnAction\nclick chkContactor2\nclick OKButton");
            // Multi is read per row in stored order, so only row 2 is ticked.
            Assert.Equal(new[] { false, true }, activity.ActivityContactors.Select(c => c.Multi));

            // Removing one of several rows.
            s.Run("click btnAction\nclick btnDeleteContactor1\nclick OKButton");
            // Deleting row 1 of two leaves the row that held contactor_02.
            Assert.Equal("contactor_02", activity.ActivityContactors.Single().Contactor);
        }

        [Fact]
        public void DeletedOnlyProcedureIsNoLongerEdited()
        {
            WF11Activity activity;
            Session s = Start(out activity);
            // After the only procedure is deleted, later edits to its name and parameters must not
            // throw or bring it back, and reopening shows no parameter rows.
            string output = s.Run("click btnAction\nclick btnAddProcdure\nclick btnDeleteProcdure\ntype txtProcName sp_y\nkey Enter\nclick btnAddParam\nclick OKButton");
            NoError(output);
            Assert.Empty(activity.ActivityProcedures);
            Assert.DoesNotContain("txtParamName", s.Run("click btnAction\ntree"));
        }

        #endregion
    }
}
