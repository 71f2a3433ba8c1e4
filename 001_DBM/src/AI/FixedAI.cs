/*
 * Chooses moves deterministically from the statistics calculator's scores: discards take the
 * lowest-scored hand entries, while rooms and slots take the highest-scored option with a damage
 * tie-break. Deck choice, ability use and target selection go unchanged to a StatisticAI, so those
 * decisions stay weighted-random. Apart from the backup brain, no state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using DBM.AI.Statistics;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBM.AI
{
    public class FixedAI : AIBrain
    {
        /// <summary>
        /// Fallback brain for the decisions this class doesn't rank itself; it is created once per
        /// instance and reused for every call.
        /// </summary>
        private AIBrain backup = new StatisticAI();

        public DeckType SelectWhereToDrawFrom(GameBoard gameState, Boss player)
        {
            return this.backup.SelectWhereToDrawFrom(gameState, player);
        }

        public IEnumerable<ILogicCard> DiscardCards(GameBoard gameState, Boss player, IEnumerable<ILogicCard> cards, int amount)
        {
            var cardsStatistics = StatisticsCalculator.CalculateHandDiscardStatistics(gameState, player);
            // Sorts ascending by score, so the lowest-scored `amount` entries are discarded; e.g.
            // scores 0.1, 0.4, 0.2 with amount 2 discard the 0.1 and 0.2 cards.
            var toDiscard = cardsStatistics.OrderBy((t) => { return t.Item1; }).Take(amount)
                .Select((t) => { return t.Item2; });

            return toDiscard;
        }

        public Room SelectRoomToBuild(GameBoard gameState, Boss player)
        {
            var rooms = AIHelper.Instance.GetBuildableRooms(gameState, player);

            if (rooms.Count() != 0)
            {
                var roomsStatistics = StatisticsCalculator.CalculateRoomsStatistics(gameState, player, rooms);

                if (roomsStatistics != null)
                {
                    // The highest score wins; among equal scores the room with more Damage is
                    // preferred.
                    return roomsStatistics.OrderByDescending((t) => { return t.Item1; })
                        .ThenByDescending((t) => { return t.Item2.Damage; })
                        .First().Item2;
                }
            }
            // Null means no room is built, either because nothing is buildable or because the
            // calculator gave no statistics.
            return null;
        }

        public DungeonSlot SelectPositionToBuild(GameBoard gameState, Boss player, Room selectedRoom)
        {
            var slots = AIHelper.Instance.GetBuildablePositions(player, selectedRoom);

            if (slots.Count() != 0)
            {
                var slotStatistics = StatisticsCalculator.CalculateSlotStatistics(gameState, player, slots, selectedRoom);

                if (slotStatistics != null)
                {
                    // The highest score wins; ties go to the slot whose TopRoom has the least
                    // Damage, with an empty TopRoom counting as 0.
                    return slotStatistics.OrderByDescending((t) => { return t.Item1; })
                        .ThenBy((t) => { return t.Item2.TopRoom != null ? t.Item2.TopRoom.Damage : 0; })
                        .First().Item2;
                }
            }

            return null;
        }

        public AbilitySelectedInformation SelectAbilityToUse(GameBoard gameState, Boss player)
        {
            return backup.SelectAbilityToUse(gameState, player);
        }

        public IEnumerable<ILogicCard> SelectTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider target)
        {
            return backup.SelectTriggerTargets(gameState, player, target);
        }

        public IEnumerable<ILogicCard> SelectCommandTargets(GameBoard gameState, BaseTargetProvider target)
        {
            return backup.SelectCommandTargets(gameState, target);
        }
    }
}
