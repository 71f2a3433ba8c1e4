/*
 * Scores how much each card in hand is worth for the discard statistics, based on the game phase
 * from AIHelper. For a room, the score is its base RoomCalculator value plus a penalty when it
 * can't be built now. For a spell, the score is a fraction of the best room score. Each public
 * overload only picks the constant for the current phase and passes it to a private worker.
 * StatisticsCalculator then normalizes the results across the whole hand.
 */
using DBMGameModel.Logic;
using System;

namespace DBM.AI.Statistics
{
    public static class DiscardCalculator
    {
        /// <summary>
        /// Penalties added to a room that can't be built. They grow from -100 in Setup to -200 in
        /// Late, so an unbuildable room falls further behind as the game goes on.
        /// </summary>
        private static double setupCantBuildRoomFactor = -100;
        private static double earlyCantBuildRoomFactor = -100;
        private static double midCantBuildRoomFactor = -150;
        private static double lateCantBuildRoomFactor = -200;
        /// <summary>
        /// Share of the best room score given to a spell. It rises from 0.4 in Setup to 1 in Late.
        /// </summary>
        private static double setupKeepSpellFactor = 0.4;
        private static double earlyKeepSpellFactor = 0.5;
        private static double midKeepSpellFactor = 0.9;
        private static double lateKeepSpellFactor = 1;

        public static double CalculateDiscardValue(GameBoard gameState, Boss player, Room room)
        {
            double cantBuildFactor = 0;
            switch (AIHelper.Instance.GetGamePhase(gameState))
            {
                case GamePhase.Setup:
                    cantBuildFactor = setupCantBuildRoomFactor;
                    break;
                case GamePhase.Early:
                    cantBuildFactor = earlyCantBuildRoomFactor;
                    break;
                case GamePhase.Mid:
                    cantBuildFactor = midCantBuildRoomFactor;
                    break;
                case GamePhase.Late:
                    cantBuildFactor = lateCantBuildRoomFactor;
                    break;
                // A phase outside the four named ones uses the Late penalty.
                default:
                    cantBuildFactor = lateCantBuildRoomFactor;
                    break;
            }
            return CalculateRoomDiscardValue(gameState, player, room, cantBuildFactor);
        }

        /// <summary>
        /// bestRoom defaults to 100 when no room score is given. StatisticsCalculator passes the
        /// highest room score in the hand.
        /// </summary>
        public static double CalculateDiscardValue(GameBoard gameState, Boss player, Spell spell, double bestRoom = 100)
        {
            double keepSpellFactor = 0;
            switch (AIHelper.Instance.GetGamePhase(gameState))
            {
                case GamePhase.Setup:
                    keepSpellFactor = setupKeepSpellFactor;
                    break;
                case GamePhase.Early:
                    keepSpellFactor = earlyKeepSpellFactor;
                    break;
                case GamePhase.Mid:
                    keepSpellFactor = midKeepSpellFactor;
                    break;
                case GamePhase.Late:
                    keepSpellFactor = lateKeepSpellFactor;
                    break;
                default:
                    keepSpellFactor = lateKeepSpellFactor;
                    break;
            }
            return CalculateSpellDiscardValue(gameState, player, spell, bestRoom, keepSpellFactor);
        }

        private static double CalculateRoomDiscardValue(GameBoard gameState, Boss player, Room room, double cantBuildFactor)
        {
            // Base value without phase modifiers or build-over penalty. Example: a base of 120 in
            // Mid for an unbuildable room gives 120 - 150 = -30, which is clamped to 0.
            double value = RoomCalculator.CalculateValue(gameState, player, room, false);
            if (!player.CanBuildRoom(gameState, room, true))
            {
                value += cantBuildFactor;
            }
            return Math.Max(0, value);
        }

        private static double CalculateSpellDiscardValue(GameBoard gameState, Boss player, Spell spell, double bestRoom, double keepSpellFactor)
        {
            // Only bestRoom and the phase factor make up the result. Example: a best room of 80 in
            // Early gives 80 * 0.5 = 40.
            return bestRoom * keepSpellFactor;
        }
    }
}
