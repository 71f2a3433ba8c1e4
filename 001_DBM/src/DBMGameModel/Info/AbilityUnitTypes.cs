/*
 * Lists the AndOr, And and Or options; the default value is AndOr.
 */
namespace DBMGameModel.Info
{
    public enum AbilityUnitTypes
    {
        AndOr,
        And,
        Or
    }
}
