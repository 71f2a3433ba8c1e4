/*
 * Reports a passive damage amount and a multiplier for a room on a given board.
 */
namespace DBMGameModel.Logic.Abilities.Commands.Interfaces
{
    public interface IPassiveDamageCommand
    {
        int GetPassiveDamage(GameBoard gameboard, Room room);

        int GetPassiveMultiPlier(GameBoard gameboard, Room room);
    }
}
