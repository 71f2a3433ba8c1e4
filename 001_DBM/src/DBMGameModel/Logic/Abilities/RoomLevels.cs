/*
 * Room level filter: Advanced, Ordinary, or Any as the default.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum RoomLevels
    {
        Any,
        Advanced,
        Ordinary
    }
}
