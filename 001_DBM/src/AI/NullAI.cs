/*
 * Makes the most passive choice at each decision: it always draws from the room deck, never builds
 * or uses an ability (it returns null), discards the first cards offered, and picks targets in the
 * order the helper lists them.
 */
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBM.AI
{
    public class NullAI : AIBrain
    {
        public DeckType SelectWhereToDrawFrom(GameBoard gameState, Boss player)
        {
            return DeckType.RoomDeck;
        }

        public IEnumerable<ILogicCard> DiscardCards(GameBoard gameState, Boss player, IEnumerable<ILogicCard> cards, int amount)
        {
            return cards.Take(amount);
        }

        public Room SelectRoomToBuild(GameBoard gameState, Boss player)
        {
            return null;
        }

        public DungeonSlot SelectPositionToBuild(GameBoard gameState, Boss player, Room room)
        {
            return null;
        }

        public AbilitySelectedInformation SelectAbilityToUse(GameBoard gameState, Boss player)
        {
            return null;
        }

        public IEnumerable<ILogicCard> SelectTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider target)
        {
            var possibleTargets = AIHelper.Instance.GetTargetTargets(gameState, target);

            // Caps the request at what exists; e.g. 3 targets wanted from 2 candidates takes 2.
            int take = System.Math.Min(target.TargetsAmount, possibleTargets.Count);
            return possibleTargets.Take(take);
        }

        public IEnumerable<ILogicCard> SelectCommandTargets(GameBoard gameState, BaseTargetProvider target)
        {
            // Command targets reuse the trigger logic with no player, and that method doesn't read
            // the player.
            return this.SelectTriggerTargets(gameState, null, target);
        }
    }
}
