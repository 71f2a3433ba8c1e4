/*
 * Lets a command reverse its own effect on a given game board.
 */
namespace DBMGameModel.Logic.Abilities.Commands.Interfaces
{
    public interface IUndoableCommand
    {
        void Undo(GameBoard gameboard);
    }
}
