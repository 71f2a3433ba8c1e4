/*
 * Hero state filter: Dead, Alive, or Any as the default value.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum HeroStates
    {
        Any,
        Dead,
        Alive
    }
}
