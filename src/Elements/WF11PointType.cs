/*
 * Two point kinds passed to ShowShadow alongside the point it receives.
 */
namespace Workflow11.Designer.Elements
{
    public enum WF11PointType
    {
        Precision, Excursion
    }
}
