/*
 * Stress-tests the game flow by running complete simulated games back to back when the service
 * initializes. It takes the card pool from four decks through CardInfoService and builds a
 * GameBoard for a fixed number of players. It then alternates GameBoard.NextStep with each
 * player's DoPlayerActions until the game ends or passes 2000 turns. The outer loop has no exit,
 * so once Initialize starts it keeps running games.
 */
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Framework.Services;
using DBM.Extensions;
using DBMGameModel;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using DBM.Services.PlayerInteraction;

namespace DBM.Services.Test
{
    public class GameFlowTestService : Service
    {
        CardInfoService cardInfoService;
        Online.OnlineService onlineService;

        protected override void Initialize()
        {
            this.cardInfoService = WaveServices.GetService<CardInfoService>();
            this.onlineService = WaveServices.GetService<Online.OnlineService>();

            // A new random seed is set on each start, so each session plays different games.
            RandomProvider.SetNewRandomSeed();

            bool shortTest = true;
            int numberOfPlayers = 4;

            // The card pool is built once and shared by every simulated game.
            var selectableCards = cardInfoService.GetCardInfoFromDeck(
                    new List<GameDecks>
                    {
                        GameDecks.BaseDeck, 
                        GameDecks.PowerUp, 
                        GameDecks.PlayerChoice, 
                        GameDecks.ToolsHeroKind
                    });

            while(true)
            {
                var gameBoard = new GameBoard();
            
                // The short test passes no bosses. The full test draws numberOfPlayers random
                // bosses from the pool and sets the human player interactions to auto-play.
                if (shortTest)
                {
                    gameBoard.InititalizeGameBoard(numberOfPlayers, new List<BossInfo>(), selectableCards);
                }
                else
                {
                    var bosses = RandomProvider.Shuffle(selectableCards.Where(card => card is BossInfo), false).Take(numberOfPlayers).Cast<BossInfo>().ToList();
                    gameBoard.InititalizeGameBoard(numberOfPlayers, bosses, selectableCards);

                    var playerInteractions = gameBoard.GetPlayerInteractions<HumanPlayerInteraction>();
                    foreach (var pi in playerInteractions)
                    {
                        pi.AutoPlayMode = true;
                    }
                }

                // The 2000-turn cap ends games that never reach EndOfGame, so the loop moves on to
                // a new game.
                while (gameBoard.CurrentGamePhase != GameBoard.GamePhases.EndOfGame &&
                        gameBoard.NumberOfTurns < 2000)
                {
                    gameBoard.NextStep();

                    // Every player gets a chance to act after each step.
                    foreach (var boss in gameBoard.Players)
                    {
                        boss.PlayerInteraction.DoPlayerActions();
                    }
                }
            }
        }

        protected override void Terminate()
        {
        }
    }
}
