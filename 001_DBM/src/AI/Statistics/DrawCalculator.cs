/*
 * Rates how much the player wants to draw from the deck, as a value from 0.1 to 1. It counts the
 * rooms in hand that CanBuildRoom allows right now. The fewer buildable rooms there are, the
 * higher the value. The thresholds and returned values depend on the game phase.
 */
using DBMGameModel.Logic;
using System.Linq;

namespace DBM.AI.Statistics
{
    public static class DrawCalculator
    {
        public static double CalculateDeckDrawValue(GameBoard gameState, Boss player)
        {
            // Setup shares Early's table. Any other phase uses the Late table.
            switch (AIHelper.Instance.GetGamePhase(gameState))
            {
                case GamePhase.Setup:
                case GamePhase.Early:
                    return EarlyDeckDrawCalculateValue(gameState, player);

                case GamePhase.Mid:
                    return MidDeckDrawCalculateValue(gameState, player);

                case GamePhase.Late:
                    return LateDeckDrawCalculateValue(gameState, player);
            }

            return LateDeckDrawCalculateValue(gameState, player);
        }

        private static double EarlyDeckDrawCalculateValue(GameBoard gameState, Boss player)
        {
            // With 0 buildable rooms the value is 1.0, with exactly one it is 0.75, and with two
            // or more it is 0.25.
            int numberCardsCanBuild = player.RoomsInHand.Where(r => player.CanBuildRoom(gameState, r)).Count();
            if (numberCardsCanBuild == 0)
            {
                return 1.0;
            }
            else if (numberCardsCanBuild == 1)
            {
                return 0.75;
            }
            else
            {
                return 0.25;
            }
        }

        private static double MidDeckDrawCalculateValue(GameBoard gameState, Boss player)
        {
            int numberCardsCanBuild = player.RoomsInHand.Where(r => player.CanBuildRoom(gameState, r)).Count();
            if (numberCardsCanBuild == 0)
            {
                return 1.0;
            }
            else if (numberCardsCanBuild == 1)
            {
                return 0.75;
            }
            else
            {
                // Mid drops lower than Early once two or more rooms are buildable: 0.15 instead of
                // 0.25.
                return 0.15;
            }
        }

        private static double LateDeckDrawCalculateValue(GameBoard gameState, Boss player)
        {
            int numberCardsCanBuild = player.RoomsInHand.Where(r => player.CanBuildRoom(gameState, r)).Count();
            // Late only tells "none" from "some": 1.0 with no buildable room, otherwise 0.1.
            if (numberCardsCanBuild == 0)
            {
                return 1.0;
            }
            else
            {
                return 0.1;
            }
        }
    }
}
