/*
 * Six text box filter kinds; None comes first, so it is the default value.
 */
namespace Workflow11.Designer.Utils
{
    public enum TextBoxFilterType
    {
        None,
        PositiveInteger,
        Integer,
        PositiveDecimal,
        Decimal,
        Alpha
    }
}
