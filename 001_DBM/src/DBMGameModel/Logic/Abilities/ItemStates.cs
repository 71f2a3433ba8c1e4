/*
 * Item filter: Attached, UnAttached, or Any as the default value.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum ItemStates
    {
        Any,
        Attached,
        UnAttached
    }
}
