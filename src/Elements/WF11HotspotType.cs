/*
 * Four sides naming a hotspot, used to query and pick element hotspots.
 */
namespace Workflow11.Designer.Elements
{
    public enum WF11HotspotType
    {
        Left, Top,
        Right, Bottom
    }
}
