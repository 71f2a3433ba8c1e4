/*
 * Lists border looks for a highlighted card; None is the default.
 */
namespace DBM.Common.Components
{
    public enum BorderStyles
    {
        None,
        Yellow,
        YellowGlow,
        Red,
        GreenGlow
    }
}
