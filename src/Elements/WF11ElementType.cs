/*
 * Kinds of designer element, reported through each element's WF11Type property.
 */
namespace Workflow11.Designer.Elements
{
    public enum WF11ElementType
    {
        WF11Start,WF11Activity,WF11Condition,WF11Line,WF11Finish, 
    }
}
