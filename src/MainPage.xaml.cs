using System.Windows;
using System.Windows.Controls;

namespace Workflow11.Designer
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Replaces the XAML layout root with a Designer.Container, so anything declared inside
        /// LayoutRoot is never shown.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();

            // Host the Designer.Container as the content of the page.
            this.Content = new Designer.Container();
        }
    }
}
