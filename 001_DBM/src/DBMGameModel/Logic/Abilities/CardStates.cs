/*
 * Card face filter: FaceUp, FaceDown, or Any as the default.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum CardStates
    {
        Any,
        FaceUp,
        FaceDown
    }
}
