/*
 * Holds a plain role data class plus static helpers that open selector child windows for a
 * department, an employee, an employee role or a department role. Each helper builds its window
 * with the caller's TextBox and calls Show, then returns without waiting. For departments,
 * CWSelectDepartment writes "Rec_No:Name" into that box when the window is closed with OK. One
 * employee overload also passes a close handler to the window.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using Workflow11.Designer.Utils;
using System.Windows.Controls;

namespace Workflow11.Designer.SelectDialog
{
    #region 角色

    /// <summary>
    /// Plain data holder for a role's number and name and its catalog number and name. The setters
    /// do no checking.
    /// </summary>
    public class WF11Role
    {
        private int _rec_no;
        private string _name;
        private int _catalog_no;
        private string _catalog_name;


        #region Public Properties
        public int rec_no
        {
            get { return _rec_no; }
            set { _rec_no = value; }
        }
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int catalog_no
        {
            get { return _catalog_no; }
            set { _catalog_no = value; }
        }
        public string catalog_name
        {
            get { return _catalog_name; }
            set { _catalog_name = value; }
        }
        #endregion 

    }

    #endregion

    /// <summary>
    /// 二次窗口
    /// </summary>
    public class SDUtils
    {
        /// <summary>
        /// 选择单个部门 - 多个地方需要使用
        /// </summary>
        /// <param name="txtDept">返回值文本框</param>
        public static void SelectSingleDepartment(TextBox txtDept)
        {
            // Show returns at once. The text box is filled later by the window's Closed handling,
            // and only after OK.
            CWSelectDepartment cwDept = new CWSelectDepartment(txtDept);
            cwDept.Show();
        }

        /// <summary>
        /// 选择单个职员
        /// </summary>
        /// <param name="txtEmployee">返回值文本框</param>
        public static void SelectSingleEmployee(TextBox txtEmployee)
        {
            CWSelectEmployee cwEmployee = new CWSelectEmployee(txtEmployee);
            cwEmployee.Show();
        }

        /// <summary>
        /// Same as the single-argument overload, but also hands the caller's close handler to the
        /// employee window.
        /// </summary>
        public static void SelectSingleEmployee(TextBox txtEmployee, EventHandler CloseEventHandler)
        {
            CWSelectEmployee cwEmployee = new CWSelectEmployee(txtEmployee, CloseEventHandler);
            cwEmployee.Show();
        }

        /// <summary>
        /// 选择单个角色
        /// </summary>
        /// <param name="txtEmpRole">返回值文本框</param>
        public static void SelectSingleEmpRole(TextBox txtEmpRole)
        {
            // Opens the employee-role selector with the target text box.
            CWSelectEmpRole cwEmpRole = new CWSelectEmpRole(txtEmpRole);
            cwEmpRole.Show();
        }

        /// <summary>
        /// 选择单个地区角色
        /// </summary>
        /// <param name="txtDeptRole">返回值文本框</param>
        public static void SelectSingleDeptRole(TextBox txtDeptRole)
        {
            // Opens the department-role selector with the target text box.
            CWSelectDeptRole cwDeptRole = new CWSelectDeptRole(txtDeptRole);
            cwDeptRole.Show();
        }
    }
}
