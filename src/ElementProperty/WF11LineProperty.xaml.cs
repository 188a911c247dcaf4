/*
 * Fills this control's text boxes with the unique ID and title of the WF11Line passed to
 * ShowProperty.
 */
using System.Windows.Controls;
using Workflow11.Designer.Elements;
using System.Windows;

namespace Workflow11.Designer.ElementProperty
{
    public partial class WF11LineProperty : UserControl
    {
        private WF11Line _wf11Line;

        public WF11LineProperty()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        public void ShowProperty(UIElement wf11Element)
        {
            _wf11Line = wf11Element as WF11Line;
            // Any other element is ignored, and the text boxes keep the values from the last line
            // shown.
            if (_wf11Line == null)
                return;

            this.txtUniqueID.Text = _wf11Line.UniqueID;
            this.txtName.Text = _wf11Line.Title;
        }
    }
}
