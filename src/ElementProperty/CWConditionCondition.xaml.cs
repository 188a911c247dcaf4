/*
 * Builds and edits a dialog of up to five condition rows inside spnlConditions, each row being a
 * horizontal panel that holds three selection boxes, an add button, a hidden logical-operator box
 * and a delete button. The constructor that takes a condition creates the first row and puts the
 * condition's title into the window title. Clicking a row's add button appends a new row and swaps
 * the clicked row's add button for its operator box. Clicking delete removes that row, or clears
 * its selections if it is the only row left. Rows and their controls are found by name, and each
 * name carries a number taken from countwf11cc.
 */
using System.Windows;
using System.Windows.Controls;
using Workflow11.Designer.Elements;
using System;

namespace Workflow11.Designer.ElementProperty
{
    public partial class CWConditionCondition : ChildWindow
    {
        #region 定义变量

        //条件意见
        WF11Condition _wf11Condition;

        //设置条件为SP编号
        int countwf11cc = 0;

        #endregion

        #region SP编辑操作
        /// <summary>
        /// Adds one row after the existing ones; spnlCondition is the row whose add button was
        /// clicked, or null when the constructor creates the first row. countwf11cc goes up on
        /// every call and never down, so every row name is new: with rows 1 and 2 present, deleting
        /// row 2 and adding again gives spnlCondition3, so a name lookup cannot match two rows.
        /// </summary>
        private void CreateCondition(StackPanel spnlCondition)
        {
            this.countwf11cc++;
            // The cap counts the rows already present: with four rows a fifth is added, and with
            // five nothing is added, although the counter still advances.
            if (this.spnlConditions.Children.Count < 5)
            {
                StackPanel spnlNewCondition = CreateConditionSpnl(this.countwf11cc);
                this.spnlConditions.Children.Add(spnlNewCondition);

                // The clicked row now has a row after it, so its operator box is shown and its add
                // button is collapsed; a null caller has no row to change.
                if (spnlCondition != null)
                    this.SetLogicalOperatiorVisibility(spnlCondition, Visibility.Visible);

                //如果达到5个,则把新增条件的添加按钮设置为灰色
                if (this.spnlConditions.Children.Count == 5)
                    this.SetbtnAddConditionEnable(spnlNewCondition, false);
            }
        }

        /// <summary>
        /// Every child name ends with index so the helper methods can find a control by its name
        /// prefix; the six controls are added in a fixed left-to-right order: left box, relation
        /// box, right box, add button, operator box, delete button.
        /// </summary>
        private StackPanel CreateConditionSpnl(int index)
        {
            StackPanel spnlCondition = new StackPanel();
            spnlCondition.Name = string.Format("spnlCondition{0}", index);
            spnlCondition.Orientation = Orientation.Horizontal;
            spnlCondition.VerticalAlignment = VerticalAlignment.Center;

            ComboBox cboExpressionLeft = new ComboBox();
            cboExpressionLeft.Name = string.Format("cboExpressionLeft{0}", index);
            cboExpressionLeft.Width = 120;
            cboExpressionLeft.Height = 25;
            cboExpressionLeft.FontSize = 12;
            cboExpressionLeft.VerticalAlignment = VerticalAlignment.Center;
            cboExpressionLeft.Margin = new Thickness(2);

            ComboBox cboRelationOperator = new ComboBox();
            cboRelationOperator.Name = string.Format("cboRelationOperator{0}", index);
            cboRelationOperator.Width = 120;
            cboRelationOperator.Height = 25;
            cboRelationOperator.FontSize = 12;
            cboRelationOperator.VerticalAlignment = VerticalAlignment.Center;
            cboRelationOperator.Margin = new Thickness(2);

            ComboBox cboExpressionRight = new ComboBox();
            cboExpressionRight.Name = string.Format("cboExpressionRight{0}", index);
            cboExpressionRight.Width = 144;
            cboExpressionRight.Height = 25;
            cboExpressionRight.FontSize = 12;
            cboExpressionRight.VerticalAlignment = VerticalAlignment.Center;
            cboExpressionRight.Margin = new Thickness(2);


            Button btnAddCondition = new Button();
            btnAddCondition.Name = string.Format("btnAddCondition{0}", index);
            btnAddCondition.Width = 50;
            btnAddCondition.Height = 25;
            btnAddCondition.FontSize = 12;
            btnAddCondition.Content = "与 >>";
            btnAddCondition.VerticalAlignment = VerticalAlignment.Center;
            btnAddCondition.Margin = new Thickness(2);
            // Both buttons reach their row through Parent in the click handlers, so they must stay
            // direct children of this row panel.
            btnAddCondition.Click += new RoutedEventHandler(btnAddCondition_Click);

            ComboBox cboLogicalOperator = new ComboBox();
            cboLogicalOperator.Name = string.Format("cboLogicalOperator{0}", index);
            cboLogicalOperator.Width = 50;
            cboLogicalOperator.Height = 25;
            cboLogicalOperator.FontSize = 12;
            cboLogicalOperator.VerticalAlignment = VerticalAlignment.Center;
            cboLogicalOperator.Margin = new Thickness(2);
            // Only the operator box gets items here, displayed through their Value member; it
            // stays collapsed until SetLogicalOperatiorVisibility shows it.
            cboLogicalOperator.ItemsSource = Workflow11.Designer.Elements.WF11Condition.ConditonLogicalOperator;
            cboLogicalOperator.DisplayMemberPath = "Value";
            cboLogicalOperator.Visibility = Visibility.Collapsed;

            Button btnDeleteCondition = new Button();
            btnDeleteCondition.Name = string.Format("btnDeleteCondition{0}", index);
            btnDeleteCondition.Width = 50;
            btnDeleteCondition.Height = 25;
            btnDeleteCondition.FontSize = 12;
            btnDeleteCondition.Content = "删除";
            btnDeleteCondition.VerticalAlignment = VerticalAlignment.Center;
            btnDeleteCondition.Margin = new Thickness(8, 2, 2, 2);
            btnDeleteCondition.Click += new RoutedEventHandler(btnDeleteCondition_Click);

            spnlCondition.Children.Add(cboExpressionLeft);
            spnlCondition.Children.Add(cboRelationOperator);
            spnlCondition.Children.Add(cboExpressionRight);
            spnlCondition.Children.Add(btnAddCondition);
            spnlCondition.Children.Add(cboLogicalOperator);
            spnlCondition.Children.Add(btnDeleteCondition);

            return spnlCondition;
        }

