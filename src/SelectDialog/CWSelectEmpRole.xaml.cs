/*
 * Shows roles from WF11DataCenter in a grid eight rows at a time and, when built with a text box,
 * writes the picked role into that box after closing. On load, the role records are filtered into
 * lstRole, a Pager is built and the first page is shown. Pager clicks move the shared _skip offset
 * and show a new slice of lstRole. OK and Cancel only set DialogResult, which closes the window
 * and runs CloseComplete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Workflow11.Designer.Utils;
using System.Xml.Linq;
using Workflow11.Designer.UControls;
using System.Windows.Markup;

namespace Workflow11.Designer.SelectDialog
{
    public partial class CWSelectEmpRole : ChildWindow
    {
        /// <summary>
        /// Holds every loaded role; each page shown in the grid is a Skip/Take slice of it.
        /// </summary>
        List<WF11Role> lstRole = new List<WF11Role>();
        int _pageSize = 8; //一页记录
        /// <summary>
        /// Index of the first role on the current page, always a multiple of _pageSize after
        /// clamping.
        /// </summary>
        int _skip = 0;
        /// <summary>
        /// Target box for the result; null means the dialog only exposes SelectResult.
        /// </summary>
        TextBox txtRole = null;
        public CWSelectEmpRole()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CWSelectEmpRole_Loaded);
            this.Closed += new EventHandler(CloseComplete);
        }

        public CWSelectEmpRole(TextBox txtRole)
            : this()            
        {
            this.txtRole = txtRole;
        }
        protected void CWSelectEmpRole_Loaded(object sender, RoutedEventArgs e)
        {
            XDocument xdoc = WF11DataCenter.GetRole();
            // Keeps only records whose catalog_no child is "1" and takes the parent element, which
            // is the whole role record.
            var items = from item in xdoc.Descendants("catalog_no")
                        where item.Value == "1"
                        select item.Parent;
            WF11Role role;
            foreach (XElement item in items)
            {
                role = new WF11Role();
                // Passes the record's XML text and a new role to XmlUtils.XMLToModel.
                XmlUtils.XMLToModel(item.ToString(), role);
                lstRole.Add(role);
            }

            //分页           
            int pageCount = lstRole.Count / _pageSize;
            if (lstRole.Count % _pageSize != 0)
                pageCount++;
            Pager PagerControl = new Pager(pageCount, 2);
            PagerControl.Click += new Pager.PagerButtonClick(this.PagerControl_Click);
            if (_skip == 0)
                PagerControl.PageIndex = 1;
            else
                PagerControl.PageIndex = _skip / _pageSize + 1;
            grdRole.ItemsSource = lstRole.Skip<WF11Role>(_skip).Take<WF11Role>(_pageSize);
            spPager.Children.Clear();
            spPager.Children.Add(PagerControl);
        }

        public string SelectResult
        {
            get
            {
                if (this.grdRole.SelectedItem != null)
                {
                    WF11Role role = (WF11Role)this.grdRole.SelectedItem;
                    // For example, rec_no "5" and name "Admin" give "5:Admin".
                    return string.Format("{0}:{1}", role.rec_no, role.name);
                }
                else
                    return string.Empty;
            }
        }

        private void CloseComplete(object sender, EventArgs e)
        {
            if (txtRole == null)
                return;
            CWSelectEmpRole cwRole = (CWSelectEmpRole)sender;
            // Cancel, or OK with no row selected, leaves the text unchanged.
            if (cwRole.DialogResult == true)
            {
                string result = this.SelectResult;
                if (!string.IsNullOrEmpty(result))
                {
                    this.txtRole.Text = result;

                }
                
            }
            // Focus and selection return to the box whichever button closed the dialog.
            this.txtRole.Focus();
            this.txtRole.SelectAll();
            // Dropping the reference makes any later call return at the null check.
            this.txtRole = null;
        }
        protected void PagerControl_Click(object sender, RoutedEventArgs e)
        {
            Button btn = e.OriginalSource as Button;
            if (btn.Content.ToString() == "前一个")
                _skip -= _pageSize;
            else if (btn.Content.ToString() == "后一个")
                _skip += _pageSize;
            else
            {
                //跳段
                int.TryParse(btn.Content.ToString(), out _skip);
                // Converts the 1-based page number to an offset, so page 3 gives 3*8-8 = 16.
                _skip = _skip * _pageSize - _pageSize;
            }
            // "next" on the last page steps back onto it; "previous" on the first page and a
            // failed parse are clamped back to the first page.
            if (_skip >= lstRole.Count)
                _skip -= _pageSize;
            if (_skip < 0)
                _skip = 0;
            grdRole.ItemsSource = lstRole.Skip<WF11Role>(_skip).Take<WF11Role>(_pageSize);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
