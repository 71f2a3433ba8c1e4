/*
 * Gives a room card a non-negative heuristic value for the AI. The game phase selects three
 * tables: a score indexed by the room's damage, a score indexed by its number of treasures, and
 * per-factor weights. The weights are multiplied with the AI factors that CardInfoService lists
 * for the card. When requested, phase-specific modifiers are then added: the construction zone
 * combo in Setup, and bait and placement next to monster or trap rooms in Early and Mid. The
 * cheapest build-over penalty among the buildable slots is then subtracted. Other calculators pass
 * checkModifiers false to get only the table score.
 */
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework.Services;

namespace DBM.AI.Statistics
{
    public static class RoomCalculator
    {
        /// <summary>
        /// The damage and treasure tables are indexed directly by Damage and by Treasures.Length,
        /// so both must fall in 0..9. Each factor array has eight weights, indexed by the numeric
        /// value of an AI factor.
        /// </summary>
        private static double[] earlyDamageValue = { 0, 25, 100, 150, 175, 200, 200, 200, 200, 200 };
        private static double[] earlyTreasureValue = { 100, 50, 0, 0, 0, 0, 0, 0, 0, 0 };
        /// <summary>
        /// Weights can be negative. For example, the seventh Early weight subtracts 100 per unit of
        /// that factor.
        /// </summary>
        private static double[] earlyFactors = { 35, 20, 25, 0, 0, 0, -100, -25 };
        private static double[] midDamageValue = { 0, 25, 75, 175, 200, 200, 200, 200, 200, 200 };
        private static double[] midTreasureValue = { 0, 25, 100, 100, 125, 200, 200, 200, 200, 200 };
        private static double[] midFactors = { -15, 25, 0, 10, 25, -15, 25, 50 };
        private static double[] lateDamageValue = { 0, 25, 75, 175, 200, 200, 200, 200, 200, 200 };
        private static double[] lateTreasureValue = { 100, 75, 75, 0, 0, 0, 0, 0, 0, 0 };
        private static double[] lateFactors = { 0, 25, 50, 5, 175, -75, 150, 50 };

        /// <summary>
        /// Set far above the table scores so that a combo room stands out in Setup.
        /// </summary>
        private static double setupConstructionZoneComboValue = 10000;
        private static double invalidDizzygasHallwaySetup = -1000;
        private static double invalidDizzygasHallway = -100;
        private static double validDizzygasHallway = 100;
        private static double invalidGoblinArmory = -100;
        private static double validGoblinArmory = 100;
        private static double earlyBaitModifierValue = -100;
        private static double midBaitModifierValue = -100;
        private static double buildOverAdvancedPenalty = 300;

        /// <summary>
        /// Shared static flag, written by SetupGameModifiers and SetupConstructionZoneComboFactor.
        /// It holds the outcome of the latest Setup evaluation.
        /// </summary>
        private static bool setupConstructionZoneComboActive = false;

        /// <summary>
        /// Resolved once, when the class is first used. CalculateRoomValue checks it for null and
        /// skips the AI factors in that case.
        /// </summary>
        private static CardInfoService cardInfoService = WaveServices.GetService<CardInfoService>();

        public static double CalculateValue(GameBoard gameState, Boss player, Room room, bool checkModifiers = true)
        {
            var gamePhase = AIHelper.Instance.GetGamePhase(gameState);
            double[] selectedDamage = null;
            double[] selectedTreasure = null;
            double[] selectedFactors = null;

            // Setup reuses the Early tables.
            switch (gamePhase)
            {
                case GamePhase.Setup:
                case GamePhase.Early:
                    selectedDamage = earlyDamageValue;
                    selectedTreasure = earlyTreasureValue;
                    selectedFactors = earlyFactors;
                    break;

                case GamePhase.Mid:
                    selectedDamage = midDamageValue;
                    selectedTreasure = midTreasureValue;
                    selectedFactors = midFactors;
                    break;

                case GamePhase.Late:
                    selectedDamage = lateDamageValue;
                    selectedTreasure = lateTreasureValue;
                    selectedFactors = lateFactors;
                    break;
            }

            // Example: in Early, a room with damage 2, one treasure and one unit of AI factor 0
            // scores 100 + 50 + 35 = 185.
            double roomValue = CalculateRoomValue(room, selectedDamage, selectedTreasure, selectedFactors);

            if (checkModifiers)
            {
                // Late adds no modifiers.
                switch (gamePhase)
                {
                    case GamePhase.Setup:
                        roomValue += SetupGameModifiers(gameState, player, room);
                        break;

                    case GamePhase.Early:
                        roomValue += EarlyGameModifiers(gameState, player, room);
                        break;

                    case GamePhase.Mid:
                        roomValue += MidGameModifiers(gameState, player, room);
                        break;

                    case GamePhase.Late:
                        roomValue += LateGameModifiers(gameState, player, room);
                        break;
                }

                // Subtracts the smallest cost of building this room over an existing one. The cost
                // is 0 when any buildable slot is empty.
                roomValue -= BuildOverPenalty(gameState, player, room);
            }
            return Math.Max(0, roomValue);
        }

