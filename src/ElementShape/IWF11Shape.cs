using System.Windows.Media;
using Workflow11.Designer.Elements;

namespace Workflow11.Designer.ElementShape
{
    /// <summary>
    /// Contract of the drawn shape inside every element and palette item: its state, title and
    /// colour.
    /// </summary>
    public interface IWF11Shape
    {
        WF11ElementState WF11State { get; }
        void SetFocus();
        void SetUnFocus();
        void SetSelected();
        void SetTitle(string title);
        string GetTitle();
        /// <summary>
        /// 图形填充颜色: recolours the shape's body and leaves the hotspots as they are.
        /// </summary>
        void Fill(Color color, double opacity);
    }
}
