/*
 * Shows the roles whose catalog_no element equals "2" in a grid, eight per page, with a Pager
 * control below it. It can also write the chosen role into a text box passed to the constructor
 * when the window closes. When the window loads, the role XML is read into lstRole and the page
 * matching _skip is shown; each pager click changes _skip and slices the same list again.
 * CloseComplete runs on Closed and uses SelectResult to fill the text box when OK was pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Workflow11.Designer.UControls;
using Workflow11.Designer.Utils;

namespace Workflow11.Designer.SelectDialog
{
    public partial class CWSelectDeptRole : ChildWindow
    {
        #region 定义变量

        private List<WF11Role> lstRole = new List<WF11Role>();

        private int _pageSize = 8;

        private int _skip = 0;

        #endregion

        #region 公共属性

        /// <summary>
        /// Joins the selected role's rec_no and name with a colon, so role 7 named Manager gives
        /// "7:Manager"; the result is empty when no row is selected.
        /// </summary>
        public string SelectResult
        {
            get
            {
                if (grdRole.SelectedItem != null)
                {
                    var item = (WF11Role)grdRole.SelectedItem;
                    return string.Format("{0}:{1}", item.rec_no, item.name);
                }
                else return string.Empty;
            }
        }

        private TextBox txtDeptRole = null;

        #endregion

        #region 事件处理

        //加载分类编号为2的所有角色
        protected void CWSelectDeptRole_Loaded(object sender, RoutedEventArgs e)
        {
            var xdoc = WF11DataCenter.GetRole();
            // Takes the parent of each catalog_no element whose value is 2, so each match is a
            // whole role element that XMLToModel maps onto a new WF11Role.
            var xRoles = xdoc.Descendants("catalog_no").Where(item => item.Value == "2").Select(item => item.Parent);
            WF11Role objRole;
            foreach (var item in xRoles)
            {
                objRole = new WF11Role();
                XmlUtils.XMLToModel(item.ToString(), objRole);
                this.lstRole.Add(objRole);
            }
            // The page count rounds up: 17 roles give 17 / 8 = 2 with remainder 1, so 3 pages.
            var pageCount = lstRole.Count / _pageSize;
            if (lstRole.Count % _pageSize != 0) pageCount++;
            var pager = new Pager(pageCount, 2);
            pager.Click += new Pager.PagerButtonClick(PagerControl_Click);
            // A _skip of 16 gives page 16 / 8 + 1 = 3, which keeps the pager's highlighted page in
            // step with the slice shown below.
            if (_skip == 0) pager.PageIndex = 1;
            else pager.PageIndex = _skip / _pageSize + 1;
            this.grdRole.ItemsSource = lstRole.Skip(_skip).Take(_pageSize);
            this.spPager.Children.Clear();
            this.spPager.Children.Add(pager);
        }

        protected void PagerControl_Click(object sender, RoutedEventArgs e)
        {
            var btn = e.OriginalSource as Button;
            // Prev and next move by one page; both ends are clamped afterwards.
            if (btn.Content.ToString() == "前一个") _skip -= _pageSize;
            else if (btn.Content.ToString() == "后一个") _skip += _pageSize;
            else
            {
                // A numbered button turns page n into an offset of (n - 1) * 8, so page 3 gives
                // 16; text that does not parse yields 0, which becomes -8 and is then clamped to 0
                // below.
                int.TryParse(btn.Content.ToString(), out _skip);
                _skip = (_skip * _pageSize) - _pageSize;
            }
            // Keeps the last page the upper bound when "后一个" is clicked on it, and the first
            // page the lower bound when "前一个" is clicked on page 1.
            if (_skip >= lstRole.Count) _skip -= _pageSize;
            if (_skip < 0) _skip = 0;
            this.grdRole.ItemsSource = lstRole.Skip(_skip).Take(_pageSize);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #region 执行完成回填

        private void CloseComplete(object sender, EventArgs e)
        {
            // Only a window built with a text box writes back; otherwise closing does nothing
            // here.
            if (this.txtDeptRole == null) return;
            CWSelectDeptRole objCW = (CWSelectDeptRole)sender;
            string result;
            // A null DialogResult counts as not confirmed, so closing without OK leaves the text
            // unchanged. Focus and selection still move to the text box, and the reference is
            // cleared so a later close does nothing.
            if (objCW.DialogResult ?? false) //引入成功
            {
                result = this.SelectResult;
                if (!string.IsNullOrEmpty(result))
                {
                    this.txtDeptRole.Text = result;
                }
            }
            this.txtDeptRole.Focus();
            this.txtDeptRole.SelectAll();
            this.txtDeptRole = null;
        }

        #endregion

        #endregion

        #region 构造函数

        public CWSelectDeptRole()
        {
            InitializeComponent();
            // Both handlers are attached in this constructor, so every overload gets them; the
            // text box overload sets its field after this constructor runs.
            this.Loaded += new RoutedEventHandler(CWSelectDeptRole_Loaded);
            this.Closed += new System.EventHandler(CloseComplete);
        }

        public CWSelectDeptRole(TextBox txtDeptRole)
            : this()
        {
            this.txtDeptRole = txtDeptRole;
        }

        #endregion
    }
}
