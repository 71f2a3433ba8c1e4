/*
 * Scores placing a chosen room into one specific dungeon slot. The score starts from the room's
 * base RoomCalculator value. It then adds placement bonuses or penalties for three card numbers,
 * based on the slot's index and the room type in the slot to its left. Finally it subtracts the
 * cost of covering the room already in the slot. The result is clamped at zero, and
 * StatisticsCalculator normalizes these scores across the candidate slots.
 */
using DBMGameModel.Info;
using DBMGameModel.Logic;
using System;
using System.Linq;

namespace DBM.AI.Statistics
{
    public static class DungeonSlotCalculator
    {
        /// <summary>
        /// Placement adjustments. A -1000 penalty usually pushes the slot to 0 after clamping.
        /// Example: a base of 300 gives 300 - 1000 = -700, which becomes 0.
        /// </summary>
        private static double invalidMinotaursMaze = -1000;
        private static double invalidDizzygasHallwayFirst = -1000;
        private static double invalidGoblinArmoryFirst = -200;
        private static double invalidDizzygasHallway = -500;
        private static double validDizzygasHallway = 500;
        private static double invalidGoblinArmory = -500;
        private static double validGoblinArmory = 500;
        private static double damageModifier = 50;

        public static double CalculateValue(GameBoard gameState, Boss player, DungeonSlot slot, Room room)
        {
            double value = 0;
            double penalty = 0;

            // Base value without phase modifiers. The build-over cost is charged below for this
            // exact slot, not for the cheapest buildable slot.
            value += RoomCalculator.CalculateValue(gameState, player, room, false);
            if (room.CardNumber == "BMA017")
            {
                value += MinotaurMazeNotLastFactor(player, slot);
            }
            if (room.CardNumber == "BMA015")
            {
                value += GoblinArmoryPlacementFactor(player, slot);
            }
            if (room.CardNumber == "BMA029")
            {
                value += DizzygasHallwayPlacementFactor(player, slot);
            }

            // An empty slot costs nothing. Otherwise CalculateBuildOverPenalty charges a flat 300
            // for covering an advanced room, nothing when an advanced room covers a plain one, and
            // otherwise the covered room's own value.
            if (slot.TopRoom != null)
            {
                penalty = RoomCalculator.CalculateBuildOverPenalty(gameState, player, room, slot.TopRoom);
            }
            return Math.Max(0, value - penalty);
        }

        private static double DamageModifier(Room newRoom, Room oldRoom)
        {
            double value = 0;
            // Adds 50 per point of damage lost when the new room deals less than the old one,
            // except for BMA017. Example: old damage 3 and new damage 1 give 100.
            if (newRoom.CardNumber != "BMA017" && newRoom.Damage < oldRoom.Damage)
            {
                value += (oldRoom.Damage - newRoom.Damage) * damageModifier;
            }
            return value;
        }

        private static double MinotaurMazeNotLastFactor(Boss player, DungeonSlot slot)
        {
            double value = 0;
            // Index 4 is the fifth slot, so BMA017 is penalized only in that position.
            if (player.Dungeon.IndexOf(slot) == 4)
            {
                value += invalidMinotaursMaze;
            }
            return value;
        }

        private static double GoblinArmoryPlacementFactor(Boss player, DungeonSlot slot)
        {
            double value = 0;
            // Placement adjustments apply only to a dungeon of exactly five slots.
            if (player.DungeonSize == 5)
            {
                int index = player.Dungeon.IndexOf(slot);
                // The first slot has no left neighbour and gets -200. Every other slot checks the
                // top room at index - 1: +500 if it is a monster room, -500 otherwise.
                if (index == 0)
                {
                    value += invalidGoblinArmoryFirst;
                }
                else
                {
                    if (player.Dungeon[index - 1].TopRoom.RoomType == RoomInfo.RoomTypes.Monster)
                    {
                        value += validGoblinArmory;
                    }
                    else
                    {
                        value += invalidGoblinArmory;
                    }
                }
            }
            return value;
        }

        private static double DizzygasHallwayPlacementFactor(Boss player, DungeonSlot slot)
        {
            double value = 0;
            // Same pattern as the armory, but keyed on a trap room to the left, and the first slot
            // costs -1000.
            if (player.DungeonSize == 5)
            {
                int index = player.Dungeon.IndexOf(slot);
                if (index == 0)
                {
                    value += invalidDizzygasHallwayFirst;
                }
                else
                {
                    if (player.Dungeon[index - 1].TopRoom.RoomType == RoomInfo.RoomTypes.Trap)
                    {
                        value += validDizzygasHallway;
                    }
                    else
                    {
                        value += invalidDizzygasHallway;
                    }
                }
            }
            return value;
        }
    }
}
