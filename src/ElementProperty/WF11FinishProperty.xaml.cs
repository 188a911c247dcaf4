using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.ElementProperty
{
    /// <summary>
    /// 流程图结束节点属性设置
    /// </summary>
    public partial class WF11FinishProperty : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WF11FinishProperty"/> class.
        /// </summary>
        public WF11FinishProperty()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 实际的WF11Finish的引用
        /// </summary>
        private WF11Finish _wf11Finish;

        /// <summary>
        /// 显示Finish属性
        /// </summary>
        /// <param name="wf11Element">The wf11 element.</param>
        public void ShowProperty(UIElement wf11Element)
        {
            // A non-WF11Finish argument clears the reference and returns early, so the text boxes
            // keep whatever the previous element showed.
            _wf11Finish = wf11Element as WF11Finish;
            if (_wf11Finish == null) return;
            // The ID box is read-only in the XAML. Only the name box is editable.
            txtUniqueID.Text = _wf11Finish.UniqueID;
            txtName.Text = _wf11Finish.Title;
        }
    }
}
