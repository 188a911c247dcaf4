/*
 * Edits the approvers of one workflow step in a dialog and writes them back to the step only when
 * OK is pressed. BindData copies the step's approvers, sorted by order, into a working collection
 * that is bound to the list box. Selecting an entry makes it the current approver, and
 * BindApproverDefine loads its fields into the radio buttons, text boxes and combo boxes. Each
 * input's Click, KeyUp (Enter), LostFocus or DropDownClosed handler writes back into that current
 * approver. The working collection must stay sorted by unique order for the insert and gap logic
 * to work. OK replaces the step's approvers with the working copies before closing, and on close a
 * text box passed in by the caller receives the step's approver text if the dialog was accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Workflow11.Designer.Elements;
using Workflow11.Designer.SelectDialog;
using Workflow11.Designer.Utils;

namespace Workflow11.Designer.ElementProperty
{
    public partial class CWActivityApprover : ChildWindow
    {
        /// <summary>
        /// Text box that receives the approver text when the dialog closes; only the three-argument
        /// constructor sets it, and CloseComplete sets it back to null after using it.
        /// </summary>
        private TextBox txtActivityApporver = null;
        /// <summary>
        /// Working copies shown in lstApprovers, kept in ascending order with no two approvers
        /// sharing an order; because this is the list's ItemsSource, a list SelectedIndex indexes
        /// it directly.
        /// </summary>
        private ObservableCollection<WF11ActivityApprover> _wf11ActivityApprovers = new ObservableCollection<WF11ActivityApprover>();
        /// <summary>
        /// The step being edited; its ActivityApprovers is replaced by the working copies only when
        /// OK is pressed.
        /// </summary>
        private WF11Activity _wf11Activity;
        /// <summary>
        /// The approver currently selected in the list; every edit handler writes into it and does
        /// nothing while it is null, which it stays when no step was given.
        /// </summary>
        private WF11ActivityApprover _wf11ActivityApprover = null;

        public CWActivityApprover()
        {
            // Both other constructors chain to this one, so the close handler is hooked exactly
            // once on every construction path.
            InitializeComponent();
            this.Closed += new EventHandler(CloseComplete);
        }

        public CWActivityApprover(WF11Activity wf11Activity)
            : this()
        {
            _wf11Activity = wf11Activity;
            // A null step leaves the list unbound and the order box showing 0, with all definition
            // panels hidden.
            if (_wf11Activity != null)
                BindData();
            else
                ClearData();
        }

        public CWActivityApprover(WF11Activity wf11Activity, TextBox txtActivityApporver)
            : this(wf11Activity)
        {
            // The chained constructor has already bound the data by the time the text box is
            // stored; the box is only used later, on close.
            this.txtActivityApporver = txtActivityApporver;
        }

        #region 属性

        /// <summary>
        /// 环节审批人描述
        /// </summary>
        public string ApporverText
        {
            // Read from the step, not from the working copies, so it reflects the dialog's edits
            // only after SaveActivityApprover has put them on the step.
            get { return _wf11Activity.GetApproverText(); }
        }

        #endregion

        /// <summary>
        /// 弹出窗口关闭时执行
        /// </summary>
        private void CloseComplete(object sender, EventArgs e)
        {
            // Without a target text box there is nothing to update or focus.
            if (txtActivityApporver == null) return;

            CWActivityApprover d = (CWActivityApprover)sender;
            // OKButton_Click saves before setting DialogResult to true, so the text read below
            // already includes the edits; a false or unset result skips the update.
            if (d.DialogResult.HasValue && d.DialogResult.Value)
            {
                string approverText = this.ApporverText;
                // An empty description leaves the box's existing text as it was.
                if (!string.IsNullOrEmpty(approverText))
                {
                    txtActivityApporver.Text = approverText;
                }
            }

            // Focus and selection return to the box whether or not the dialog was accepted.
            txtActivityApporver.Focus();
            txtActivityApporver.SelectAll();
            // Clearing the reference makes any later call return at the first check.
            txtActivityApporver = null;
        }

        #region 绑定数据
        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindData()
        {
            // approve_type is used as an index into WF11Activity.ActivityType to name the kind of
            // approval in the window title.
            this.Title = string.Format("{0} - {1}审批人设置", _wf11Activity.Title, WF11Activity.ActivityType[_wf11Activity.ActivityProperty.approve_type]);

            if (_wf11Activity.ActivityApprovers.Count > 0)
            {
                // Approvers are shown sorted by order, which the insert and gap logic below relies
                // on. The dialog edits copies, so Cancel leaves the step's own approvers as they
                // were; OK puts the copies in their place.
                foreach (WF11ActivityApprover wf11ActivityApprover in _wf11Activity.ActivityApprovers.OrderBy(s => s.order))
                {
                    WF11ActivityApprover copy = new WF11ActivityApprover();
                    // The copy is made by serializing the original to XML and reading it back into
                    // a new object.
                    XmlUtils.XMLToModel(XmlUtils.ModelToXML(wf11ActivityApprover), copy);
                    // ModelToXML reads the shown title, so a defaulted 审批人{order} is made unset
                    // again and keeps following the order.
                    if (copy.approver_title == string.Format("审批人{0}", copy.order)) copy.approver_title = null;
                    // Copies are added in sorted order, so the working collection starts out
                    // sorted, as the order logic requires.
                    _wf11ActivityApprovers.Add(copy);
                }
            }

            // A step without approvers gets one blank approver with order 1, so the list always
            // has an entry to select and GetOrder's gap scan starts from 1.
            if (_wf11ActivityApprovers.Count == 0)
            {
                WF11ActivityApprover wf11ActivityApprover = new WF11ActivityApprover();
                wf11ActivityApprover.order = 1;
                _wf11ActivityApprovers.Add(wf11ActivityApprover);
            }

            // All three combo boxes list the same following steps; their items are
            // KeyValuePair<string, string> entries, and only the Key is stored on the approver.
            cboEmproleOrder.ItemsSource = _wf11Activity.FollowWF11Activitys;
            cboDeptroleDeptOrder1.ItemsSource = _wf11Activity.FollowWF11Activitys;
            cboDeptroleDeptOrder2.ItemsSource = _wf11Activity.FollowWF11Activitys;

            // The first approver is bound before the list gets its source; setting SelectedIndex
            // afterwards raises SelectionChanged, which binds the same approver again.
            this._wf11ActivityApprover = _wf11ActivityApprovers[0];
            BindApproverDefine(this._wf11ActivityApprover);

            lstApprovers.ItemsSource = _wf11ActivityApprovers;
            lstApprovers.SelectedIndex = 0;
        }
        #endregion

        #region 保存工作流活动审批人对象
        /// <summary>
        /// 保存工作流活动审批人对象
        /// </summary>
        private void SaveActivityApprover()
        {
            // The step's list is emptied and refilled in working order, so it ends up holding the
            // copies themselves in ascending order, and approvers deleted in the dialog are gone.
            _wf11Activity.ActivityApprovers.Clear();
            for (int i = 0; i < _wf11ActivityApprovers.Count; i++)
            {
                _wf11Activity.ActivityApprovers.Add(_wf11ActivityApprovers[i]);
            }
        }
        #endregion

        #region 清空数据
        /// <summary>
        /// 清空数据
        /// </summary>
        private void ClearData()
        {
            // No approver is current in this state, so these values are only shown and are never
            // written to an approver.
            txtOrder.Text = "0";
            txtApproverTitle.Text = string.Empty;
            SetDefineTypeVisibility(0);
        }
        #endregion

        #region 保存数据
        /// <summary>
        /// 保存数据
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Saving must come before DialogResult, because setting it closes the window and
            // CloseComplete reads the saved approvers.
            SaveActivityApprover();
            this.DialogResult = true;
        }

        /// <summary>
        /// 放弃保存
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window; CloseComplete then only refocuses the target
            // box, without changing its text.
            this.DialogResult = false;
        }
        #endregion

        #region 定义方式设置
        /// <summary>
        /// 设置定义方式
        /// </summary>
        private void SetDefineType(int defineType)
        {
            // All four are cleared first, so a type outside 1 to 4 leaves none of them checked.
            rdobtnDefineType1.IsChecked = false;
            rdobtnDefineType2.IsChecked = false;
            rdobtnDefineType3.IsChecked = false;
            rdobtnDefineType4.IsChecked = false;
            switch (defineType)
            {
                case 1:
                    rdobtnDefineType1.IsChecked = true;
                    break;
                case 2:
                    rdobtnDefineType2.IsChecked = true;
                    break;
                case 3:
                    rdobtnDefineType3.IsChecked = true;
                    break;
                case 4:
                    rdobtnDefineType4.IsChecked = true;
                    break;
            }
            // Setting IsChecked from code does not raise Click, so binding an approver never
            // writes its type back into it.
            SetDefineTypeVisibility(defineType);
        }

        /// <summary>
        /// 获取定义方式
        /// </summary>
        private int GetDefineType()
        {
            // If several were checked, the last true check wins; with none checked the result is
            // 0.
            int defineType = 0;
            if (rdobtnDefineType1.IsChecked.GetValueOrDefault())
                defineType = 1;
            if (rdobtnDefineType2.IsChecked.GetValueOrDefault())
                defineType = 2;
            if (rdobtnDefineType3.IsChecked.GetValueOrDefault())
                defineType = 3;
            if (rdobtnDefineType4.IsChecked.GetValueOrDefault())
                defineType = 4;
            return defineType;
        }

        /// <summary>
        /// 设置可视性
        /// </summary>
        private void SetDefineTypeVisibility(int defineType)
        {
            // Type 1 has no panel of its own here, so types 0 and 1 both leave all three panels
            // collapsed.
            borderDefineType2.Visibility = Visibility.Collapsed;
            borderDefineType3.Visibility = Visibility.Collapsed;
            borderDefineType4.Visibility = Visibility.Collapsed;
            switch (defineType)
            {
                case 2:
                    borderDefineType2.Visibility = Visibility.Visible;
                    break;
                case 3:
                    borderDefineType3.Visibility = Visibility.Visible;
                    break;
                case 4:
                    borderDefineType4.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 选项改变引发的事件
        /// </summary>
        private void rdobtnDefineType_Click(object sender, RoutedEventArgs e)
        {
            // The panel shown and the stored define_type are both taken from the same radio state,
            // so they agree after every click.
            SetDefineTypeVisibility(GetDefineType());
            if(_wf11ActivityApprover != null)
                _wf11ActivityApprover.define_type = GetDefineType();
        }
        #endregion

        #region 审批人定义
        /// <summary>
        /// 绑定审批人定义
        /// </summary>
        private void BindApproverDefine(WF11ActivityApprover wf11ActivityApprover)
        {
            if (wf11ActivityApprover == null) return;

            // Every shared input is overwritten from this approver, so nothing from the previously
            // selected approver remains on screen.
            txtOrder.Text = wf11ActivityApprover.order.ToString();
            txtApproverTitle.Text = wf11ActivityApprover.approver_title;

            //定义方式
            SetDefineType(wf11ActivityApprover.define_type);

            txtDirectEmp.Text = wf11ActivityApprover.direct_emp;



            //3-接收人指定角色的办理人定义-BEGIN-
            // A stored step that no longer follows this one (its line or step was deleted) shows as
            // no selection.
            if (!string.IsNullOrEmpty(wf11ActivityApprover.emprole_order) && _wf11Activity.FollowWF11Activitys.ContainsKey(wf11ActivityApprover.emprole_order))
            {
                // A new KeyValuePair matches the list entry because KeyValuePair is a struct
                // compared field by field, so both the key and the display text must equal the
                // entry's.
                cboEmproleOrder.SelectedItem = new KeyValuePair<string, string>(wf11ActivityApprover.emprole_order, _wf11Activity.FollowWF11Activitys[wf11ActivityApprover.emprole_order]);
            }
            else
            {
                cboEmproleOrder.SelectedIndex = -1;
            }


            txtEmproleRole.Text = wf11ActivityApprover.emprole_role;
            //3-接收人指定角色的办理人定义-END-



            //4-接收人指定的部门指定角色的办理人定义-BEGIN-
            SetDeptroleDeptType(wf11ActivityApprover.deptrole_dept_type);
            // This overload loads the inputs from the approver; the one-argument overload does the
            // opposite and writes a combo selection into the current approver.
            SetDeptroleDeptOrder(wf11ActivityApprover.deptrole_dept_type, wf11ActivityApprover);

            txtDeptroleRole.Text = wf11ActivityApprover.deptrole_role;

            SetDeptroleSerachType(wf11ActivityApprover.deptrole_search);
            //4-接收人指定的部门指定角色的办理人定义-END-
        }
        #endregion

        #region 审批人列表选择改变
        /// <summary>
        /// 审批人列表选择改变
        /// </summary>
        private void lstApprovers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected; the current approver then stays as it
            // was.
            if (lstApprovers.SelectedIndex != -1)
            {
                // The list box and the working collection share indexes because the collection is
                // the list's ItemsSource.
                _wf11ActivityApprover = _wf11ActivityApprovers[lstApprovers.SelectedIndex];
                BindApproverDefine(_wf11ActivityApprover);
            }
        }
        #endregion



        #region 审批顺序及审批人名称
        #region 审批顺序

        /// <summary>
        /// 改变审批顺序
        /// </summary>
        private void txtOrder_KeyUp(object sender, KeyEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (e.Key == Key.Enter)
            {
                // Moving focus to the window also makes txtOrder lose focus, and its LostFocus
                // handler runs the same move; whichever runs second finds the order already equal
                // and does nothing.
                this.Focus();
                // An empty box is refilled with the current order instead of being applied.
                if (string.IsNullOrEmpty(txtOrder.Text))
                    txtOrder.Text = _wf11ActivityApprover.order.ToString();
                else
                {
                    int order;
                    // TryParse accepts any int, so zero or negative values are taken and sort
                    // ahead of 1; text that is not a number falls back to the current order.
                    if (!int.TryParse(txtOrder.Text, out order))
                    {
                        txtOrder.Text = _wf11ActivityApprover.order.ToString();
                        order = _wf11ActivityApprover.order;
                    }
                    if (_wf11ActivityApprover.order != order)
                    {
                        // Because the new order differs from the current approver's own, a match
                        // here means another approver already uses it.
                        if (!CheckOrder(order))
                        {
                            // The index must be looked up by the old order before the next line
                            // overwrites it.
                            int index = GetIndexByOrderForDelete(_wf11ActivityApprover.order);

                            _wf11ActivityApprover.order = order;
                            // The approver is removed before the insert position is searched, so
                            // the search sees the list without it. Example: orders 1, 2, 4 with 1
                            // selected and 3 typed: index 0 is removed, leaving 2, 4; the first
                            // order at or above 3 is 4 at index 1, giving 2, 3, 4 with index 1
                            // selected.
                            _wf11ActivityApprovers.RemoveAt(index);

                            index = GetIndexByOrderForInsert(_wf11ActivityApprover.order);
                            if (index != -1)
                            {
                                _wf11ActivityApprovers.Insert(index, _wf11ActivityApprover);
                                // Selecting the new position raises SelectionChanged and rebinds
                                // the moved approver.
                                lstApprovers.SelectedIndex = index;
                            }
                            else
                            {
                                // No remaining order is at or above the new one, so it goes last;
                                // with 2, 4 left and 5 typed, the list becomes 2, 4, 5.
                                _wf11ActivityApprovers.Add(_wf11ActivityApprover);
                                lstApprovers.SelectedIndex = _wf11ActivityApprovers.Count - 1;
                            }
                        }
                        else
                        {
                            // The typed text is replaced by the unchanged order, and the box is
                            // refocused for another try.
                            MessageBox.Show(string.Format("审批顺序为{0}的审批人已经存在，请输入别的审批顺序！", order), "提示", MessageBoxButton.OK);
                            txtOrder.Text = _wf11ActivityApprover.order.ToString();
                            txtOrder.Focus();
                            txtOrder.SelectAll();
                        }
                    }
                }
            }
            // Every key, not only Enter, is marked handled, so KeyUp does not bubble past this
            // box.
            e.Handled = true;
        }

        /// <summary>
        /// Repeats the Enter logic of txtOrder_KeyUp, so the two must be changed together to keep
        /// the list sorted and unique.
        /// </summary>
        private void txtOrder_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (string.IsNullOrEmpty(txtOrder.Text))
                txtOrder.Text = _wf11ActivityApprover.order.ToString();
            int order;
            if (!int.TryParse(txtOrder.Text, out order))
            {
                txtOrder.Text = _wf11ActivityApprover.order.ToString();
                order = _wf11ActivityApprover.order;
            }
            if (_wf11ActivityApprover.order != order)
            {
                if (!CheckOrder(order))
                {
                    int index = GetIndexByOrderForDelete(_wf11ActivityApprover.order);

                    _wf11ActivityApprover.order = order;
                    _wf11ActivityApprovers.RemoveAt(index);

                    index = GetIndexByOrderForInsert(_wf11ActivityApprover.order);
                    if (index != -1)
                    {
                        _wf11ActivityApprovers.Insert(index, _wf11ActivityApprover);
                        lstApprovers.SelectedIndex = index;
                    }
                    else
                    {
                        _wf11ActivityApprovers.Add(_wf11ActivityApprover);
                        lstApprovers.SelectedIndex = _wf11ActivityApprovers.Count - 1;
                    }
                }
                else
                {
                    MessageBox.Show(string.Format("审批顺序为{0}的审批人已经存在，请输入别的审批顺序！", order), "提示", MessageBoxButton.OK);
                    txtOrder.Text = _wf11ActivityApprover.order.ToString();
                    txtOrder.Focus();
                    txtOrder.SelectAll();
                }
            }
        }

        /// <summary>
        /// 判断审批顺序是否存在
        /// </summary>
        private bool CheckOrder(int order)
        {
            // Returns true at the first approver with that order; callers ask only after checking
            // that the order differs from the current approver's, so the current approver itself
            // never counts.
            bool exists = false;
            for (int i = 0; i < _wf11ActivityApprovers.Count; i++)
            {
                if (_wf11ActivityApprovers[i].order == order)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// 根据指定的顺序获取审批人的索引(用于删除)
        /// </summary>
        private int GetIndexByOrderForDelete(int order)
        {
            // Returns the index of the first approver with exactly this order, or -1; callers pass
            // the current approver's own order, which is in the list.
            int index = -1;
            for (int i = 0; i < _wf11ActivityApprovers.Count; i++)
            {
                if (_wf11ActivityApprovers[i].order == order)
                {
                    return i;
                }
            }
            return index;
        }


        /// <summary>
        /// 根据指定的顺序获取审批人的索引(用于插入)
        /// </summary>
        private int GetIndexByOrderForInsert(int order)
        {
            // Relies on the list being sorted ascending: the first order at or above the given one
            // is where the new order belongs, and -1 means it is larger than all of them, so the
            // caller appends.
            int index = -1;
            for (int i = 0; i < _wf11ActivityApprovers.Count; i++)
            {
                if (_wf11ActivityApprovers[i].order >= order)
                {
                    return i;
                }
            }
            return index;
        }
        #endregion






        #region 添加和删除审批人
        /// <summary>
        /// 获取顺序
        /// </summary>
        private int GetOrder()
        {
            // Returns the lowest missing order, assuming the list is sorted and starts from 1.
            // Example: orders 1, 2, 4 give 3, found at position 2; orders 1, 2, 3 have no gap and
            // give 4.
            int order = 1;
            if (_wf11ActivityApprovers.Count == 0) return order;
            for (int i = 0; i < _wf11ActivityApprovers.Count; i++)
            {
                // Position i holds order i + 1 as long as there is no gap, so the first mismatch
                // marks the gap.
                if (_wf11ActivityApprovers[i].order != i + 1)
                {
                    return i + 1;
                }
            }
            order = _wf11ActivityApprovers.Count + 1;
            return order;
        }


        /// <summary>
        /// 点击添加审批人
        /// </summary>
        private void btnAddApprover_Click(object sender, RoutedEventArgs e)
        {
            // Only approve_type 2 allows more than one approver; for other types a message is
            // shown and nothing is added.
            if (_wf11Activity.ActivityProperty.approve_type == 2)
            {
                WF11ActivityApprover wf11ActivityApprover = new WF11ActivityApprover();
                wf11ActivityApprover.order = GetOrder();
                // Inserting at order - 1 keeps the list sorted, because the orders before the gap
                // are exactly 1 to order - 1; with 1, 2, 4 the new order 3 goes to index 2.
                _wf11ActivityApprovers.Insert(wf11ActivityApprover.order - 1, wf11ActivityApprover);
                // Selecting the new entry rebinds the inputs to the new blank approver.
                lstApprovers.SelectedIndex = wf11ActivityApprover.order - 1;
            }
            else
            {
                MessageBox.Show(string.Format("审批环节<{0}>是串签环节，只能定义一个审批人！", _wf11Activity.Title));
            }
        }
        /// <summary>
        /// 点击删除审批人
        /// </summary>
        private void btnDeleteApprover_Click(object sender, RoutedEventArgs e)
        {
            if (lstApprovers.SelectedIndex != -1)
            {
                // At least one approver must remain; trying to delete the only one shows a message
                // instead.
                if (lstApprovers.Items.Count > 1)
                {
                    int index = lstApprovers.SelectedIndex;

                    // Items follows the bound collection, so after this removal its count is one
                    // less.
                    _wf11ActivityApprovers.RemoveAt(lstApprovers.SelectedIndex);

                    if (lstApprovers.Items.Count > 0)
                    {
                        // If the removed item was last, the old index now points past the end and
                        // moves back one. Example: with three items and index 2 removed, two
                        // remain, so index 2 becomes 1.
                        if (lstApprovers.Items.Count == index)
                            index--;
                        lstApprovers.SelectedIndex = index;
                    }
                    else
                        ClearData();
                }
                else
                {
                    MessageBox.Show(string.Format("审批环节<{0}>只有一个审批人，不能删除审批人<{1}>！", _wf11Activity.Title, _wf11ActivityApprovers[0].approver_title));
                }
            }
        }
        #endregion







        #region 审批人名称
        /// <summary>
        /// 改变审批人名称
        /// </summary>
        private void txtApproverTitle_KeyUp(object sender, KeyEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (e.Key == Key.Enter)
            {
                // An empty box is refilled with the stored title instead of clearing it.
                if (string.IsNullOrEmpty(txtApproverTitle.Text))
                    txtApproverTitle.Text = _wf11ActivityApprover.approver_title;
                else
                {
                    _wf11ActivityApprover.approver_title = txtApproverTitle.Text;
                    // Removing and re-inserting the same approver at its own index raises
                    // collection changes, so the list redraws the entry with its new title; the
                    // selection is then restored.
                    int index = GetIndexByOrderForDelete(_wf11ActivityApprover.order);
                    _wf11ActivityApprovers.RemoveAt(index);
                    _wf11ActivityApprovers.Insert(index, _wf11ActivityApprover);
                    lstApprovers.SelectedIndex = index;
                }
                // The box loses focus here, and its LostFocus handler then finds the title equal
                // to the text and changes nothing.
                this.Focus();
            }
            e.Handled = true;
        }

        private void txtApproverTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (string.IsNullOrEmpty(txtApproverTitle.Text))
                txtApproverTitle.Text = _wf11ActivityApprover.approver_title;
            // Only a real change triggers the remove and re-insert that refreshes the list entry.
            if (_wf11ActivityApprover.approver_title != txtApproverTitle.Text)
            {
                _wf11ActivityApprover.approver_title = txtApproverTitle.Text;
                int index = GetIndexByOrderForDelete(_wf11ActivityApprover.order);
                _wf11ActivityApprovers.RemoveAt(index);
                _wf11ActivityApprovers.Insert(index, _wf11ActivityApprover);
                lstApprovers.SelectedIndex = index;
            }
        }
        #endregion
        #endregion



        #region 1-直接定义
        /// <summary>
        /// 为直接定义选择用户
        /// </summary>
        private void btnDirectEmp_Click(object sender, RoutedEventArgs e)
        {
            // The picker is given only the text box; the approver's direct_emp is written from
            // that box by the KeyUp and LostFocus handlers below.
            SDUtils.SelectSingleEmployee(txtDirectEmp);
        }

        /// <summary>
        /// 改变直接定义值
        /// </summary>
        private void txtDirectEmp_KeyUp(object sender, KeyEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (e.Key == Key.Enter)
            {
                _wf11ActivityApprover.direct_emp = txtDirectEmp.Text;

                // Focus leaves the box, and LostFocus then finds the value already stored.
                this.Focus();
            }
            e.Handled = true;
        }

        private void txtDirectEmp_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (_wf11ActivityApprover.direct_emp != txtDirectEmp.Text)
            {
                _wf11ActivityApprover.direct_emp = txtDirectEmp.Text;
            }
        }
        #endregion




        #region 3-接收人指定角色的办理人定义
        #region 办理人选择
        /// <summary>
        /// 下拉框消失
        /// </summary>
        private void cboEmproleOrder_DropDownClosed(object sender, EventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            // Closing the drop-down without a selection leaves the stored step as it was.
            if (cboEmproleOrder.SelectedIndex != -1)
            {
                _wf11ActivityApprover.emprole_order = ((KeyValuePair<string, string>)(cboEmproleOrder.SelectedItem)).Key;
            }
        }
        #endregion


        /// <summary>
        /// 选择角色
        /// </summary>
        private void btnEmproleRole_Click(object sender, RoutedEventArgs e)
        {
            // Like the employee picker, this fills only the text box; emprole_role is stored by
            // the handlers below.
            SDUtils.SelectSingleEmpRole(txtEmproleRole);
        }

        /// <summary>
        /// 改变角色
        /// </summary>
        private void txtEmproleRole_KeyUp(object sender, KeyEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (e.Key == Key.Enter)
            {
                _wf11ActivityApprover.emprole_role = txtEmproleRole.Text;
                this.Focus();
            }
            e.Handled = true;
        }

        private void txtEmproleRole_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (_wf11ActivityApprover.emprole_role != txtEmproleRole.Text)
            {
                _wf11ActivityApprover.emprole_role = txtEmproleRole.Text;
            }
        }
        #endregion






        #region 4-接收人指定的部门指定角色的办理人定义
        /// <summary>
        /// 打开部门选择窗口
        /// </summary>
        private void btnDeptroleDeptDirect_Click(object sender, RoutedEventArgs e)
        {
            // Fills only txtDeptroleDeptDirect; deptrole_dept_direct is stored by that box's KeyUp
            // and LostFocus handlers.
            SDUtils.SelectSingleDepartment(txtDeptroleDeptDirect);
        }

        /// <summary>
        /// 获取部门的唯一方式
        /// </summary>
        private int GetDeptroleDeptType()
        {
            // Same rule as GetDefineType: the last checked button wins, and the result is 0 if
            // none is checked.
            int deptroleDeptType = 0;
            if (rdobtnDeptroleDeptType1.IsChecked.GetValueOrDefault())
                deptroleDeptType = 1;
            if (rdobtnDeptroleDeptType2.IsChecked.GetValueOrDefault())
                deptroleDeptType = 2;
            if (rdobtnDeptroleDeptType3.IsChecked.GetValueOrDefault())
                deptroleDeptType = 3;
            if (rdobtnDeptroleDeptType4.IsChecked.GetValueOrDefault())
                deptroleDeptType = 4;
            if (rdobtnDeptroleDeptType5.IsChecked.GetValueOrDefault())
                deptroleDeptType = 5;
            return deptroleDeptType;
        }

        /// <summary>
        /// 设置部门的唯一方式
        /// </summary>
        private void SetDeptroleDeptType(int deptroleDeptType)
        {
            // All five are cleared first, so any value outside 1 to 5 shows no choice.
            rdobtnDeptroleDeptType1.IsChecked = false;
            rdobtnDeptroleDeptType2.IsChecked = false;
            rdobtnDeptroleDeptType3.IsChecked = false;
            rdobtnDeptroleDeptType4.IsChecked = false;
            rdobtnDeptroleDeptType5.IsChecked = false;
            switch (deptroleDeptType)
            {
                case 1:
                    rdobtnDeptroleDeptType1.IsChecked = true;
                    break;
                case 2:
                    rdobtnDeptroleDeptType2.IsChecked = true;
                    break;
                case 3:
                    rdobtnDeptroleDeptType3.IsChecked = true;
                    break;
                case 4:
                    rdobtnDeptroleDeptType4.IsChecked = true;
                    break;
                case 5:
                    rdobtnDeptroleDeptType5.IsChecked = true;
                    break;
            }
        }
        /// <summary>
        /// 改变部门的唯一方式
        /// </summary>
        private void SetDeptroleDeptOrder(int deptroleDeptType)
        {
            // Runs after a type radio click and copies the current combo selection into
            // deptrole_dept_order only for types 2 and 3; all other types leave it as stored.
            if (_wf11ActivityApprover == null) return;
            switch (deptroleDeptType)
            {
                case 1:
                    break;
                case 2:
                    // With nothing selected in the combo, the stored step stays as it was.
                    if (cboDeptroleDeptOrder1.SelectedIndex != -1)
                    {
                        _wf11ActivityApprover.deptrole_dept_order = ((KeyValuePair<string, string>)(cboDeptroleDeptOrder1.SelectedItem)).Key;
                    }
                    break;
                case 3:
                    if (cboDeptroleDeptOrder2.SelectedIndex != -1)
                    {
                        _wf11ActivityApprover.deptrole_dept_order = ((KeyValuePair<string, string>)(cboDeptroleDeptOrder2.SelectedItem)).Key;
                    }
                    break;
            }
        }
        /// <summary>
        /// Loads the department inputs from the given approver; only the input that matches the
        /// type is filled, and the approver's fields for other types are not touched.
        /// </summary>
        private void SetDeptroleDeptOrder(int deptroleDeptType, WF11ActivityApprover wf11ActivityApprover)
        {
            // All department inputs are cleared first so values from the previously shown approver
            // do not remain. A stored step that no longer follows this one shows as no selection.
            txtDeptroleDeptDirect.Text = string.Empty;
            cboDeptroleDeptOrder1.SelectedIndex = -1;
            cboDeptroleDeptOrder2.SelectedIndex = -1;
            switch (deptroleDeptType)
            {
                case 1:
                    txtDeptroleDeptDirect.Text = wf11ActivityApprover.deptrole_dept_direct;
                    break;
                case 2:
                    if (!string.IsNullOrEmpty(wf11ActivityApprover.deptrole_dept_order) && _wf11Activity.FollowWF11Activitys.ContainsKey(wf11ActivityApprover.deptrole_dept_order))
                    {
                        cboDeptroleDeptOrder1.SelectedItem = new KeyValuePair<string, string>(wf11ActivityApprover.deptrole_dept_order, _wf11Activity.FollowWF11Activitys[wf11ActivityApprover.deptrole_dept_order]);
                    }
                    else
                    {
                        cboDeptroleDeptOrder1.SelectedIndex = -1;
                    }
                    break;
                case 3:
                    if (!string.IsNullOrEmpty(wf11ActivityApprover.deptrole_dept_order) && _wf11Activity.FollowWF11Activitys.ContainsKey(wf11ActivityApprover.deptrole_dept_order))
                    {
                        cboDeptroleDeptOrder2.SelectedItem = new KeyValuePair<string, string>(wf11ActivityApprover.deptrole_dept_order, _wf11Activity.FollowWF11Activitys[wf11ActivityApprover.deptrole_dept_order]);
                    }
                    else
                    {
                        cboDeptroleDeptOrder2.SelectedIndex = -1;
                    }
                    break;
            }
        }

        /// <summary>
        /// 改变部门的唯一方式
        /// </summary>
        private void rdobtnDeptroleDeptType_Click(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityApprover != null)
            {
                // The type is stored first, so the combo copy below follows the newly chosen type.
                _wf11ActivityApprover.deptrole_dept_type = GetDeptroleDeptType();
                // Switching to type 2 or 3 takes whatever step that type's combo currently shows.
                SetDeptroleDeptOrder(_wf11ActivityApprover.deptrole_dept_type);
            }
        }

        private void txtDeptroleDeptDirect_KeyUp(object sender, KeyEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (e.Key == Key.Enter)
            {
                _wf11ActivityApprover.deptrole_dept_direct = txtDeptroleDeptDirect.Text;

                // Focus leaves the box, and LostFocus then finds the value already stored.
                this.Focus();
            }
            e.Handled = true;
        }

        private void txtDeptroleDeptDirect_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (_wf11ActivityApprover.deptrole_dept_direct != txtDeptroleDeptDirect.Text)
            {
                _wf11ActivityApprover.deptrole_dept_direct = txtDeptroleDeptDirect.Text;
            }
        }



        #region 接收人定义
        private void cboDeptroleDeptOrder1_DropDownClosed(object sender, EventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            // The type check keeps a combo that does not belong to the active type from
            // overwriting deptrole_dept_order, which types 2 and 3 share. Example: with type 3
            // active, a change in this combo is ignored.
            if (_wf11ActivityApprover.deptrole_dept_type == 2 && cboDeptroleDeptOrder1.SelectedIndex != -1)
            {
                _wf11ActivityApprover.deptrole_dept_order = ((KeyValuePair<string, string>)(cboDeptroleDeptOrder1.SelectedItem)).Key;
            }
        }

        private void cboDeptroleDeptOrder2_DropDownClosed(object sender, EventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            // Mirrors the first combo, but applies only while type 3 is active.
            if (_wf11ActivityApprover.deptrole_dept_type == 3 && cboDeptroleDeptOrder2.SelectedIndex != -1)
            {
                _wf11ActivityApprover.deptrole_dept_order = ((KeyValuePair<string, string>)(cboDeptroleDeptOrder2.SelectedItem)).Key;
            }
        }
        #endregion









        #region 部门角色选择器
        private void txtDeptroleRole_KeyUp(object sender, KeyEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (e.Key == Key.Enter)
            {
                _wf11ActivityApprover.deptrole_role = txtDeptroleRole.Text;

                // Focus leaves the box, and LostFocus then finds the role already stored.
                this.Focus();
            }
            e.Handled = true;
        }

        private void txtDeptroleRole_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityApprover == null) return;
            if (_wf11ActivityApprover.deptrole_role != txtDeptroleRole.Text)
            {
                _wf11ActivityApprover.deptrole_role = txtDeptroleRole.Text;
            }
        }

        /// <summary>
        /// 选择部门角色
        /// </summary>
        private void btnDeptroleRole_Click(object sender, RoutedEventArgs e)
        {
            // Fills only txtDeptroleRole; the approver's deptrole_role is stored by the handlers
            // above.
            SDUtils.SelectSingleDeptRole(txtDeptroleRole);
        }
        #endregion








        #region 获取当前部门角色的搜索方式
        /// <summary>
        /// 获取当前部门角色的搜索方式
        /// </summary>
        private int GetDeptroleSerachType()
        {
            // With two buttons, the last checked one wins, and the result is 0 when neither is
            // checked.
            int deptroleSerachType = 0;
            if (rdobtnDeptroleSearch1.IsChecked.GetValueOrDefault())
                deptroleSerachType = 1;
            if (rdobtnDeptroleSearch2.IsChecked.GetValueOrDefault())
                deptroleSerachType = 2;
            return deptroleSerachType;
        }

        /// <summary>
        /// 设置当前部门角色的搜索方式
        /// </summary>
        private void SetDeptroleSerachType(int deptroleSerachType)
        {
            // Both are cleared first, so any value other than 1 or 2 shows neither checked.
            rdobtnDeptroleSearch1.IsChecked = false;
            rdobtnDeptroleSearch2.IsChecked = false;
            switch (deptroleSerachType)
            {
                case 1:
                    rdobtnDeptroleSearch1.IsChecked = true;
                    break;
                case 2:
                    rdobtnDeptroleSearch2.IsChecked = true;
                    break;
            }
        }
        /// <summary>
        /// 改变当前部门角色的搜索方式
        /// </summary>
        private void rdobtnDeptroleSearch_Click(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityApprover != null)
            {
                // The value is read back from the buttons after the click, so the stored value is
                // whatever the pair now shows.
                _wf11ActivityApprover.deptrole_search = GetDeptroleSerachType();
            }
        }
        #endregion
        #endregion
    }
}
