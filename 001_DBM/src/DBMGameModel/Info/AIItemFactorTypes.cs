/*
 * Item factor categories; None is last, so a default-initialized value is Kill.
 */
namespace DBMGameModel.Info
{
    public enum AIItemFactorTypes
    {
        Kill,
        Win,
        Soul,
        Wound,
        Positive,
        Negative,
        Destroy,
        Spell,
        Room,
        Damage,
        None
    }
}
