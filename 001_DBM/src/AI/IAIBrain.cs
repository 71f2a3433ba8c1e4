/*
 * Declares the decisions a computer-controlled boss makes during play: which deck to draw from,
 * which cards to discard, which room to build and where, which ability to use, and which cards to
 * target. It also defines the deck choices and the game-phase labels.
 */
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities.Targets;
using System.Collections.Generic;

namespace DBM.AI
{
    public enum DeckType
    {
        RoomDeck,
        SpellDeck
    }

    public interface AIBrain
    {
        DeckType SelectWhereToDrawFrom(GameBoard gameState,Boss player);
        IEnumerable<ILogicCard> DiscardCards(GameBoard gameState, Boss player,IEnumerable<ILogicCard> cards, int amount);
        Room SelectRoomToBuild(GameBoard gameState, Boss player);
        DungeonSlot SelectPositionToBuild(GameBoard gameState, Boss player, Room selectedRoom);
        AbilitySelectedInformation SelectAbilityToUse(GameBoard gameState, Boss player);
        IEnumerable<ILogicCard> SelectTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider target);
        IEnumerable<ILogicCard> SelectCommandTargets(GameBoard gameState, BaseTargetProvider target);
    }

    public enum GamePhase
    {
        Setup,
        Early,
        Mid,
        Late
    }
}
