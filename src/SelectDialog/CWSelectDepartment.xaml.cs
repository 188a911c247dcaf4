/*
 * Child window that lets the user pick one department from a tree built from the XML returned by
 * WF11DataCenter.GetDepartment. The constructor binds the tree and sets the title. Choosing a tree
 * node updates WF11Department and the title. OK requires a selection and sets DialogResult, which
 * closes the window. The Closed handler then writes SelectResult into the text box given to the
 * constructor, if any, focuses it and drops the reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Workflow11.Designer.Utils;

namespace Workflow11.Designer.SelectDialog
{
    public partial class CWSelectDepartment : ChildWindow
    {
        #region 定义字段

        WF11Department _wf11Department = null;

        /// <summary>
        /// Text box that receives the result. It is null after the parameterless constructor, and
        /// then CloseComplete returns at once.
        /// </summary>
        private TextBox txtDept = null;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数 - 设计时使用
        /// </summary>
        public CWSelectDepartment()
        {
            InitializeComponent();

            // Subscribed here so both constructors get the close handling.
            this.Closed += new EventHandler(CloseComplete);

            //数据绑定
            BindData();
            SetTitle();
        }

        /// <summary>
        /// 构造函数 - 给定要设置的文本框
        /// </summary>
        /// <param name="txtDept">文本框</param>
        public CWSelectDepartment(TextBox txtDept)
            : this()
        {
            // Assigned after this() has already bound the data and set the title, neither of which
            // reads it.
            this.txtDept = txtDept;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 部门 - 多个地方需要使用
        /// </summary>
        public WF11Department WF11Department
        {
            get { return _wf11Department; }
            set { _wf11Department = value; }
        }

        /// <summary>
        /// 选择器选择的结果
        /// </summary>
        public string SelectResult
        {
            get
            {
                // Example: Rec_No 12 and Name Sales give "12:Sales". With no selection the result
                // is an empty string.
                if (this.WF11Department != null)
                    return string.Format("{0}:{1}", this.WF11Department.Rec_No, this.WF11Department.Name);
                else
                    return string.Empty;
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 设置标题
        /// </summary>
        private void SetTitle()
        {
            if (this.WF11Department != null)
                base.Title = string.Format("选择部门 - {0}", this.WF11Department.Name);
            else
                base.Title = "选择部门 - 未选择";
        }

        /// <summary>
        /// 在窗体显示的时候，调用后台数据
        /// </summary>
        private void BindData()
        {
            //Onwer Department
            WF11Department pwf11Department = new WF11Department();

            //Onwer Department 
            XDocument xDepartment = WF11DataCenter.GetDepartment();

            // Roots are departments whose father_no element holds "0". Parent returns the
            // department element that contains that father_no.
            IEnumerable<XElement> xDepartments = from item in xDepartment.Descendants("father_no")
                                                 where item.Value == "0"
                                                 select item.Parent;

            foreach (XElement xdep in xDepartments)
            {
                WF11Department wf11Department = new WF11Department();
                // The model must be filled from the element's XML before CreateSubDepartment reads
                // its Rec_No to find children.
                XmlUtils.XMLToModel(xdep.ToString(), wf11Department);
                CreateSubDepartment(xDepartment, wf11Department);
                pwf11Department.SubDepartments.Add(wf11Department);
            }

            // Only the top-level list is bound; the holder object itself never appears in the
            // tree.
            tvFeature.ItemsSource = pwf11Department.SubDepartments;
        }

        private void CreateSubDepartment(XDocument xDepartment, WF11Department pwf11Department)
        {
            // Each call rescans every father_no in the document for this department's Rec_No, then
            // recurses depth-first, so the tree's depth follows the nesting in the data.
            IEnumerable<XElement> subXDepartments = from item in xDepartment.Descendants("father_no")
                                                    where item.Value == pwf11Department.Rec_No.ToString()
                                                    select item.Parent;

            foreach (XElement subxdep in subXDepartments)
            {
                WF11Department subDepartment = new WF11Department();
                XmlUtils.XMLToModel(subxdep.ToString(), subDepartment);
                CreateSubDepartment(xDepartment, subDepartment);
                pwf11Department.SubDepartments.Add(subDepartment);
            }
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// 直接关闭时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseComplete(object sender, EventArgs e)
        {
            if (this.txtDept == null) return;
            //Closed
            CWSelectDepartment dlg = (CWSelectDepartment)sender;
            // DialogResult is a nullable bool. Only true writes the result; false or null leave
            // the text unchanged but still focus the box.
            if (dlg.DialogResult ?? false)
            {
                //数据
                this.txtDept.Text = dlg.SelectResult;
            }

            this.txtDept.Focus();
            this.txtDept.SelectAll();
            // Clearing the reference makes any later Closed call return at the first check.
            this.txtDept = null;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.WF11Department == null)
            {
                // The window stays open until a department is chosen or Cancel is pressed.
                MessageBox.Show("请您选择一个部门！");
                return;
            }

            // Setting DialogResult closes the ChildWindow and raises Closed, which runs
            // CloseComplete.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion

        private void tvFeature_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The cast relies on the tree items being the WF11Department objects bound in
            // BindData. A cleared selection sets null, and the title falls back to the unselected
            // text.
            this.WF11Department = (WF11Department)tvFeature.SelectedItem;
            SetTitle();
        }

    }
}
