/*
 * Holds one approver entry as plain get/set properties, with no checks or links between them:
 * three number keys, an order that starts at 1, a title, and groups of string and number settings
 * prefixed direct_, emprole_ and deptrole_. Number codes start at 1 or 0, and strings start empty,
 * except the title, which starts null.
 */
using System.Windows.Controls;

namespace Workflow11.Designer.Elements
{
    public class WF11ActivityApprover
    {
        #region 实体属性
        private int _rec_no = 0;
        public int rec_no
        {
            get { return _rec_no; }
            set { _rec_no = value; }
        }

        private int _tmp_no = 0;
        public int tmp_no
        {
            get { return _tmp_no; }
            set { _tmp_no = value; }
        }

        private int _node_order = 0;
        public int node_order
        {
            get { return _node_order; }
            set { _node_order = value; }
        }

        private int _order = 1;
        public int order
        {
            get { return _order; }
            set { _order = value; }
        }

        private string _approver_title = null;
        public string approver_title
        {
            // When no title is stored, the getter builds one from order, so an approver with order
            // 3 and a null or empty title reads as 审批人3. Setting an empty string brings the
            // default back, and the default follows any later change to order.
            get { if (string.IsNullOrEmpty(_approver_title)) return string.Format("审批人{0}", this.order); else return _approver_title; }
            set { this._approver_title = value; }
        }

        /// <summary>
        /// define_type, deptrole_dept_type and deptrole_search are number codes that start at 1;
        /// nothing in this class limits their range or ties them to the string fields.
        /// </summary>
        private int _define_type = 1;
        public int define_type
        {
            get { return _define_type; }
            set { _define_type = value; }
        }

        private string _direct_emp = string.Empty;
        public string direct_emp
        {
            get { return _direct_emp; }
            set { _direct_emp = value; }
        }

        private string _emprole_order = string.Empty;
        public string emprole_order
        {
            get { return _emprole_order; }
            set { _emprole_order = value; }
        }

        private string _emprole_role = string.Empty;
        public string emprole_role
        {
            get { return _emprole_role; }
            set { _emprole_role = value; }
        }

        private int _deptrole_dept_type = 1;
        public int deptrole_dept_type
        {
            get { return _deptrole_dept_type; }
            set { _deptrole_dept_type = value; }
        }

        private string _deptrole_dept_direct = string.Empty;
        public string deptrole_dept_direct
        {
            get { return _deptrole_dept_direct; }
            set { _deptrole_dept_direct = value; }
        }

        private string _deptrole_dept_order = string.Empty;
        public string deptrole_dept_order
        {
            get { return _deptrole_dept_order; }
            set { _deptrole_dept_order = value; }
        }

        private string _deptrole_role = string.Empty;
        public string deptrole_role
        {
            get { return _deptrole_role; }
            set { _deptrole_role = value; }
        }

        private int _deptrole_search = 1;
        public int deptrole_search
        {
            get { return _deptrole_search; }
            set { _deptrole_search = value; }
        }
        #endregion
    }
}
