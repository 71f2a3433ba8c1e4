namespace DBMGameModel.Logic.Abilities.Commands.Interfaces
{
    /// <summary>
    /// Commands whose spell stays with its player until the end of the game.
    /// </summary>
    public interface IUntilEndOfGameCommand
    {
    }
}
