/*
 * Lets the user pick one employee from a paged grid and, when OK closes the dialog, writes the
 * choice into a caller's TextBox. On load it turns each WF11Employee element from WF11DataCenter
 * into a model through XmlUtils.XMLToModel, then shows _pageSize rows at a time. _skip, the offset
 * of the first shown row, is shared by the load handler and the pager handler. Closing runs
 * CloseComplete before any handler passed to the constructor, because CloseComplete is subscribed
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Workflow11.Designer.Utils;
using Workflow11.Designer.UControls;

namespace Workflow11.Designer.SelectDialog
{
    public partial class CWSelectEmployee : ChildWindow
    {
        List<WF11Employee> lstEmployee = new List<WF11Employee>();

        private int _pageSize = 8;

        /// <summary>
        /// Index of the first row shown; it stays a multiple of _pageSize after every pager click.
        /// </summary>
        private int _skip = 0;

        /// <summary>
        /// Maps query field keys to the captions shown in cboQry; the first entry is selected on
        /// load.
        /// </summary>
        public static Dictionary<string, string> QryItemForEmployee = new Dictionary<string, string>
                {
                    { "name" , "姓名" },
                    { "login_name" , "帐号" },
                    { "id" , "工号" }        
                };

        EventHandler CloseEventHandler = null;
        
        TextBox txtEmployee=null;
        
        public CWSelectEmployee()
        {
            InitializeComponent();

            this.Loaded += CWSelectEmployee_Loaded;

            this.Closed += CloseComplete;
        }
        

        public CWSelectEmployee(TextBox txtEmployee)
            : this()
        {
            this.txtEmployee = txtEmployee;
            
        }

        /// <summary>
        /// The caller's handler is added after CloseComplete, so it runs after the TextBox has been
        /// updated.
        /// </summary>
        public CWSelectEmployee(TextBox txtEmployee,EventHandler CloseEventHandler)
            : this(txtEmployee)
        {
            this.CloseEventHandler = CloseEventHandler;

            if (CloseEventHandler != null)
                this.Closed += this.CloseEventHandler;
        }

        protected void CWSelectEmployee_Loaded(object sender, RoutedEventArgs e)
        {
            cboQry.ItemsSource = QryItemForEmployee;
            cboQry.SelectedIndex = 0;

            XDocument doc= WF11DataCenter.GetEmployee();

            var results = from item in doc.Descendants("WF11Employee")
                          select item;

            foreach (var node in results)
            {
                WF11Employee em = new WF11Employee();
                XmlUtils.XMLToModel(node.ToString(), em);
                lstEmployee.Add(em);
            }

            // The page count rounds up: 17 employees give 17 / 8 = 2 full pages plus one partial
            // page, so 3.
            int pageCount = lstEmployee.Count / _pageSize;
            if (lstEmployee.Count % _pageSize != 0)
                pageCount++;

            Pager pager = new Pager(pageCount,2);
            pager.Click += PagerControl_Click;
            // With _skip at 16 this selects page 16 / 8 + 1 = 3.
            if (_skip == 0)
                pager.PageIndex = 1;
            else
                pager.PageIndex = (_skip / _pageSize) + 1;

            grdEmployee.ItemsSource = lstEmployee.Skip(_skip).Take(_pageSize);
            
            spPager.Children.Clear();
            spPager.Children.Add(pager);
        }


        /// <summary>
        /// Formats the selected row as "rec_no:name", or returns an empty string when no row is
        /// selected.
        /// </summary>
        public string SelectResult
        {
            get
            {
                if (grdEmployee.SelectedItem != null)
                {
                    WF11Employee em = (WF11Employee)grdEmployee.SelectedItem;
                    return string.Format("{0}:{1}", em.rec_no, em.name);
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Leaves the TextBox text unchanged on Cancel or when no row is selected, but still
        /// focuses it and selects its text.
        /// </summary>
        private void CloseComplete(object sender, EventArgs e)
        {
            if (txtEmployee == null)
                return;

            CWSelectEmployee dialog=(CWSelectEmployee)sender;
            if (dialog.DialogResult == true)
            {
                string selectItem = SelectResult;

                if (!string.IsNullOrEmpty(selectItem))
                {
                    txtEmployee.Text = selectItem;
                }
            }

            txtEmployee.Focus();
            txtEmployee.SelectAll();
            // Dropping the reference makes any later close of this dialog return at once.
            txtEmployee = null;
        }

        protected void PagerControl_Click(object sender, RoutedEventArgs e)
        {
            Button btnSelect = e.OriginalSource as Button;

            if (btnSelect.Content.ToString() == "前一个")
            {
                _skip -= _pageSize;
            }
            else if (btnSelect.Content.ToString() == "后一个")
            {
                _skip += _pageSize;
            }
            else
            {
                
                // A caption that is not a number leaves _skip at 0, which gives -8 below and is
                // clamped back to the first page.
                Int32.TryParse(btnSelect.Content.ToString(), out _skip);

                // Page n starts at row (n - 1) * 8, so the button 3 sets _skip to 16.
                _skip = (_skip * _pageSize) - _pageSize;
            }
            // 后一个 on the last page steps back onto it.
            if (_skip >= lstEmployee.Count)
                _skip -= _pageSize;
            // A 前一个 click on the first page arrives here at -8 and stays on page one.
            if (_skip < 0)
                _skip = 0;

            grdEmployee.ItemsSource = lstEmployee.Skip(_skip).Take(_pageSize);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult=true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnDept_Click(object sender, RoutedEventArgs e)
        {
            SDUtils.SelectSingleDepartment(txtDept);
        }
    }
}
