/*
 * Makes every decision by chance through WaveServices.Random and RandomProvider.Shuffle, without
 * consulting any score statistics. StatisticAI holds it as its backup brain. Abilities are used
 * rarely. When one is chosen, its targets are filled at random before it is returned, so the
 * caller receives a complete selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.AI.Statistics;
using DBMGameModel;
using DBMGameModel.Logic;
using WaveEngine.Framework.Services;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBM.AI
{
    public class RandomAI : AIBrain
    {
        public DeckType SelectWhereToDrawFrom(GameBoard gameState, Boss player)
        {
            // An even coin flip between the room and spell decks.
            if (WaveServices.Random.NextBool())
            {
                return DeckType.RoomDeck;
            }
            else
            {
                return DeckType.SpellDeck;
            }
        }

        public IEnumerable<ILogicCard> DiscardCards(GameBoard gameState, Boss player, IEnumerable<ILogicCard> cards, int amount)
        {
            // Discards the first `amount` cards of a shuffled ordering of the offered cards.
            return RandomProvider.Shuffle(cards, false).Take(amount);
        }

        public Room SelectRoomToBuild(GameBoard gameState, Boss player)
        {
            // Returns a random buildable room, or null when the shuffled sequence is empty.
            return RandomProvider.Shuffle(AIHelper.Instance.GetBuildableRooms(gameState, player), false).FirstOrDefault();
        }

        public DungeonSlot SelectPositionToBuild(GameBoard gameState, Boss player, Room room)
        {
            var slots = AIHelper.Instance.GetBuildablePositions(player, room);

            // Finds the first dungeon slot that is empty and not already pending construction; it
            // is looked up in player.Dungeon directly, not in the buildable list.
            var topSlot = player.Dungeon
                .FirstOrDefault((slot) => { return slot.IsEmpty && !slot.PendingToBeBuilt; });
            // Non-advanced rooms go to that first free slot; advanced rooms, or a dungeon with no
            // free slot, get a random buildable position instead.
            if (!room.IsAdvanced && topSlot != null)
            {
                return topSlot;
            }

            return RandomProvider.Shuffle(slots, false).FirstOrDefault();
        }

        public AbilitySelectedInformation SelectAbilityToUse(GameBoard gameState, Boss player)
        {
            AbilitySelectedInformation res = null;
            // An ability is tried only when Next(0, 100) comes out below 10; otherwise null is
            // returned and no ability is used.
            if (WaveServices.Random.Next(0, 100) < 10)
            {
                Ability ability = RandomProvider.Shuffle(AIHelper.Instance.GetUsableAbilities(gameState, player), false).FirstOrDefault();
                if (ability != null)
                {
                    // The selection is built first so that its PossibleAbilityTargets exist to be
                    // filled in.
                    res = new AbilitySelectedInformation(gameState, ability);
                    SelectAbilityTargets(gameState, player, res);
                }
            }

            return res;
        }

        public IEnumerable<ILogicCard> SelectTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider target)
        {
            List<ILogicCard> targets = AIHelper.Instance.GetTargetTargets(gameState, target);
            int take = Math.Min(target.TargetsAmount, targets.Count);
            return RandomProvider.Shuffle(targets, false).Take(take);
        }

        public IEnumerable<ILogicCard> SelectCommandTargets(GameBoard gameState, BaseTargetProvider target)
        {
            return SelectTriggerTargets(gameState, null, target);
        }

        /// <summary>
        /// Walks every target group i and every provider j inside it, and stores a random pick of
        /// at most TargetsAmount candidates for each through SetSelectedTargets.
        /// </summary>
        private void SelectAbilityTargets(GameBoard gameState, Boss player, AbilitySelectedInformation abilitySelected)
        {
            for (int i = 0; i < abilitySelected.PossibleAbilityTargets.Count; i++)
            {
                for (int j = 0; j < abilitySelected.PossibleAbilityTargets[i].Item2.Count; j++)
                {
                    var abilityTarget = abilitySelected.PossibleAbilityTargets[i].Item2[j];
                    // E.g. a provider asking for 2 targets among 5 candidates gets 2 shuffled
                    // picks; among 1 candidate it gets just that one.
                    int take = Math.Min(abilityTarget.Item1.TargetsAmount, abilityTarget.Item2.Count);
                    abilitySelected.SetSelectedTargets(i, j, RandomProvider.Shuffle(abilityTarget.Item2, false).Take(take));
                }
            }
        }
    }
}
