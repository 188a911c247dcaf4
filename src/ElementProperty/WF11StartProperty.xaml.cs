/*
 * WPF property panel for a start element: ShowProperty keeps the element in a field and copies its
 * unique ID and title into two text boxes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.ElementProperty
{
    public partial class WF11StartProperty : UserControl, IWF11ElementProperty
    {
        private WF11Start _wf11Start;

        public WF11StartProperty()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        #region IWF11ElementProperty Members

        public void ShowProperty(UIElement wf11Element)
        {
            _wf11Start = wf11Element as WF11Start;

            // Any other element type leaves the boxes showing their previous values, while the
            // field becomes null.
            if (_wf11Start == null) return;

            txtUniqueID.Text = _wf11Start.UniqueID;
            txtName.Text = _wf11Start.Title;
        }

        #endregion
    }
}
