/*
 * Room treasure filter: single, multiple, or Any as the default.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum RoomTreasureType
    {
        Any,
        SingleTreasure,
        MultiTreasure
    }
}
