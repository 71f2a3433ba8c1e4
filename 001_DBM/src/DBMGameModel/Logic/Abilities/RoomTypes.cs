/*
 * Room type filter: Monster, Trap, or Any as the default.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum RoomTypes
    {
        Any,
        Monster,
        Trap
    }
}
