/*
 * Three focus states an element reports through its WF11State property.
 */
namespace Workflow11.Designer.Elements
{
    public enum WF11ElementState
    {
        Focus, UnFocus, Selected
    }
}
