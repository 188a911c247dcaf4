/*
 * Property panel that shows a WF11Condition's ID, title and true/false branch targets, and writes
 * the user's edits straight back into that condition. ShowProperty stores the element in
 * _wf11Condition, then BindProperty fills the controls. The event handlers later write into the
 * same stored object, so ShowProperty must run before any edit is made. Both combo boxes use
 * FollowWF11Activitys as their item list. Each item is a KeyValuePair<string,string>, and only its
 * Key is stored as ActivityForTrue or ActivityForFalse. A name edit is copied to both
 * ConditionProperty.Name and Title.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Workflow11.Designer.Elements;
using System.ComponentModel;

namespace Workflow11.Designer.ElementProperty
{
    public partial class WF11ConditionProperty : UserControl, IWF11ElementProperty
    {
        #region 常量

        #endregion

        #region 定义字段

        /// <summary>
        /// The condition being edited. ShowProperty sets it, and every handler reads it and changes
        /// its properties in place.
        /// </summary>
        private WF11Condition _wf11Condition;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public WF11ConditionProperty()
        {
            InitializeComponent();
            this.Focus();
        }

        #endregion

        #region 属性

        #endregion

        #region 方法

        #region Public

        /// <summary>
        /// Elements that are not a WF11Condition clear the reference and return, so the previous
        /// condition's values stay on screen.
        /// </summary>
        public void ShowProperty(UIElement wf11Element)
        {
            _wf11Condition = wf11Element as WF11Condition;
            if (_wf11Condition == null) return;

            //显示内容
            BindProperty();
        }

        #endregion

        #region Private

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindProperty()
        {
            //唯一标识
            this.txtUniqueID.Text = _wf11Condition.UniqueID;

            //名称
            this.txtName.Text = _wf11Condition.Title;

            //真的转向
            cboActivityForTrue.ItemsSource = _wf11Condition.FollowWF11Activitys;
            // The empty check skips the lookup. ContainsKey guards the indexer, which would throw
            // KeyNotFoundException for a key missing from FollowWF11Activitys.
            if (!String.IsNullOrEmpty(_wf11Condition.ConditionProperty.ActivityForTrue) && _wf11Condition.FollowWF11Activitys.ContainsKey(_wf11Condition.ConditionProperty.ActivityForTrue))
            {
                // Selection works by value: a new KeyValuePair equals the listed item when both
                // Key and Value match. A stored key no longer in FollowWF11Activitys leaves
                // nothing selected.
                cboActivityForTrue.SelectedItem = new KeyValuePair<string, string>(_wf11Condition.ConditionProperty.ActivityForTrue, _wf11Condition.FollowWF11Activitys[_wf11Condition.ConditionProperty.ActivityForTrue]);
            }
            else
            {
                // Leaves no selection behind from a condition shown earlier in the same panel.
                cboActivityForTrue.SelectedIndex = -1;
            }

            //假的转向
            cboActivityForFalse.ItemsSource = _wf11Condition.FollowWF11Activitys;
            // Same lookup as the true branch, against the same FollowWF11Activitys dictionary.
            if (!String.IsNullOrEmpty(_wf11Condition.ConditionProperty.ActivityForFalse) && _wf11Condition.FollowWF11Activitys.ContainsKey(_wf11Condition.ConditionProperty.ActivityForFalse))
            {
                cboActivityForFalse.SelectedItem = new KeyValuePair<string, string>(_wf11Condition.ConditionProperty.ActivityForFalse, _wf11Condition.FollowWF11Activitys[_wf11Condition.ConditionProperty.ActivityForFalse]);
            }
            else
            {
                cboActivityForFalse.SelectedIndex = -1;
            }
        }
        #endregion

        #endregion

        #region 事件处理

        /// <summary>
        /// Enter commits the text to both Name and Title. Every key, Enter or not, is marked
        /// handled so it stops routing to parent elements.
        /// </summary>
        private void txtName_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //判断是否为回车
            if (e.Key == Key.Enter)
            {
                _wf11Condition.ConditionProperty.Name = txtName.Text;
                _wf11Condition.Title = txtName.Text;

                // Moving focus away from txtName can raise txtName_LostFocus, which then finds
                // Name already equal and writes nothing.
                this.Focus();
            }

            e.Handled = true;
        }

        private void txtName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The comparison skips the write when Enter has already committed the same text.
            if (_wf11Condition.ConditionProperty.Name != txtName.Text)
            {
                _wf11Condition.ConditionProperty.Name = txtName.Text; 
                _wf11Condition.Title = txtName.Text;
            }
        }

        /// <summary>
        /// 真关闭时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboActivityForTrue_DropDownClosed(object sender, EventArgs e)
        {
            if (_wf11Condition == null) return;
            // SelectedIndex -1 means the drop-down closed with nothing chosen, so the stored
            // target keeps its old value. The cast relies on items coming from
            // FollowWF11Activitys.
            if (cboActivityForTrue.SelectedIndex != -1)
            { 
                _wf11Condition.ConditionProperty.ActivityForTrue = (((KeyValuePair<string, string>)cboActivityForTrue.SelectedItem)).Key;
            }
        }

        /// <summary>
        /// 假关闭时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboActivityForFalse_DropDownClosed(object sender, EventArgs e)
        {
            if (_wf11Condition == null) return;
            // Same rule as the true branch: only an actual selection replaces ActivityForFalse
            // with the pair's Key.
            if (cboActivityForFalse.SelectedIndex != -1)
            { 
                _wf11Condition.ConditionProperty.ActivityForFalse = (((KeyValuePair<string, string>)cboActivityForFalse.SelectedItem)).Key;
            }
        }

        private void btnConditon_Click(object sender, RoutedEventArgs e)
        {
            // Hands the dialog the condition currently shown in this panel.
            CWConditionCondition dlg = new CWConditionCondition(_wf11Condition);
            dlg.Show();
        }

        #endregion
    }
}
