/*
 * Turns heuristic scores from the other calculators into selection probabilities. Each
 * Calculate...Statistics method scores every candidate: cards in hand, rooms, dungeon slots or
 * usable abilities. NormalizeValues then shifts the scores so the lowest is zero and scales them
 * to sum to 1, with a per-candidate floor. Several of these methods return null when no candidate
 * scores above zero. Trigger and command targets are handed to the TriggerCalculator held by the
 * instance.
 */
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBM.AI.Statistics
{
    public class StatisticsCalculator
    {
        /// <summary>
        /// Created in the constructor and used only by the two target methods.
        /// </summary>
        private TriggerCalculator triggerCalculator;

        public StatisticsCalculator()
        {
            this.triggerCalculator = new TriggerCalculator();
        }

        private const double EarlyRoomMinChance = 5;
        private const double MidRoomMinChance = 7.5;
        private const double LateRoomMinChance = 10;

        public static double CalculateDeckDrawStatistics(GameBoard gameState, Boss player)
        {
            return DrawCalculator.CalculateDeckDrawValue(gameState, player);
        }

        // Obtiene una lista de cartas que el jugador debería descartar
        public static IEnumerable<Tuple<double, ILogicCard>> CalculateHandDiscardStatistics(GameBoard gameState, Boss player, double minCardChance = 0)
        {
            List<double> values = new List<double>();
            // Room values come first and spell values after them. This matches the order of the
            // concatenated cards passed to NormalizeValues, so each value lines up with its card
            // by index.
            foreach (Room room in player.RoomsInHand)
            {
                values.Add(DiscardCalculator.CalculateDiscardValue(gameState, player, room));
            }
            // Max throws InvalidOperationException on an empty list, so the hand must hold at
            // least one room. The result is the reference score that every spell is scaled from.
            double bestRoom = values.Max();
            foreach (Spell spell in player.SpellsInHand)
            {
                values.Add(DiscardCalculator.CalculateDiscardValue(gameState, player, spell, bestRoom));
            }
            return NormalizeValues(values, player.RoomsInHand.AsEnumerable<ILogicCard>().Concat(player.SpellsInHand), minCardChance);
        }

        public static IEnumerable<Tuple<double, Room>> CalculateRoomsStatistics(GameBoard gameState, Boss player, IEnumerable<Room> rooms, double minCardChance = -1)
        {
            if (minCardChance < 0)
            {
                switch (AIHelper.Instance.GetGamePhase(gameState))
                {
                    case GamePhase.Setup: break;
                    case GamePhase.Early: break;
                    case GamePhase.Mid: break;
                    case GamePhase.Late: break;
                }
            }
            return InternalCalculateRoomsStatistics(gameState, player, rooms, minCardChance);
        }

        // Saca la lista de valores de cada sala para su evaluación respecto a las otras
        private static IEnumerable<Tuple<double, Room>> InternalCalculateRoomsStatistics(GameBoard gameState, Boss player, IEnumerable<Room> rooms, double minCardChance)
        {
            List<double> values = new List<double>();
            foreach (Room room in rooms)
            {
                values.Add(RoomCalculator.CalculateValue(gameState, player, room, true));
            }
            // RoomCalculator clamps its scores at 0, so a maximum of 0 means every room scored 0.
            // In that case null is returned instead of a distribution.
            if (values.Max() == 0)
            {
                return null;
            }
            else
            {
                return NormalizeValues<Room>(values, rooms, minCardChance);
            }
        }

        public static IEnumerable<Tuple<double, DungeonSlot>> CalculateSlotStatistics(GameBoard gameState, Boss player, IEnumerable<DungeonSlot> slots, Room selectedRoom, double minSlotChance = 0)
        {
            List<double> values = new List<double>();
            foreach (DungeonSlot slot in slots)
            {
                values.Add(DungeonSlotCalculator.CalculateValue(gameState, player, slot, selectedRoom));
            }
            // Same rule for slots: if all scores are 0, null is returned.
            if (values.Max() == 0)
            {
                return null;
            }
            else
            {
                return NormalizeValues<DungeonSlot>(values, slots, minSlotChance);
            }
        }

        public static IEnumerable<Tuple<double, AbilitySelectedInformation>> CalculateAbilityStatistics(GameBoard gameState, Boss player, IEnumerable<Ability> usableAbilities, double minUsableChance = 0)
        {
            List<double> values = new List<double>();
            List<AbilitySelectedInformation> information = new List<AbilitySelectedInformation>();
            foreach (Ability ability in usableAbilities)
            {
                Tuple<double, AbilitySelectedInformation> data = AbilityCalculator.CalculateAbilityAndTargetValue(gameState, player, ability);
                // Abilities with no data or a score of 0 or less are dropped. values and
                // information grow together, so their indexes stay paired.
                if (data != null && data.Item1 > 0)
                {
                    values.Add(data.Item1);
                    information.Add(data.Item2);
                }
            }
            if (values.Count == 0)
            {
                return null;
            }
            else
            {
                return NormalizeValues<AbilitySelectedInformation>(values, information, minUsableChance);
            }
        }

        public IEnumerable<ILogicCard> CalculateTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider trigger)
        {
            IEnumerable<ILogicCard> result = null;

            if (trigger is SingleTargetProvider)
            {
                IEnumerable<ILogicCard> validTargets = (trigger as SingleTargetProvider).GetAvailableTargets(gameState);
                int validTargetsAmount = validTargets.Count();

                if (validTargetsAmount == 0)
                {
                    throw new InvalidOperationException("No available targets");
                }

                // When the valid targets number no more than TargetsAmount, all of them are
                // returned without scoring. Example: 2 valid targets with TargetsAmount 3 returns
                // both. Zero valid targets throws above.
                if (validTargetsAmount <= trigger.TargetsAmount)
                {
                    result = validTargets;
                }
            }

            if (result == null)
            {
                // Any other provider type, or a single-target provider with more targets than
                // needed, is decided by TriggerCalculator.
                result = this.triggerCalculator.CalculateTriggerTargets(gameState, player, trigger);
            }

            return result;
        }

        public IEnumerable<ILogicCard> CalculateCommandTargets(GameBoard gameState, BaseTargetProvider command)
        {
            return this.triggerCalculator.CalculateCommandTargets(gameState, command);
        }

        // Return values normalized to 0-1.
        // Min Chance determines the minimum chance a card should have to be played/selected.
        private static IEnumerable<Tuple<double, T>> NormalizeValues<T>(List<double> values, IEnumerable<T> elements, double minChance) where T : class
        {
            // values and elements must have the same count and order, since they are matched by
            // position.
            List<Tuple<double, T>> normalizedValues = new List<Tuple<double, T>>();

            if (values.Count == 1)
            {
                // A single candidate always gets probability 1, whatever minChance is.
                normalizedValues.Add(Tuple.Create(1d, elements.First()));
            }
            else
            {
                double minimum = values.Min();
                // After shifting by the minimum, the lowest-scored element gets exactly minChance
                // percent.
                values = values.Select(v => v - minimum).ToList();
                double minTotalSum = elements.Count() * minChance;
                double sum = values.Sum();
                if (sum != 0)
                {
                    // minChance is in percent, so each result is divided by 100. Example: values
                    // 10, 30, 50 with minChance 5 shift to 0, 20, 40 (sum 60). The multiplier is
                    // 85 / 60, and the results are 0.05, 0.333 and 0.617, which sum to 1.
                    double multiplier = (100 - minTotalSum) / sum;
                    int index = 0;
                    foreach (T element in elements)
                    {
                        normalizedValues.Add(Tuple.Create((minChance + multiplier * values[index++]) / 100, element));
                    }
                }
                else
                {
                    foreach (T element in elements)
                    {
                        // All values are equal, so each of the n elements gets 1/n.
                        normalizedValues.Add(Tuple.Create(1d / elements.Count(), element));
                    }
                }
            }
            return normalizedValues;
        }
    }
}
