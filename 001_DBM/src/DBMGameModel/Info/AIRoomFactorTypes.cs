/*
 * Room factor categories; the default value of this enum is Kill.
 */
namespace DBMGameModel.Info
{
    public enum AIRoomFactorTypes
    {
        Kill,
        Spell,
        Combo,
        Positive,
        Destroy,
        Negative,
        Lure,
        Advanced
    }
}
