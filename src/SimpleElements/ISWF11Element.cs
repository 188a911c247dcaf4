using System.Windows.Controls;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.SimpleElements
{
    /// <summary>
    /// Lighter element contract: only a type plus one-step placement onto a parent canvas.
    /// </summary>
    public interface ISWF11Element
    {
        WF11ElementType WF11Type { get; }
        /// <summary>
        /// Takes the container, the start location and the canvas offsets at once, so the element
        /// is placed in a single call.
        /// </summary>
        void InitializeMe(Workflow11.Designer.Designer.IContainer container, System.Windows.Point startLocation, Canvas cnsParent, double canvasLeft, double canvasTop);
    }
}
