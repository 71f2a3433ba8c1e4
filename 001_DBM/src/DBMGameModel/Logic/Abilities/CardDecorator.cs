/*
 * Card decorators; None is first and so the default value.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum CardDecorator
    {
        None,
        Disable,
        FlipDown,
        Wound,
        Soul,
        Activable
    }
}
