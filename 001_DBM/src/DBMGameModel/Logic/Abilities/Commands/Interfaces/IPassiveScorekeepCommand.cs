/*
 * Reports soul and wound buff amounts as integers, taking no arguments.
 */
namespace DBMGameModel.Logic.Abilities.Commands.Interfaces
{
    public interface IPassiveScorekeepCommand
    {
        int SoulBuff();
        int WoundBuff();
    }
}
