/*
 * Lets any panel that implements it display the properties of one given designer element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.ElementProperty
{
    public interface IWF11ElementProperty
    {
        void ShowProperty(UIElement wf11Element);
    }
}
