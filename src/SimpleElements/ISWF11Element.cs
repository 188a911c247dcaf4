using System.Windows.Controls;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.SimpleElements
{
    /// <summary>
    /// Lighter element contract for the palette items: a type plus one call that sets up dropping
    /// new elements on the design canvas.
    /// </summary>
    public interface ISWF11Element
    {
        WF11ElementType WF11Type { get; }
        /// <summary>
        /// Takes the container, the palette item's start location, the design canvas and its
        /// left/top bounds in one call; later drags use them to check and place the drop.
        /// </summary>
        void InitializeMe(Workflow11.Designer.Designer.IContainer container, System.Windows.Point startLocation, Canvas cnsParent, double canvasLeft, double canvasTop);
    }
}
