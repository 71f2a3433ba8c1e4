/*
 * Player filter: Opponent, Opponents, Owner, or Any as the default.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum PlayerTypes
    {
        Any,
        Opponent,
        Opponents,
        Owner
    }
}
