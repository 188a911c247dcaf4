/*
 * Shows and edits one workflow activity's settings in a panel. ShowProperty accepts any UI
 * element, keeps it only when it is a WF11Activity, and BindProperty copies that activity's
 * ActivityProperty values into the text boxes, combo box and check boxes. Each handler then writes
 * its edit straight back to the same activity object. Text fields commit on Enter or when they
 * lose focus, the approve type commits when its drop-down closes, and check boxes commit on click.
 * Approver and action editing open separate windows built around the current activity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.ElementProperty
{
	public partial class WF11ActivityProperty : UserControl
	{
		/// <summary>
		/// The activity every handler reads and writes; it is replaced on each ShowProperty call
		/// and set to null when the element passed in is not a WF11Activity.
		/// </summary>
		private WF11Activity _wf11Element = null;

		public WF11ActivityProperty()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		public void ShowProperty(UIElement wf11Element)
		{
			_wf11Element = wf11Element as WF11Activity;

			// On a non-activity element the controls keep the values of the previously shown
			// activity, because binding is skipped.
			if (_wf11Element == null)
				return;

			BindProperty();
		}

		private void BindProperty()
		{
			txtUniqueID.Text = _wf11Element.UniqueID;
			txtOrder.Text = _wf11Element.ActivityProperty.order.ToString();
			txtName.Text = _wf11Element.Title;
			// The dictionary itself is the item source, so each combo item is a KeyValuePair<int,
			// string>.
			cboApproveType.ItemsSource = WF11Activity.ActivityType;
			// A fresh KeyValuePair matches the dictionary's item because struct equality compares
			// key and value. An unknown approve_type clears the selection instead.
			if (WF11Activity.ActivityType.ContainsKey(_wf11Element.ActivityProperty.approve_type))
				cboApproveType.SelectedItem = new KeyValuePair<int, string>(_wf11Element.ActivityProperty.approve_type, WF11Activity.ActivityType[_wf11Element.ActivityProperty.approve_type]);
			else
				cboApproveType.SelectedIndex = -1;
			chkAllowRepaet.IsChecked = _wf11Element.ActivityProperty.allow_repeat;
			chkAllowMail.IsChecked = _wf11Element.ActivityProperty.allow_mail;
			chkAllowNote.IsChecked = _wf11Element.ActivityProperty.allow_note;
			chkCanProcessing.IsChecked = _wf11Element.ActivityProperty.can_processing;
			chkCanReturn.IsChecked = _wf11Element.ActivityProperty.can_return;
			chkCanReturnAny.IsChecked = _wf11Element.ActivityProperty.can_return_any;
			chkChange.IsChecked = _wf11Element.ActivityProperty.can_change;
			chkCollect.IsChecked = _wf11Element.ActivityProperty.can_collect;
			chkStop.IsChecked = _wf11Element.ActivityProperty.can_stop;
			txtApprover.Text = _wf11Element.GetApproverText();
		}

		private void txtOrder_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				// Empty or non-numeric text leaves the stored order unchanged.
				int order;
				if (int.TryParse(txtOrder.Text, out order))
					_wf11Element.ActivityProperty.order = order;

				// 将焦点还给当前用户控件
				this.Focus();
			}

			// Every key release is marked handled here, not only Enter, so KeyUp stops bubbling
			// past this box.
			e.Handled = true;
		}

		private void txtOrder_LostFocus(object sender, RoutedEventArgs e)
		{
			int order;
			// Unparsable text is ignored, so the box can show text that differs from the stored
			// order until the next bind.
			if (!int.TryParse(txtOrder.Text, out order))
				return;

			// After Enter, focus moves away and this handler runs again; the stored value already
			// matches, so nothing is rewritten.
			if (_wf11Element.ActivityProperty.order != order)
			{
				_wf11Element.ActivityProperty.order = order;
			}
		}

		private void txtName_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				_wf11Element.ActivityProperty.name = txtName.Text;
				// Title is kept equal to the name, so the element's shown title follows the edit.
				_wf11Element.Title = txtName.Text;
				// 将焦点还给当前用户控件
				this.Focus();
			}

			e.Handled = true;
		}

		private void txtName_LostFocus(object sender, RoutedEventArgs e)
		{
			// The comparison skips the duplicate write after Enter has already stored the same
			// text.
			if (_wf11Element.ActivityProperty.name != txtName.Text)
			{
				_wf11Element.ActivityProperty.name = txtName.Text;
				_wf11Element.Title = txtName.Text;
			}
		}

		private void cboApproveType_DropDownClosed(object sender, EventArgs e)
		{
			// Closing the drop-down without a selection leaves approve_type as it was.
			if (cboApproveType.SelectedIndex != -1)
			{
				// SelectedItem is unboxed back to the KeyValuePair, and only its key is stored.
				_wf11Element.ActivityProperty.approve_type = ((KeyValuePair<int, string>)cboApproveType.SelectedItem).Key;
			}
		}

		private void chkAllowRepaet_Click(object sender, RoutedEventArgs e)
		{
			// Guards the case where ShowProperty was last given a non-activity element.
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.allow_repeat = chkAllowRepaet.IsChecked.Value;
		}

		private void chkAllowMail_Click(object sender, RoutedEventArgs e)
		{
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.allow_mail = chkAllowMail.IsChecked.Value;
		}

		private void chkAllowNote_Click(object sender, RoutedEventArgs e)
		{
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.allow_note = chkAllowNote.IsChecked.Value;
		}

		private void chkCanProcessing_Click(object sender, RoutedEventArgs e)
		{
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.can_processing = chkCanProcessing.IsChecked.Value;
		}

		private void chkCanReturn_Click(object sender, RoutedEventArgs e)
		{
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.can_return = chkCanReturn.IsChecked.Value;
		}

		private void chkCanReturnAny_Click(object sender, RoutedEventArgs e)
		{
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.can_return_any = chkCanReturnAny.IsChecked.Value;
		}

		private void chkChange_Click(object sender, RoutedEventArgs e)
		{
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.can_change = chkChange.IsChecked.Value;
		}

		private void chkCollect_Click(object sender, RoutedEventArgs e)
		{
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.can_collect = chkCollect.IsChecked.Value;
		}

		private void chkStop_Click(object sender, RoutedEventArgs e)
		{
			if (_wf11Element == null)
				return;

			_wf11Element.ActivityProperty.can_stop = chkStop.IsChecked.Value;
		}

		private void btnApprover_Click(object sender, RoutedEventArgs e)
		{
			// The approver text box is passed along with the activity, so the window gets the
			// control that shows the approver text.
			CWActivityApprover win = new CWActivityApprover(_wf11Element, txtApprover);
			win.Show();
		}

		private void btnAction_Click(object sender, RoutedEventArgs e)
		{
			CWActivityAction win = new CWActivityAction(_wf11Element);
			win.Show();
		}
	}
}
