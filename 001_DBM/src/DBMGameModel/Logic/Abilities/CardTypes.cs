/*
 * Card kind filter: Room, Spell, Item, or Any as the default.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum CardTypes
    {
        Any,
        Room,
        Spell,
        Item
    }
}
