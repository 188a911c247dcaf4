/*
 * Edits one workflow step's contactors and stored procedures in a dialog, and writes them back to
 * the step only when OK passes its checks. Contactor rows are built in code inside spnlContactors,
 * each with a contactor list, a following-step list, a multi check box, an add or insert button
 * and a delete button, and their values are read back from the controls only at save time.
 * Procedures live in a working collection shown by lstProcedures; selecting one binds its name and
 * parameter rows into the editor. Focus events record which parameter row is being edited, so each
 * edit writes into the ProcedureParams entry at the same position.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Workflow11.Designer.Elements;
using Workflow11.Designer.Utils;

namespace Workflow11.Designer.ElementProperty
{
    /// <summary>
    /// 设置环节动作对话框。
    /// </summary>
    public partial class CWActivityAction : ChildWindow
    {
        /// <summary>
        /// Step being edited: it supplies the stored contactors, procedures, following steps and
        /// title, and OK writes the results back into its lists.
        /// </summary>
        WF11Activity _wf11Activity;
        /// <summary>
        /// True means the contactor rows show no contactor: they are not checked on OK, and the
        /// activity keeps none. Stored contactors, an Add or Insert click, or closing a row's
        /// drop-down with an item selected, set it false. Clearing the only remaining row sets it
        /// back to true.
        /// </summary>
        bool IsNoContactor = true;
        /// <summary>
        /// Prefix for generated procedure names; GetProcedureIdentityNo also skips this many
        /// characters before parsing a name's number.
        /// </summary>
        readonly string _ProcNamePrefix = "Procedure";
        /// <summary>
        /// Position in the working list of the procedure shown in the editor, or -1 when none;
        /// Insert and Delete act on it.
        /// </summary>
        int _wf11apSelectedIndex = -1;
        /// <summary>
        /// Position of the parameter row that last got focus, or -1 when none. Name and value edits
        /// and type choices are written to ProcedureParams at this position.
        /// </summary>
        int _wf11paramSelectedIndex = -1;

        /// <summary>
        /// Procedure shown in the editor, an item of the working list; null when no procedure is
        /// selected, which makes the parameter buttons and name handlers do nothing.
        /// </summary>
        WF11ActivityProcedure _wf11ActivityProcedure = null;
        /// <summary>
        /// Working copy of the step's procedure list, holding copies of its procedures and their
        /// parameters. The activity's own list is replaced only in SaveProcedure, so Cancel leaves
        /// the step's procedures, names and parameters unchanged.
        /// </summary>
        ObservableCollection<WF11ActivityProcedure> _wf11ActivityProcedures = new ObservableCollection<WF11ActivityProcedure>();
        /// <summary>
        /// Counts contactor rows ever made and only grows, so every row gets a unique Name suffix;
        /// GetspnlContactorIndex finds rows by that Name. It also grows when the eight-row limit
        /// rejects a row.
        /// </summary>
        int countwf11ac = 0;
        /// <summary>
        /// Same unique-suffix counter for parameter rows, which the GotFocus handlers look up by
        /// Name.
        /// </summary>
        int countwf11ap = 0;
        public CWActivityAction()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Loads the step into the dialog: contactor rows come from the stored contactors, and
        /// procedures are copied into the working list. With a null step, nothing is bound.
        /// </summary>
        public CWActivityAction(WF11Activity wf11Activity)
            : this()
        {
            _wf11Activity = wf11Activity;
            if (_wf11Activity != null)
            {
                if (_wf11Activity.ActivityContactors.Count == 0)
                {
                    // No stored contactors: a single blank row is shown and IsNoContactor stays
                    // true, so OK neither checks nor saves it unless the user fills it.
                    CreateContactor(-1);
                }
                else
                {
                    BindContactor();
                    IsNoContactor = false;
                }

                if (_wf11Activity.ActivityProcedures.Count != 0)
                {
                    for (int i = 0; i < _wf11Activity.ActivityProcedures.Count; i++)
                    {
                        // Each procedure and each of its parameters is copied into a new object,
                        // so edits made here do not touch the step until SaveProcedure.
                        _wf11ActivityProcedure = new WF11ActivityProcedure();
                        _wf11ActivityProcedure.ProcName = _wf11Activity.ActivityProcedures[i].ProcName;
                        foreach (ProcedureParem procdureParam in _wf11Activity.ActivityProcedures[i].ProcedureParams)
                            _wf11ActivityProcedure.ProcedureParams.Add(new ProcedureParem { ParamName = procdureParam.ParamName, ParamValueType = procdureParam.ParamValueType, ParamValue = procdureParam.ParamValue });
                        _wf11ActivityProcedures.Add(_wf11ActivityProcedure);
                    }
                }
                lstProcedures.ItemsSource = _wf11ActivityProcedures;
                // Selecting the last procedure raises SelectionChanged, which binds it into the
                // editor; with an empty list the index is -1 and nothing is bound.
                lstProcedures.SelectedIndex = _wf11ActivityProcedures.Count - 1;

                this.Title = string.Format("环节动作设置 - {0}", _wf11Activity.Title);
            }

        }

        #region 参与者设置
        private void CreateContactor(int index)
        {
            countwf11ac++;
            // At most eight rows: a ninth request only shows a message.
            if (spnlContactors.Children.Count < 8)
            {
                if (index == -1)
                {
                    spnlContactors.Children.Add(this.CreateContactorSpnl(countwf11ac, null));
                }
                else
                {
                    // index is the position of the row whose Insert was clicked, so the new row
                    // goes above it; for example, with rows A, B and C, Insert on B puts the new
                    // row at position 1 and B moves to 2.
                    spnlContactors.Children.Insert(index, this.CreateContactorSpnl(countwf11ac, null));
                }
                // The first row ever made already reads 增加, so relabelling is needed only once a
                // second row exists.
                if (countwf11ac > 1) RenameContactorBtn();
            }
            else MessageBox.Show("最多只能设置8个！");
        }

        /// <summary>
        /// Relabels each row's add button: the last row shows 增加 (append) and every other row shows
        /// 插入 (insert above). The button is found as the one whose label is not 删除, and
        /// btnAddContactor_Click reads this label to choose what to do.
        /// </summary>
        private void RenameContactorBtn()
        {
            for (int i = 0; i < spnlContactors.Children.Count; i++)
            {
                if (spnlContactors.Children[i].GetType() == typeof(StackPanel))
                {
                    StackPanel contactor = (StackPanel)spnlContactors.Children[i];
                    for (int j = 0; j < contactor.Children.Count; j++)
                    {
                        if (contactor.Children[j].GetType() == typeof(Button) && ((Button)contactor.Children[j]).Content.ToString() != "删除")
                        {
                            Button btn = (Button)contactor.Children[j];
                            if (i == spnlContactors.Children.Count - 1)
                            {
                                btn.Content = "增加";
                            }
                            else
                            {
                                btn.Content = "插入";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one contactor row; index only feeds the control Names. When a stored contactor is
        /// given, its contactor, following step and multi flag are preselected.
        /// </summary>
        private StackPanel CreateContactorSpnl(int index, WF11ActivityContactor wf11ActivityContactor)
        {
            StackPanel spnlContactor = new StackPanel();
            spnlContactor.Name = string.Format("spnlContactor{0}", index);
            spnlContactor.Orientation = System.Windows.Controls.Orientation.Horizontal;
            spnlContactor.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            ComboBox cboContactor = new ComboBox();
            cboContactor.Name = string.Format("cboContactor{0}", index);
            cboContactor.Width = 120;
            cboContactor.Height = 25;
            cboContactor.FontSize = 12;
            cboContactor.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            cboContactor.Margin = new System.Windows.Thickness(2);
            this.SetContactors(cboContactor);
            cboContactor.DropDownClosed += new System.EventHandler(this.cboContractor_DropDownClosed);
            ComboBox cboActivity = new ComboBox();
            cboActivity.Name = string.Format("cboActivity{0}", index);
            cboActivity.Width = 220;
            cboActivity.Height = 25;
            cboActivity.FontSize = 12;
            cboActivity.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            cboActivity.Margin = new System.Windows.Thickness(2);
            cboActivity.DisplayMemberPath = "Value";
            // FollowWF11Activitys is a string-keyed dictionary of following steps; the list shows
            // each entry's Value, and SaveContactor stores the selected entry's Key.
            cboActivity.ItemsSource = _wf11Activity.FollowWF11Activitys;
            cboActivity.DropDownClosed += new System.EventHandler(this.cboContractor_DropDownClosed);
            CheckBox chkMulti = new CheckBox();
            chkMulti.Name = string.Format("chkContactor{0}", index);
            chkMulti.Margin = new System.Windows.Thickness(10, 6, 10, 6);
            Button btnAddContactor = new Button();
            btnAddContactor.Name = string.Format("btnAddContactor{0}", index);
            btnAddContactor.Width = 50;
            btnAddContactor.Height = 25;
            btnAddContactor.FontSize = 12;
            btnAddContactor.Content = "增加";
            btnAddContactor.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            btnAddContactor.Margin = new System.Windows.Thickness(2);
            btnAddContactor.Click += new System.Windows.RoutedEventHandler(btnAddContactor_Click);
            Button btnDeleteContactor = new Button();
            btnDeleteContactor.Name = string.Format("btnDeleteContactor{0}", index);
            btnDeleteContactor.Width = 50;
            btnDeleteContactor.Height = 25;
            btnDeleteContactor.FontSize = 12;
            btnDeleteContactor.Content = "删除";
            btnDeleteContactor.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            btnDeleteContactor.Margin = new System.Windows.Thickness(2);
            btnDeleteContactor.Click += new System.Windows.RoutedEventHandler(btnDeleteContactor_Click);
            if (wf11ActivityContactor != null)
            {
                // The contactor list holds plain strings from SetContactors, so the stored name is
                // matched against them as a string.
                cboContactor.SelectedItem = wf11ActivityContactor.Contactor;
                // KeyValuePair is a struct, so a newly built pair with the same key and value
                // matches the existing item by value equality. The stored Activity key is used to
                // look up its display value; a stored step that no longer follows this one shows
                // as no selection.
                if (_wf11Activity.FollowWF11Activitys.ContainsKey(wf11ActivityContactor.Activity))
                    cboActivity.SelectedItem = new KeyValuePair<string, string>(wf11ActivityContactor.Activity, _wf11Activity.FollowWF11Activitys[wf11ActivityContactor.Activity]);
                chkMulti.IsChecked = wf11ActivityContactor.Multi;
            }
            spnlContactor.Children.Add(cboContactor);
            spnlContactor.Children.Add(cboActivity);
            spnlContactor.Children.Add(chkMulti);
            spnlContactor.Children.Add(btnAddContactor);
            spnlContactor.Children.Add(btnDeleteContactor);
            return spnlContactor;
        }

        /// <summary>
        /// Fills the list with fifteen fixed entries, contactor_01 to contactor_15, using two-digit
        /// numbers.
        /// </summary>
        private void SetContactors(ComboBox cboContactor)
        {
            for (int i = 1; i <= 15; i++)
                cboContactor.Items.Add("contactor_" + i.ToString("00"));
        }

        /// <summary>
        /// Finds a row's position by comparing Names, which the growing counter keeps unique.
        /// </summary>
        private int GetspnlContactorIndex(StackPanel spnlContactor)
        {
            for (int i = 0; i < spnlContactors.Children.Count; i++)
            {
                if (spnlContactors.Children[i].GetType() == typeof(StackPanel))
                {
                    if (spnlContactor.Name == ((StackPanel)spnlContactors.Children[i]).Name)
                        return i;
                }
            }

            // A row that is not found gives position 0.
            return 0;
        }

        /// <summary>
        /// Removes a row, except that the last remaining row is blanked instead, so the panel never
        /// becomes empty.
        /// </summary>
        private void DeleteSpnlContactor(StackPanel spnlContactor)
        {
            if (spnlContactors.Children.Count > 1)
            {
                // Removing the last row leaves a new last row that still reads 插入, so the labels
                // are redone; removing any other row leaves the last row as it is.
                if (GetspnlContactorIndex(spnlContactor) == spnlContactors.Children.Count - 1)
                {
                    spnlContactors.Children.RemoveAt(GetspnlContactorIndex(spnlContactor));
                    RenameContactorBtn();
                }
                else
                {
                    spnlContactors.Children.RemoveAt(GetspnlContactorIndex(spnlContactor));
                }
            }
            else
            {
                // Blanks both lists and unticks the check box of the only row.
                for (int i = 0; i < spnlContactor.Children.Count; i++)
                {
                    if (spnlContactor.Children[i].GetType() == typeof(ComboBox))
                        ((ComboBox)spnlContactor.Children[i]).SelectedIndex = -1;
                    if (spnlContactor.Children[i].GetType() == typeof(CheckBox))
                        ((CheckBox)spnlContactor.Children[i]).IsChecked = false;
                }

                IsNoContactor = true;
            }
        }

        private void btnAddContactor_Click(object sender, RoutedEventArgs e)
        {
            // The button's current label, set by RenameContactorBtn, decides between appending at
            // the end and inserting above the clicked row.
            if (((Button)sender).Content.ToString() == "增加")
            {
                CreateContactor(-1);
            }
            else
            {
                StackPanel spnlContactor = (StackPanel)((Button)sender).Parent;
                CreateContactor(GetspnlContactorIndex(spnlContactor));
            }
            IsNoContactor = false;
        }

        private void btnDeleteContactor_Click(object sender, RoutedEventArgs e)
        {
            StackPanel spnlContactor = (StackPanel)((Button)sender).Parent;
            DeleteSpnlContactor(spnlContactor);
        }

        /// <summary>
        /// Attached to both lists of every row.
        /// </summary>
        private void cboContractor_DropDownClosed(object sender, System.EventArgs e)
        {
            if (((ComboBox)sender).SelectedIndex != -1)
            {
                IsNoContactor = false;
            }
        }

        private void BindContactor()
        {
            for (int i = 0; i < _wf11Activity.ActivityContactors.Count; i++)
            {
                countwf11ac++;
                spnlContactors.Children.Add(this.CreateContactorSpnl(countwf11ac, _wf11Activity.ActivityContactors[i]));
            }
            // Every row but the last shows 插入, as after an Add.
            RenameContactorBtn();
        }

        /// <summary>
        /// Passes only when every list in every row has a selection. Otherwise it switches to the
        /// contactor tab, focuses the first empty list and returns false.
        /// </summary>
        private bool CheckContactor()
        {
            for (int i = 0; i < spnlContactors.Children.Count; i++)
            {
                StackPanel contactor = (StackPanel)spnlContactors.Children[i];

                for (int j = 0; j < contactor.Children.Count; j++)
                {
                    if (contactor.Children[j].GetType() == typeof(System.Windows.Controls.ComboBox))
                    {
                        ComboBox comb = (ComboBox)contactor.Children[j];
                        if (comb.SelectedIndex == -1)
                        {
                            if (tabControl1.SelectedItem != tabContactors) tabControl1.SelectedItem = tabContactors;
                            comb.Focus();
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the step's contactors from the rows in order, one per row. It reads
        /// SelectedItem without a null check, so CheckContactor must pass first, as OK ensures.
        /// </summary>
        private void SaveContactor()
        {
            _wf11Activity.ActivityContactors.Clear();
            for (int i = 0; i < spnlContactors.Children.Count; i++)
            {
                WF11ActivityContactor wf11ContractActivity = new WF11ActivityContactor();
                StackPanel contactor = (StackPanel)spnlContactors.Children[i];
                for (int j = 0; j < contactor.Children.Count; j++)
                {
                    if (contactor.Children[j].GetType() == typeof(ComboBox))
                    {
                        ComboBox combox = (ComboBox)contactor.Children[j];
                        // Row lists are told apart by Name: cboContactorN contains Contactor at
                        // position 3, while cboActivityN does not contain it, giving -1.
                        if (combox.Name.IndexOf("Contactor") > 0)
                        {
                            wf11ContractActivity.Contactor = combox.SelectedItem.ToString();
                        }
                        else
                        {
                            // The following-step list holds the dictionary's entries, so the
                            // selected item is cast back to its pair and only the Key is kept.
                            wf11ContractActivity.Activity = ((KeyValuePair<string, string>)combox.SelectedItem).Key;
                        }
                    }
                    if (contactor.Children[j].GetType() == typeof(CheckBox))
                    {
                        CheckBox check = (CheckBox)contactor.Children[j];
                        // IsChecked is read as a plain bool.
                        wf11ContractActivity.Multi = check.IsChecked.Value;
                    }
                }
                _wf11Activity.ActivityContactors.Add(wf11ContractActivity);
            }
        }
        #endregion

        #region 存储过程设置

        #region 参数操作
        /// <summary>
        /// Adds only the screen row for a parameter; CreateProcedureParam adds the matching model
        /// entry. Callers pass the same index to both so row i and ProcedureParams[i] stay the same
        /// parameter, which the focus handlers depend on.
        /// </summary>
        private void CreateProcedureParamSpnl(int index, ProcedureParem procdureParam)
        {
            countwf11ap++;
            if (index == -1)
            {
                spnlProcedureParams.Children.Add(this.CreateProcedureParamUI(countwf11ap, procdureParam));
            }
            else
            {
                spnlProcedureParams.Children.Insert(index, this.CreateProcedureParamUI(countwf11ap, procdureParam));
            }
        }

        /// <summary>
        /// Adds an empty parameter at the same position as the row made by
        /// CreateProcedureParamSpnl.
        /// </summary>
        private void CreateProcedureParam(int index)
        {
            if (_wf11ActivityProcedure == null)
                return;

            ProcedureParem procdureParam = new ProcedureParem();

            if (index == -1)
            {
                _wf11ActivityProcedure.ProcedureParams.Add(procdureParam);
            }
            else
            {
                _wf11ActivityProcedure.ProcedureParams.Insert(index, procdureParam);
            }
        }

        /// <summary>
        /// Builds one parameter row: name box, value-type list and value box. Focus handlers record
        /// the row's position, and LostFocus or DropDownClosed write the value back.
        /// </summary>
        private StackPanel CreateProcedureParamUI(int index, ProcedureParem procdureParam)
        {
            StackPanel spnlProParam = new StackPanel();
            spnlProParam.Name = string.Format("spnlProcedureParam{0}", index);
            spnlProParam.Orientation = System.Windows.Controls.Orientation.Horizontal;
            spnlProParam.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            TextBox txtParamName = new TextBox();
            txtParamName.Name = string.Format("txtParamName{0}", index);
            txtParamName.Width = 102;
            txtParamName.Height = 25;
            txtParamName.FontSize = 12;
            txtParamName.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtParamName.Margin = new System.Windows.Thickness(0, 1, 2, 1);
            txtParamName.GotFocus += new RoutedEventHandler(this.txtProcedureParam_GotFocus);
            txtParamName.LostFocus += new RoutedEventHandler(this.txtProcedureParamName_LostFocus);

            ComboBox cboParamValueType = new ComboBox();
            cboParamValueType.Name = string.Format("cboParamValueType{0}", index);
            cboParamValueType.Width = 95;
            cboParamValueType.Height = 25;
            cboParamValueType.FontSize = 12;
            cboParamValueType.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            cboParamValueType.Margin = new System.Windows.Thickness(6, 1, 2, 1);
            // Value-type choices come from the static list on WF11ActivityProcedure.
            cboParamValueType.ItemsSource = WF11ActivityProcedure.ParamValueType;
            cboParamValueType.GotFocus += new RoutedEventHandler(this.cboProcedureParam_GotFocus);
            cboParamValueType.DropDownClosed += new System.EventHandler(this.cboProcedureParam_DropDownClosed);

            TextBox txtParamValue = new TextBox();
            txtParamValue.Name = string.Format("txtParamValue{0}", index);
            txtParamValue.Width = 90;
            txtParamValue.Height = 25;
            txtParamValue.FontSize = 12;
            txtParamValue.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtParamValue.Margin = new System.Windows.Thickness(6, 1, 2, 1);
            txtParamValue.GotFocus += new RoutedEventHandler(this.txtProcedureParam_GotFocus);
            txtParamValue.LostFocus += new RoutedEventHandler(this.txtProcedureParamValue_LostFocus);

            // Null or empty stored text shows as an empty box, and an empty type leaves the list
            // unselected.
            if (procdureParam != null)
            {
                txtParamName.Text = string.IsNullOrEmpty(procdureParam.ParamName) ? string.Empty : procdureParam.ParamName;
                if (!string.IsNullOrEmpty(procdureParam.ParamValueType))
                    cboParamValueType.SelectedItem = procdureParam.ParamValueType;
                txtParamValue.Text = string.IsNullOrEmpty(procdureParam.ParamValue) ? string.Empty : procdureParam.ParamValue;
            }
            spnlProParam.Children.Add(txtParamName);
            spnlProParam.Children.Add(cboParamValueType);
            spnlProParam.Children.Add(txtParamValue);
            return spnlProParam;
        }

        /// <summary>
        /// Records the row's position by matching its Name among the parameter rows; the row is
        /// left at -1 only if no row has that Name.
        /// </summary>
        private void cboProcedureParam_GotFocus(object sender, RoutedEventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            StackPanel spnl = (StackPanel)cbo.Parent;
            _wf11paramSelectedIndex = -1;
            for (int i = 0; i < spnlProcedureParams.Children.Count; i++)
            {
                if (((StackPanel)spnlProcedureParams.Children[i]).Name == spnl.Name)
                {
                    _wf11paramSelectedIndex = i;
                    return;
                }
            }
        }
        private void cboProcedureParam_DropDownClosed(object sender, System.EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            if (cbo.SelectedItem == null)
                return;
            // Writes at the position recorded by this list's GotFocus, which runs when the list
            // takes focus before its drop-down closes.
            _wf11ActivityProcedure.ProcedureParams[_wf11paramSelectedIndex].ParamValueType = cbo.SelectedItem.ToString();
        }

        /// <summary>
        /// Shared by the name and value boxes of each row; it records the position that their
        /// LostFocus handlers write to.
        /// </summary>
        private void txtProcedureParam_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            StackPanel spnl = (StackPanel)txt.Parent;
            _wf11paramSelectedIndex = -1;
            for (int i = 0; i < spnlProcedureParams.Children.Count; i++)
            {
                if (((StackPanel)spnlProcedureParams.Children[i]).Name == spnl.Name)
                {
                    _wf11paramSelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Saves the typed name into the parameter at the position recorded when this box got
        /// focus.
        /// </summary>
        private void txtProcedureParamName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtParamName = (TextBox)sender;
            _wf11ActivityProcedure.ProcedureParams[_wf11paramSelectedIndex].ParamName = txtParamName.Text;
        }

        private void txtProcedureParamValue_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtParamValue = (TextBox)sender;
            // Same write-back for the value box; an empty value is stored as typed and is rejected
            // later by CheckProcedureParam.
            _wf11ActivityProcedure.ProcedureParams[_wf11paramSelectedIndex].ParamValue = txtParamValue.Text;
        }
        #endregion

        #region 对WF11ActivityProcedure的操作
        /// <summary>
        /// Shows a procedure: its name goes to the name box and its parameter rows are rebuilt from
        /// its ProcedureParams, in order. The recorded row is cleared because the old rows are
        /// gone.
        /// </summary>
        private void BindProcedure(WF11ActivityProcedure wf11ActivityProcedure)
        {
            txtProcName.Text = wf11ActivityProcedure.ProcName;
            spnlProcedureParams.Children.Clear();
            for (int i = 0; i < wf11ActivityProcedure.ProcedureParams.Count; i++)
            {
                this.CreateProcedureParamSpnl(-1, wf11ActivityProcedure.ProcedureParams[i]);
            }
            _wf11paramSelectedIndex = -1;
        }

        /// <summary>
        /// Creates a procedure with a generated name, puts it at the end or at index, makes it
        /// current and selects it in the list.
        /// </summary>
        private void AddProcedure(int index)
        {
            _wf11ActivityProcedure = new WF11ActivityProcedure();
            _wf11ActivityProcedure.ProcName = _ProcNamePrefix + GetProcedureIdentityNo().ToString();

            if (index == -1)
            {
                _wf11ActivityProcedures.Add(_wf11ActivityProcedure);
                _wf11apSelectedIndex = _wf11ActivityProcedures.Count - 1;
            }
            else
            {
                _wf11ActivityProcedures.Insert(index, _wf11ActivityProcedure);
                _wf11apSelectedIndex = index;
            }

            BindProcedure(_wf11ActivityProcedure);
            // Setting the list selection also raises SelectionChanged, which binds the same
            // procedure a second time.
            if (lstProcedures.ItemsSource != null)
                lstProcedures.SelectedIndex = _wf11apSelectedIndex;
        }

        /// <summary>
        /// Collects the numbers already used in generated names and passes them to
        /// DesignerUtils.GetIdentityNo, whose result becomes the new name's suffix. For example,
        /// Procedure3 gives 3.
        /// </summary>
        private int GetProcedureIdentityNo()
        {
            int valInt = 0;
            List<int> intList = new List<int>();
            for (int i = 0; i < _wf11ActivityProcedures.Count; i++)
            {
                if (_wf11ActivityProcedures[i].ProcName.IndexOf(_ProcNamePrefix) != -1)
                {
                    // A failed parse leaves 0, so names whose tail is not a number, and a tail of
                    // 0, are skipped.
                    int.TryParse(_wf11ActivityProcedures[i].ProcName.Substring(_ProcNamePrefix.Length), out valInt);
                    if (valInt != 0) intList.Add(valInt);
                }
            }
            return DesignerUtils.GetIdentityNo(intList);
        }

        private void btnAddProcedure_Click(object sender, RoutedEventArgs e)
        {
            this.AddProcedure(-1);
        }

        /// <summary>
        /// Inserts before the selected procedure, taking its position, or appends when none is
        /// selected.
        /// </summary>
        private void btnInsertProcedure_Click(object sender, RoutedEventArgs e)
        {

            if (_wf11apSelectedIndex != -1)
            {
                this.AddProcedure(_wf11apSelectedIndex);
            }
            else
            {
                this.AddProcedure(-1);
            }
        }

        /// <summary>
        /// Removes the selected procedure and selects the one now at the same position, or the new
        /// last one. For example, deleting position 2 of 3 leaves 2 items, so position 1 is
        /// selected; deleting position 0 keeps 0, now the former second item.
        /// </summary>
        private void btnDeleteProcedure_Click(object sender, RoutedEventArgs e)
        {
            if (_wf11apSelectedIndex != -1)
            {
                _wf11ActivityProcedures.RemoveAt(_wf11apSelectedIndex);
                if (_wf11ActivityProcedures.Count == _wf11apSelectedIndex)
                    _wf11apSelectedIndex--;
                if (_wf11ActivityProcedures.Count != 0)
                    lstProcedures.SelectedIndex = _wf11apSelectedIndex;
                else
                {
                    // With nothing left to select, SelectionChanged will not clear the editor, so
                    // it is cleared here, and the deleted procedure is no longer edited.
                    _wf11ActivityProcedure = null;
                    txtProcName.Text = string.Empty;
                    spnlProcedureParams.Children.Clear();
                }
            }
        }
        #endregion

        #region Procedure Params 操作
        /// <summary>
        /// Appends an empty parameter row and its model entry, then clears the recorded row.
        /// </summary>
        private void btnAddParam_Click(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityProcedure == null)
                return;
            this.CreateProcedureParamSpnl(-1, null);
            this.CreateProcedureParam(-1);
            _wf11paramSelectedIndex = -1;
        }

        /// <summary>
        /// Inserts above the focused parameter row, or at the top when no row is recorded; both the
        /// screen row and the model entry use the same position.
        /// </summary>
        private void btnInsertParam_Click(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityProcedure == null)
                return;
            if (_wf11paramSelectedIndex != -1)
            {
                this.CreateProcedureParamSpnl(_wf11paramSelectedIndex, null);
                this.CreateProcedureParam(_wf11paramSelectedIndex);
            }
            else
            {
                this.CreateProcedureParamSpnl(0, null);
                this.CreateProcedureParam(0);
            }
            _wf11paramSelectedIndex = -1;
        }

        /// <summary>
        /// Deletes the focused parameter row, or the last row when none is recorded, from both
        /// ProcedureParams and the panel at the same position.
        /// </summary>
        private void btnDelteParam_Click(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityProcedure == null)
                return;
            if (_wf11paramSelectedIndex != -1)
            {
                _wf11ActivityProcedure.ProcedureParams.RemoveAt(_wf11paramSelectedIndex);
                spnlProcedureParams.Children.RemoveAt(_wf11paramSelectedIndex);
            }
            else
            {
                if (spnlProcedureParams.Children.Count != 0)
                {
                    _wf11ActivityProcedure.ProcedureParams.RemoveAt(spnlProcedureParams.Children.Count - 1);
                    spnlProcedureParams.Children.RemoveAt(spnlProcedureParams.Children.Count - 1);
                }
            }
            _wf11paramSelectedIndex = -1;
        }

        /// <summary>
        /// Every parameter must have a name, a type and a value; a procedure with no parameters
        /// passes.
        /// </summary>
        private bool CheckProcedureParam(WF11ActivityProcedure wf11Procedure)
        {
            for (int i = 0; i < wf11Procedure.ProcedureParams.Count; i++)
            {
                if (string.IsNullOrEmpty(wf11Procedure.ProcedureParams[i].ParamName) ||
                    string.IsNullOrEmpty(wf11Procedure.ProcedureParams[i].ParamValueType) ||
                    string.IsNullOrEmpty(wf11Procedure.ProcedureParams[i].ParamValue))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 保存Procedure
        /// <summary>
        /// Checks the procedures in list order and names the first one with an incomplete
        /// parameter.
        /// </summary>
        private bool CheckProcedure()
        {
            for (int i = 0; i < _wf11ActivityProcedures.Count; i++)
            {
                if (!CheckProcedureParam(_wf11ActivityProcedures[i]))
                {
                    MessageBox.Show(string.Format("请您填写完整存储过程{0}的参数！", _wf11ActivityProcedures[i].ProcName));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The handler ignores -1, which the list reports while its selected item is removed or the
        /// list is empty.
        /// </summary>
        private void lstProcedures_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstProcedures.SelectedIndex != -1)
            {
                _wf11ActivityProcedure = _wf11ActivityProcedures[lstProcedures.SelectedIndex];
                _wf11apSelectedIndex = lstProcedures.SelectedIndex;
                BindProcedure(_wf11ActivityProcedure);
            }
        }

        /// <summary>
        /// Enter commits a rename, just as leaving the box does; an empty name is refused and focus
        /// is kept.
        /// </summary>
        private void txtProcName_KeyUp(object sender, KeyEventArgs e)
        {
            if (_wf11ActivityProcedure == null)
                return;
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                if (string.IsNullOrEmpty(txtProcName.Text))
                {
                    MessageBox.Show("存储过程名称不能为空！");
                    txtProcName.Focus();
                }
                else if (_wf11ActivityProcedure.ProcName != txtProcName.Text)
                {
                    _wf11ActivityProcedure.ProcName = txtProcName.Text;
                    // Removing and re-inserting the same object at the same index makes the
                    // collection raise change notifications, so the list redraws the row with the
                    // new name. Reselecting restores the selection cleared by the removal and
                    // rebinds the editor.
                    _wf11ActivityProcedures.RemoveAt(_wf11apSelectedIndex);
                    _wf11ActivityProcedures.Insert(_wf11apSelectedIndex, _wf11ActivityProcedure);
                    lstProcedures.SelectedIndex = _wf11apSelectedIndex;
                    // Focus leaves the box, so its LostFocus runs, finds the name already saved
                    // and does nothing.
                    this.Focus();
                }
            }
            // Every key is marked handled, not only Enter.
            e.Handled = true;
        }

        /// <summary>
        /// Focus in the name box means no parameter row is current, so parameter Insert and Delete
        /// fall back to their defaults.
        /// </summary>
        private void txtProcName_GotFocus(object sender, RoutedEventArgs e)
        {
            _wf11paramSelectedIndex = -1;
        }

        /// <summary>
        /// Commits a changed name on leaving the box; an empty name brings back the stored name and
        /// returns focus with the text selected.
        /// </summary>
        private void txtProcName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_wf11ActivityProcedure == null)
                return;
            if (string.IsNullOrEmpty(txtProcName.Text))
            {
                MessageBox.Show("存储过程名称不能为空！");
                txtProcName.Text = _wf11ActivityProcedure.ProcName;
                txtProcName.Focus();
                txtProcName.SelectAll();
            }
            else if (_wf11ActivityProcedure.ProcName != txtProcName.Text)
            {
                _wf11ActivityProcedure.ProcName = txtProcName.Text;
                _wf11ActivityProcedures.RemoveAt(_wf11apSelectedIndex);
                _wf11ActivityProcedures.Insert(_wf11apSelectedIndex, _wf11ActivityProcedure);
                lstProcedures.SelectedIndex = _wf11apSelectedIndex;
            }
        }

        /// <summary>
        /// Replaces the step's procedures with the working list's objects themselves, not copies,
        /// so the step afterwards holds the procedures edited here.
        /// </summary>
        private void SaveProcedure()
        {
            _wf11Activity.ActivityProcedures.Clear();
            for (int i = 0; i < _wf11ActivityProcedures.Count; i++)
            {
                _wf11Activity.ActivityProcedures.Add(_wf11ActivityProcedures[i]);
            }
        }
        #endregion

        #endregion

        #region 确认与取消

        /// <summary>
        /// OK handles four cases: nothing to check, contactors only, procedures only, or both. The
        /// activity keeps what the dialog shows, deletions included.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing shown: the activity keeps no contactors and no procedures.
            if (IsNoContactor && _wf11ActivityProcedures.Count == 0)
            {
                // Clears any contactors and procedures the step had before.
                _wf11Activity.ActivityContactors.Clear();
                _wf11Activity.ActivityProcedures.Clear();
                this.DialogResult = true;
                return;
            }

            if (!IsNoContactor || _wf11ActivityProcedures.Count > 0)
            {
                bool checkFlag = true;
                // Both checks run even when the first fails, so a procedure message can appear
                // while a contactor list is focused; a failed check leaves the dialog open.
                if (!IsNoContactor && !this.CheckContactor()) checkFlag = false;
                if (_wf11ActivityProcedures.Count > 0 && !this.CheckProcedure()) checkFlag = false;

                if (checkFlag)
                {
                    // Contactors are saved only after CheckContactor has passed, which
                    // SaveContactor relies on.
                    if (!IsNoContactor) SaveContactor();
                    else _wf11Activity.ActivityContactors.Clear();
                    // An empty procedure list replaces the activity's list too.
                    SaveProcedure();
                    this.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Nothing is written back: the contactor rows are read only in SaveContactor and the
        /// procedures only in SaveProcedure, so the step keeps its stored data.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion


    }
}