        /// <summary>
        /// Cost of covering oldRoom with newRoom. An advanced old room always costs 300. A plain
        /// old room under an advanced new room costs nothing. Two plain rooms cost the old room's
        /// own table value, so replacing a strong plain room is discouraged.
        /// </summary>
        public static double CalculateBuildOverPenalty(GameBoard gameState, Boss player, Room newRoom, Room oldRoom)
        {
            double penalty = 0;
            if (oldRoom.IsAdvanced)
            {
                penalty = buildOverAdvancedPenalty;
            }
            else if (!oldRoom.IsAdvanced && newRoom.IsAdvanced)
            {
                penalty = 0;
            }
            else
            {
                penalty = CalculateValue(gameState, player, oldRoom, false);
            }
            return penalty;
        }

        private static double CalculateRoomValue(Room room, double[] selectedDamage, double[] selectedTreasure, double[] selectedFactors)
        {
            double value = 0;
            value += selectedDamage[room.Damage];

            value += selectedTreasure[room.Treasures.Length];

            if (cardInfoService != null)
            {
                foreach (var aiFactor in cardInfoService.GetAIRoomInfo(room).AIFactors)
                {
                    // Item1 picks the weight by its numeric value and Item2 scales it. Example:
                    // factor 4 with amount 2 in Late adds 175 * 2 = 350.
                    value += selectedFactors[(int)aiFactor.Item1] * aiFactor.Item2;
                }
            }

            return value;
        }

        private static double SetupGameModifiers(GameBoard gameState, Boss player, Room room)
        {
            double value = 0;

            // Si hay alguna sala avanzada con para los habitantes con esa sala se obtiene un extra.
            setupConstructionZoneComboActive = player.RoomsInHand.Any(r => r.CardNumber == "BMA034");
            // The flag is recomputed on every Setup call. While BMA034 is in hand, every advanced
            // room carrying a Fighter or Thief treasure gets +10000.
            if (setupConstructionZoneComboActive)
            {
                value += SetupConstrucionZoneComboAdvancedRoom(room);
            }

            // Construction Zone obtiene un extra si hay salas avanzadas en la mano con las que combinarla.
            if (room.CardNumber == "BMA034")
            {
                // BMA034 itself gets +10000 when the hand holds at least one advanced room with a
                // Fighter or Thief treasure.
                value += SetupConstructionZoneComboFactor(player);
            }

            // El Dizzygas Hallway no se puede poner primero
            if (room.CardNumber == "BMA029")
            {
                // The -1000 applies only while the dungeon has no rooms yet.
                value += SetupDoNotPlaceDizzygasFirst(player);
            }

            return value;
        }

        private static double EarlyGameModifiers(GameBoard gameState, Boss player, Room room)
        {
            double value = 0;
            // Bait scoring runs only when heroes are waiting in town.
            if (gameState.HeroesInTownQueue.Count() > 0)
            {
                value += BaitHeroFactor(gameState, player, room, earlyBaitModifierValue);
            }
            if (room.CardNumber == "BMA015")
            {
                value += GoblinArmoryCorrectFactor(player);
            }
            if (room.CardNumber == "BMA029")
            {
                value += DizzygasHallwayCorrectFactor(player);
            }
            return value;
        }

        private static double MidGameModifiers(GameBoard gameState, Boss player, Room room)
        {
            double value = 0;
            // Mid runs the same checks as Early, with its own bait value.
            if (gameState.HeroesInTownQueue.Count() > 0)
            {
                value += BaitHeroFactor(gameState, player, room, midBaitModifierValue);
            }
            if (room.CardNumber == "BMA015")
            {
                value += GoblinArmoryCorrectFactor(player);
            }
            if (room.CardNumber == "BMA029")
            {
                value += DizzygasHallwayCorrectFactor(player);
            }
            return value;
        }

