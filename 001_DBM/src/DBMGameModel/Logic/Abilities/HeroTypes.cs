/*
 * Hero kind filter: Ordinary, Epic, or Any as the default value.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum HeroTypes
    {
        Any,
        Ordinary,
        Epic
    }
}
