/*
 * Turns the calculator's scores into weighted random choices, so better-scored options are picked
 * more often but not every time. Deck draws compare one chance value with a random number. Rooms,
 * slots and abilities are drawn by roulette-wheel selection over (weight, item) tuples. Discards
 * draw weighted cards to keep and throw away the rest. Target selection takes the calculator's
 * ordered candidates up to the requested amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.AI.Statistics;
using DBMGameModel.Logic;
using WaveEngine.Framework.Services;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBM.AI
{
    public class StatisticAI : AIBrain
    {
        private AIBrain backup = new RandomAI();
        /// <summary>
        /// Instance used for the target calculations; the other scores come from static methods.
        /// </summary>
        private StatisticsCalculator calculator = new StatisticsCalculator();

        public DeckType SelectWhereToDrawFrom(GameBoard gameState, Boss player)
        {
            var chance = StatisticsCalculator.CalculateDeckDrawStatistics(gameState, player);
            double rand = WaveServices.Random.NextDouble();

            // The computed chance acts as the room deck's share: with 0.7, random values up to 0.7
            // pick rooms and higher values pick spells.
            if (rand <= chance)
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

            var allToDiscard = StatisticsCalculator.CalculateHandDiscardStatistics(gameState, player);

            // Draws count minus amount cards to keep, weighted by the discard statistics, then
            // discards every offered card not among them; e.g. 6 cards with amount 2 keep 4
            // weighted picks and discard the rest.
            var savedCards = this.RandomSelection(allToDiscard, cards.Count() - amount);

            return cards.Where((c) => { return !savedCards.Contains(c); });
        }

        public Room SelectRoomToBuild(GameBoard gameState, Boss player)
        {
            var rooms = AIHelper.Instance.GetBuildableRooms(gameState, player);

            if (rooms.Count() != 0)
            {
                var roomStatistics = StatisticsCalculator.CalculateRoomsStatistics(gameState, player, rooms);

                if (roomStatistics != null)
                {
                    // Weighted pick among the buildable rooms by their scores.
                    return this.RandomSelection(roomStatistics);
                }
            }
            return null;
        }

        public DungeonSlot SelectPositionToBuild(GameBoard gameState, Boss player, Room selectedRoom)
        {
            var slots = AIHelper.Instance.GetBuildablePositions(player, selectedRoom);

            if (slots.Count() != 0)
            {
                var statistics = StatisticsCalculator.CalculateSlotStatistics(gameState, player, slots, selectedRoom);

                // Weighted pick among the buildable slots by their scores.
                return this.RandomSelection(statistics);
            }

            return null;
        }

        public AbilitySelectedInformation SelectAbilityToUse(GameBoard gameState, Boss player)
        {
            var abilitiesCard = AIHelper.Instance.GetUsableAbilities(gameState, player).Where((a) => { return(a != null); });

            if (abilitiesCard.Count() != 0)
            {
                var statistics = StatisticsCalculator.CalculateAbilityStatistics(gameState, player, abilitiesCard);

                if (statistics != null)
                {
                    return this.RandomSelection(statistics);
                }
            }
            return null;
        }

        public IEnumerable<ILogicCard> SelectTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider target)
        {
            if (AIHelper.Instance.GetTargetTargets(gameState, target).Count() != 0)
            {
                var targets = this.calculator.CalculateTriggerTargets(gameState, player, target);
                // Take never pads the result: when there are fewer candidates than TargetsAmount,
                // all of them are returned.
                if (targets != null)
                    return targets.Take(target.TargetsAmount);
            }
            // Empty result when the helper lists no possible targets or the calculator returns
            // null.
            return Enumerable.Empty<ILogicCard>();
        }

        public IEnumerable<ILogicCard> SelectCommandTargets(GameBoard gameState, BaseTargetProvider target)
        {
            if (AIHelper.Instance.GetTargetTargets(gameState, target).Count() != 0)
            {
                var targets = this.calculator.CalculateCommandTargets(gameState, target);
                if (targets != null)
                    return targets.Take(target.TargetsAmount);
            }
            return Enumerable.Empty<ILogicCard>();
        }

        /// <summary>
        /// Roulette-wheel pick: it subtracts each weight from one random number until the number
        /// falls within a weight. E.g. with weights 0.2, 0.5, 0.3 and rand 0.6, 0.6 exceeds 0.2 and
        /// leaves 0.4, which lies within 0.5, so the second element is chosen. The number isn't
        /// scaled by the weight total, so if it passes every weight the last element stays
        /// selected; empty input returns null.
        /// </summary>
        private T RandomSelection<T>(IEnumerable<Tuple<double, T>> elements) where T : class
        {
            T selection = null;
            double rand = WaveServices.Random.NextDouble();

            foreach (var element in elements)
            {
                selection = element.Item2;
                if (rand <= element.Item1)
                {
                    break;
                }

                rand -= element.Item1;
            }

            return selection;
        }

        /// <summary>
        /// Weighted sampling without replacement of `take` items; a take of zero or below returns
        /// an empty list.
        /// </summary>
        private IEnumerable<T> RandomSelection<T>(IEnumerable<Tuple<double, T>> elements, int take) where T : class
        {
            // Asking for as many items as exist, or more, returns every item with no randomness.
            if (take >= elements.Count())
                return elements.Select((t) => { return t.Item2; });

            T selection = null;
            List<Tuple<double, T>> candidates = elements.ToList();
            List<T> selections = new List<T>();

            for (int n = 0; n < take; n++)
            {
                // Scaling by the total of the remaining weights keeps each draw proportional after
                // earlier picks are removed; e.g. weights 1 and 3 give the second item a 3-in-4
                // chance in the first round.
                double rand = WaveServices.Random.NextDouble()
                    * candidates.Select((t) => { return t.Item1; }).Sum();

                int i;
                for (i = 0; i < candidates.Count; i++)
                {
                    selection = candidates[i].Item2;
                    if (rand <= candidates[i].Item1)
                    {
                        break;
                    }

                    rand -= candidates[i].Item1;
                }

                selections.Add(selection);
                // Removing the chosen candidate ensures no item is picked twice across the rounds.
                candidates.RemoveAt(i);
            }

            return selections;
        }
    }
}
