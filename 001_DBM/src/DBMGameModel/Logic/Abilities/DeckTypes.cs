/*
 * Deck filter: BoardDeck, DiscardPile, or Any as the default.
 */
namespace DBMGameModel.Logic.Abilities
{
    public enum DeckTypes
    {
        Any,
        BoardDeck,
        DiscardPile
    }
}