        private static double LateGameModifiers(GameBoard gameState, Boss player, Room room)
        {
            return 0;
        }

        private static double SetupConstrucionZoneComboAdvancedRoom(Room room)
        {
            double value = 0;
            if (room.IsAdvanced)
            {
                if (room.Treasures.Contains(CardInfo.TreasureTypes.Fighter) || room.Treasures.Contains(CardInfo.TreasureTypes.Thief))
                {
                    value += setupConstructionZoneComboValue;
                }
            }
            return value;
        }

        private static double SetupConstructionZoneComboFactor(Boss player)
        {
            // Counts advanced rooms in hand that have a Fighter or Thief treasure. Any count above
            // zero triggers the combo.
            int numConstructionZones = player.RoomsInHand.Where(r => r.IsAdvanced).Where(r => r.Treasures.Contains(CardInfo.TreasureTypes.Fighter) || r.Treasures.Contains(CardInfo.TreasureTypes.Thief)).Count();
            if (numConstructionZones > 0)
            {
                setupConstructionZoneComboActive = true;
                return setupConstructionZoneComboValue;
            }
            return 0;
        }

        private static double SetupDoNotPlaceDizzygasFirst(Boss player)
        {
            double value = 0;
            if (player.DungeonSize == 0)
            {
                value += invalidDizzygasHallwaySetup;
            }
            return value;
        }

        private static double BuildOverPenalty(GameBoard gameState, Boss player, Room room)
        {
            // Starts at double.MaxValue and keeps the smallest penalty over all buildable slots.
            // An empty slot returns 0 at once. If no slot is yielded, MaxValue is returned and
            // CalculateValue clamps the result to 0.
            double penalty = double.MaxValue;
            foreach (DungeonSlot slot in AIHelper.Instance.GetBuildablePositions(player, room))
            {
                if (slot.TopRoom != null)
                {
                    double newPenalty = CalculateBuildOverPenalty(gameState, player, room, slot.TopRoom);
                    if (newPenalty < penalty)
                    {
                        penalty = newPenalty;
                    }
                }
                else
                {
                    // Si hay algún hueco vacío, no aplicamos ninguna penalización.
                    return 0;
                }
            }
            return penalty;
        }

        private static double BaitHeroFactor(GameBoard gameState, Boss player, Room room, double baitFactor)
        {
            double value = 0;
            // Heroes already lured to this player are collected first, so the second loop skips
            // them.
            List<Hero> alreadyBaitedHeroes = new List<Hero>();
            foreach (Hero hero in gameState.HeroesInTownQueue)
            {
                if (FindBaitingPlayer(gameState, hero) == player)
                {
                    alreadyBaitedHeroes.Add(hero);
                }
            }
            foreach (Hero hero in gameState.HeroesInTownQueue.Where(h => !alreadyBaitedHeroes.Contains(h)))
            {
                if (FindBaitingPlayer(gameState, hero, player, room) == player)
                {
                    // For a hero lured to this player whose health is greater than the dungeon
                    // damage plus this room's damage, adds baitFactor * Wounds + 1. Example: -100
                    // with 2 wounds adds -199.
                    if (hero.CurrentHealth > AIHelper.Instance.DungeonDamage(gameState, player) + room.Damage)
                    {
                        value += ((baitFactor * player.Wounds) + 1);
                    }
                }
            }
            return value;
        }

        private static double GoblinArmoryCorrectFactor(Boss player)
        {
            double value = 0;
            // Applies only to a dungeon of 1 to 4 rooms. It checks the top room of the last built
            // slot: +100 for a monster room, -100 otherwise.
            if (player.DungeonSize != 0)
            {
                if (player.DungeonSize < 5)
                {
                    if (player.Dungeon[player.DungeonSize - 1].TopRoom.RoomType == RoomInfo.RoomTypes.Monster)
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

        private static double DizzygasHallwayCorrectFactor(Boss player)
        {
            double value = 0;
            // Same check as the armory, but rewarding a trap room in the last built slot.
            if (player.DungeonSize != 0)
            {
                if (player.DungeonSize < 5)
                {
                    if (player.Dungeon[player.DungeonSize - 1].TopRoom.RoomType == RoomInfo.RoomTypes.Trap)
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

        private static Boss FindBaitingPlayer(GameBoard gameState, Hero hero, Boss activePlayer = null, Room room = null)
        {
            // Returns the boss that the hero's lure condition resolves to on this board.
            return hero.LuredCondition.GetBoss(gameState);
        }
    }
}