        /// <summary>
        /// Compares the row's Name with each child whose exact type is StackPanel and returns the
        /// first matching position; if no name matches it returns 0, the first position.
        /// </summary>
        private int GetspnlConditionIndex(StackPanel spnlCondition)
        {
            for (int i = 0; i < this.spnlConditions.Children.Count; i++)
            {
                if (this.spnlConditions.Children[i].GetType() == typeof(StackPanel))
                {
                    if (spnlCondition.Name == ((StackPanel)this.spnlConditions.Children[i]).Name)
                        return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// The operator box takes the given value and the add button always takes the opposite, so
        /// exactly one of the two shows; both controls are matched by exact type and by a name
        /// containing their prefix.
        /// </summary>
        private void SetLogicalOperatiorVisibility(StackPanel spnlCondition, Visibility visible)
        {
            for (int i = 0; i < spnlCondition.Children.Count; i++)
            {
                if (spnlCondition.Children[i].GetType() == typeof(ComboBox)
                    && ((ComboBox)spnlCondition.Children[i]).Name.IndexOf("cboLogicalOperator") != -1)
                {
                    ((ComboBox)spnlCondition.Children[i]).Visibility = visible;
                }
                if (spnlCondition.Children[i].GetType() == typeof(Button)
                    && ((Button)spnlCondition.Children[i]).Name.IndexOf("btnAddCondition") != -1)
                {
                    if (visible == Visibility.Visible)
                        ((Button)spnlCondition.Children[i]).Visibility = Visibility.Collapsed;
                    else
                        ((Button)spnlCondition.Children[i]).Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Only the add button changes, found by exact Button type and a name containing
        /// btnAddCondition; the row's other controls keep their state.
        /// </summary>
        private void SetbtnAddConditionEnable(StackPanel spnlCondition, bool enable)
        {
            for (int i = 0; i < spnlCondition.Children.Count; i++)
            {
                if (spnlCondition.Children[i].GetType() == typeof(Button)
                    && ((Button)spnlCondition.Children[i]).Name.IndexOf("btnAddCondition") != -1)
                {
                    ((Button)spnlCondition.Children[i]).IsEnabled = enable;
                }
            }
        }

        private void DeleteSpnlCondition(StackPanel spnlCondition)
        {
            // Removal only happens with two or more rows, so deleting can never empty the list.
            if (this.spnlConditions.Children.Count > 1)
            {
                //如果选择删除最末尾的spnlCondition,则删除最后一个,否则删除所选的spnlCondition
                if (GetspnlConditionIndex(spnlCondition) == this.spnlConditions.Children.Count - 1)
                {
                    this.spnlConditions.Children.RemoveAt(this.spnlConditions.Children.Count - 1);
                }
                else
                {
                    this.spnlConditions.Children.RemoveAt(GetspnlConditionIndex(spnlCondition));
                }
                // Whatever row is last after the removal gets its operator box collapsed and its
                // add button shown and enabled again. For example, deleting row 5 of 5 leaves row
                // 4 able to add a new row, even though it had been disabled while row 5 existed.
                StackPanel spnl = ((StackPanel)this.spnlConditions.Children[this.spnlConditions.Children.Count - 1]);
                SetLogicalOperatiorVisibility(spnl, Visibility.Collapsed);
                SetbtnAddConditionEnable(spnl, true);
            }
            else
            {
                //如果开始pn1Condition只有一个,则清空其下拉列表框的所有值

                for (int i = 0; i < spnlCondition.Children.Count; i++)
                {
                    // With a single row left, the row is kept and all its selection boxes,
                    // including the operator box, are set to no selection.
                    if (spnlCondition.Children[i].GetType() == typeof(ComboBox))
                        ((ComboBox)spnlCondition.Children[i]).SelectedIndex = -1;
                }

            }
        }
        #endregion

        #region 页面及控件事件

        private void btnAddCondition_Click(object sender, RoutedEventArgs e)
        {
            StackPanel spnlCondition = (StackPanel)((Button)sender).Parent;
            CreateCondition(spnlCondition);
        }

        private void btnDeleteCondition_Click(object sender, RoutedEventArgs e)
        {
            StackPanel spnlCondition = (StackPanel)((Button)sender).Parent;
            DeleteSpnlCondition(spnlCondition);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the ChildWindow; the opener reads true for OK and false
            // for Cancel.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion

        #region 构造函数

        public CWConditionCondition()
        {
            InitializeComponent();
        }

        public CWConditionCondition(WF11Condition wf11Condition) : this()
        {
            _wf11Condition = wf11Condition;
            // Without a condition, no row is created and the window title is left unchanged.
            if (_wf11Condition != null)
            {
                CreateCondition(null);
                this.Title = string.Format("条件设置 - {0}", _wf11Condition.Title);
            }
        }

        #endregion
    }
}
