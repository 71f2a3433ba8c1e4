/*
 * Runs a game against remote players. The gameboard is seeded and dealt from the shared
 * initialization model, and turns advance by waiting on the online flow manager instead of
 * stepping the board locally. Events from the flow manager and the online service (errors,
 * disconnects, players leaving, slow-down) become message boxes. A box that ends the game first
 * drops all those subscriptions and logs the cause with the seed. Local debug and slow-down
 * actions are applied and then sent through the flow manager. Game stats record a defeat as soon
 * as the scene is built and reverse it on a win or a no-winner exit, so any other ending stays a
 * defeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Services.Log;
using DBM.Services.Online;
using DBMGameModel;
using DBMGameModel.Logic;
using DBMGameModel.Logic.OnlineModels;
using DBMGameProject.Storage;
using WaveEngine.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using DBM.Services;
using DBM.Extensions;
using DBM.Scenes.GamePlay.SceneBehaviors;
using DBM.Scenes.MainMenu;
using DBMGameModel.Info;

namespace DBM.Scenes.GamePlay
{
    /// <summary>
    /// Scene with game play logic. Uses online service.
    /// </summary>
    public class GamePlayMOScene : GamePlayBaseScene
    {
        /// <summary>
        /// Received from onlineChooseClassScene.
        /// </summary>
        private GameInitializationModel gameInitialization;

        /// <summary>
        /// Services to manage the game logic and events through online.
        /// </summary>
        private OnlineFlowManager onlineFlowManager;
        /// <summary>
        /// Looked up in the constructor. Its slow-down and disconnect events are subscribed there
        /// and removed in UnsubscribeOnlineEvents, and it also supplies the current room and the
        /// local player id.
        /// </summary>
        private OnlineService onlineService;
        /// <summary>
        /// Created in CreateScene but bound to the gameboard only inside the task from
        /// CreateInitialiceEndTask, so that task must run after CreateScene.
        /// </summary>
        IsPlayingOnlineBubbleSceneBehavior isPlayingOnlineBubbleSceneBehavior;

        /// <summary>
        /// Initializes a new instance of the <see cref="GamePlayMOScene" /> class.
        /// </summary>
        public GamePlayMOScene(GameInitializationModel gameInitialization)
            : base(gameInitialization.SelectedPlayers.Count, gameInitialization.Expansions)
        {
            this.gameInitialization = gameInitialization;
            LogService.Instance.LogInfo(LogCategory.UI, string.Format("Online player game. {0} players. Random Seed: {1}.", gameInitialization.SelectedPlayers.Count, gameInitialization.RandomSeed));
            // Timeouts stay on until a message box that ends the game turns them off.
            this.activateTimeOuts = true;
            this.useTimeoutInBossSelection = true;
            // The flow manager is built over this scene's gameboard and the initialization model.
            // Both of its events are removed again in UnsubscribeOnlineEvents, which also disposes
            // it.
            this.onlineFlowManager = new OnlineFlowManager(this.gameboard, this.gameInitialization);
            this.onlineFlowManager.OnErrorOccurred += OnlineFlowManager_OnErrorOccurred;
            this.onlineFlowManager.OnPlayerLeaveGame += OnlineFlowManager_OnPlayerLeaveGame;
            this.onlineService = WaveServices.GetService<OnlineService>();
            this.onlineService.OnSlowDown += OnlineService_OnSlowDown;
            this.onlineService.OnDisconnect += OnlineService_OnDisconnect;

            // A defeat is recorded and saved up front. OnUserPlayerVictory and the desertion and
            // no-winner paths of OnlineFlowManager_OnPlayerLeaveGame take it back, so leaving the
            // scene any other way keeps it.
            var gameStats = Catalog.GetItem<GameStats>();
            gameStats.OnlineDefeats++;
            gameStats.SaveToDisk();
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // Added in post-update order; its gameboard is bound later, in the initial end task.
            this.isPlayingOnlineBubbleSceneBehavior = new IsPlayingOnlineBubbleSceneBehavior();
            this.AddSceneBehavior(this.isPlayingOnlineBubbleSceneBehavior, SceneBehavior.Order.PostUpdate);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Handlers are removed before the disconnect, so whatever the service raises while
            // disconnecting no longer reaches this scene.
            this.UnsubscribeOnlineEvents();
            this.onlineService.Disconnect();
        }

        internal override DBM.Scenes.GamePlay.Components.ZoomCardPlayAbilityBehavior CreateZoomCardPlayAbilityBehavior()
        {
            return new DBM.Scenes.GamePlay.Components.ZoomCardPlayAbilityBehavior(this.gameboard, this.PlayerBoss, onlineFlowManager);
        }

        private void OnlineFlowManager_OnErrorOccurred(object sender, EventArgs e)
        {
            // Any flow error ends the game; passing true makes the box leave the scene when
            // closed.
            this.ShowMessageBox("Unexpected problem", "An unexpected problem has occurred.", true);
        }

        private void OnlineService_OnDisconnect(object sender, EventArgs e)
        {
            this.ShowMessageBox("Connection problem", "The connection with the server was lost.", true);
        }

        private void OnlineService_OnSlowDown(object sender, SlowDownModel e)
        {
            // Hands the remote slow-down state to the base timer handling.
            this.OnTimerSlowDown(e.IsSlowDownActive, true);
        }

        private void OnlineFlowManager_OnPlayerLeaveGame(object sender, Boss player)
        {
            // A leave is ignored once the game has ended or when the leaving boss was already
            // dead.
            if (this.gameboard.CurrentGamePhase != DBMGameModel.Logic.GameBoard.GamePhases.EndOfGame && player.IsAlive)
            {
                // the player was alive and did not win
                string alias = player.Alias.Truncate(15, "...");
                // With more than one player still in the room, play goes on and the box does not
                // exit.
                if (this.onlineService.CurrentRoom.NumberOfPlayers > 1)
                {
                    // more than 1 player we continue the gameplay                    
                    this.ShowMessageBox(string.Empty, alias + " has left the game.", false);
                }
                else // no players left for this game
                {
                    var gameStats = Catalog.GetItem<GameStats>();
                    string message = "No players to play with.\n The game will now end.";
                    // Example: a leave at turn 3 with no winner gives a desertion win, and the
                    // defeat counted in the constructor becomes a win.
                    if (this.gameboard.NumberOfTurns > 2 && this.gameboard.Winner == null)
                    {
                        gameStats.OnlineWins++;
                        gameStats.OnlineDefeats--;
                        gameStats.SaveToDisk();
                        message = "You win by desertion.\n The game will now end.";
                        this.ShowMessageBox(string.Empty, message, true);
                    }
                    else // else we need to find a winner first and then decrease or increase
                    {
                        // With two turns or fewer, the referee decides. If the board already has a
                        // winner, nothing is done here.
                        if (this.gameboard.Winner == null)
                        {
                            var referee = new Referee(this.gameboard);
                            Boss winner = referee.GetWinner();
                            if (winner == null)
                            {
                                // No winner: the pre-counted defeat is removed, so the game counts
                                // as neither a win nor a loss, and the scene exits.
                                gameStats.OnlineDefeats--;
                                gameStats.SaveToDisk();
                                this.ShowMessageBox(string.Empty, message, true);
                            }
                            else
                            {
                                gameStats.OnlineWins++;
                                // A winner is set and the phase forced to end of game, so no
                                // message box is shown here; ending is left to that phase change.
                                this.gameboard.Winner = winner;
                                this.gameboard.NextGamePhase = DBMGameModel.Logic.GameBoard.GamePhases.EndOfGame;
                            }
                        }
                    }
                }
            }
        }

        private void ShowMessageBox(string title, string message, bool exitFromGame)
        {
            LogService.Instance.LogInfo(LogCategory.UI, string.Format("Message box showed: {0} Exit game?: {1}", message, exitFromGame));

            // A null action is passed when the game goes on.
            Action action = null;
            if (exitFromGame)
            {
                // Exit from the gameplay scene
                this.activateTimeOuts = false;
                this.UnsubscribeOnlineEvents();
                action = () => { 
                    LeaveGameplayScene(); 
                };

                // The exception is only logged, never thrown, to record the message together with
                // the random seed.
                var ex = new Exception(string.Format("Online Error: {0}, GameSeed: {1}", message, RandomProvider.Seed));
                LogService.Instance.LogException(ex);
            }

            var messageBox = new MessageBoxScene(title, message, action);
            // Only a box that exits pauses the gameplay underneath.
            messageBox.PauseBaseScene = exitFromGame;
            this.modalSceneService.ShowModalScene(messageBox);
        }

        private void UnsubscribeOnlineEvents()
        {
            // Reached from exiting message boxes, defeat, victory and Dispose, so it can run more
            // than once in one scene's life.
            this.onlineFlowManager.OnErrorOccurred -= OnlineFlowManager_OnErrorOccurred;
            this.onlineFlowManager.OnPlayerLeaveGame -= OnlineFlowManager_OnPlayerLeaveGame;
            this.onlineFlowManager.Dispose();
            this.onlineService.OnSlowDown -= OnlineService_OnSlowDown;
            this.onlineService.OnDisconnect -= OnlineService_OnDisconnect;
        }

        /// <summary>
        /// Creates the gameboard
        /// </summary>
        protected override void InitializeGameboard()
        {            
            // The seed comes from the shared initialization model and is set before the deck is
            // built, so any randomness from here on follows it.
            RandomProvider.Seed = this.gameInitialization.RandomSeed;
            CardInfoService cardsInfoManager = WaveServices.GetService<CardInfoService>();

            // generate the deck using the expansions: randomly generated seed
            List<CardInfo> deck = new List<CardInfo>();
            deck.AddRange(cardsInfoManager.GetCardInfoFromDeck(this.cardDecks));

            // set initial card in decks
            List<BossInfo> allBossInfos = new List<BossInfo>();
            this.userSelectedBosses = new List<BossInfo>(); // user selection not needed here
            // SelectedPlayers maps a player id to a boss card number. The local player's boss goes
            // to userSelectedBosses and every other boss goes to allBossInfos. First() throws if a
            // card number is not in the deck.
            foreach (var player in this.gameInitialization.SelectedPlayers)
            {
                // Select all heroes for the initial town of each player
                BossInfo boss = deck.Where(info => info.CardNumber == player.Value).Cast<BossInfo>().First();
                if (player.Key == this.onlineService.CurrentPlayer.Id)
                {
                    this.userSelectedBosses.Add(boss);
                }
                else
                {
                    allBossInfos.Add(boss);
                }
            }

            // Index 0 requires the current player's id to be among SelectedPlayers.
            gameboard.InititalizeGameBoardOnline(this.userSelectedBosses[0], allBossInfos, deck, this.onlineFlowManager);

            var roomPlayers = this.onlineService.CurrentRoom.Players;
            // Aliases and backer flags come from the room. A player missing from the room, or a
            // boss missing from the board, is only logged, leaving that boss's alias as it was.
            foreach (var player in this.gameInitialization.SelectedPlayers)
            {
                Boss boss = this.gameboard.Players.FirstOrDefault(b => b.CardNumber == player.Value);
                var roomPlayer = roomPlayers.FirstOrDefault(r => r.Id == player.Key);
                if (roomPlayer != null && boss != null)
                {
                    boss.Alias = roomPlayer.UserName;
                    // A null IsBacker counts as false.
                    boss.IsBacker = roomPlayer.IsBacker ?? false;
                }
                else
                {
                    LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("Player Disconnected While Initialization {0}", player.Value));
                }
            }
        }

        

        protected override void DoDungeonFramesBinding()
        {            
            OnlineService onlineService = WaveServices.GetService<OnlineService>();
            // SelectedPlayers is indexed by the local player's id to find the local boss's card
            // number.
            string userCardNumber = this.gameInitialization.SelectedPlayers[onlineService.CurrentPlayer.Id];
            Boss userBoss = this.gameboard.Players.First(boss => boss.CardNumber == userCardNumber);
            List<Boss> allBosses = this.gameboard.Players.Where(boss => boss.CardNumber != userCardNumber).ToList();
            // Frame 0 always shows the local boss. The other frames take the remaining bosses in
            // gameboard order; with 3 players, frames 1 and 2 get allBosses[0] and allBosses[1].
            this.dungeonFrames[0].Boss = userBoss;
            for (int i = 1; i < numberOfPlayers; i++)
            {
                this.dungeonFrames[i].Boss = allBosses[i - 1];
            }
        }


        /// <summary>
        /// Refreshes the GUI, binds the bubble behavior and enables input, then fades in the top
        /// dungeon. Only after that is the DoNextStepAndRefresh task built and run.
        /// </summary>
        protected override ITask CreateInitialiceEndTask()
        {
            //// should do next steps up to second turn       
            return TaskFactory.ContinueWith(
                TaskFactory.ContinueWith(
                    TaskFactory.CreateActionTask(this, () =>
                    {                   
                        // Initialize Cards GUI
                        this.RefreshGUI(this.gameboard.Players);
                        this.isPlayingOnlineBubbleSceneBehavior.BindGameboard(this.gameboard);
                        this.IsUserInteractionActive = true;
                    }),
                    this.VisibleTopDungeon.FadeBehavior.CreateFadeInTask()),
                //// do next steps up to boss selection
                () =>
                    DoNextStepAndRefresh());
        }

        protected override ITask CreateNextStepTask()
        {
            // Instead of stepping the board locally, the next step waits on the flow manager for
            // the local boss.
            return this.onlineFlowManager.CreateWaitNextStepTask(this, this.PlayerBoss);
        }

        protected override void OnUserPlayerDefeat()
        {
            // The defeat was already counted in the constructor, so only the events and the
            // connection are dropped before the base handling.
            this.UnsubscribeOnlineEvents();
            this.onlineService.Disconnect();
            base.OnUserPlayerDefeat();
        }

        protected override void OnUserPlayerVictory()
        {
            var gameStats = Catalog.GetItem<GameStats>();
            // Turns the defeat counted in the constructor into a win.
            gameStats.OnlineDefeats--;
            gameStats.OnlineWins++;
            gameStats.SaveToDisk();

            this.UnsubscribeOnlineEvents();
            base.OnUserPlayerVictory();
        }

        /// <summary>
        /// Sends an online request to the opponent in order to show the debug card in hand.
        /// </summary>
        protected override void OnDrawToHand(Boss player, LogicCardBase desiredCard)
        {
            // The draw is applied locally first, then sent.
            base.OnDrawToHand(player, desiredCard);
            this.onlineFlowManager.SendDebugDrawCard(player, desiredCard);
        }

        /// <summary>
        /// Sends an online request to the opponent in order to put the hero in the opponents town.
        /// </summary>
        protected override void OnPutInTown(Boss player, LogicCardBase desiredCard)
        {
            base.OnPutInTown(player, desiredCard);
            this.onlineFlowManager.SendDebugPutHeroInTown(this.PlayerBoss, desiredCard);
        }

        protected override void OnLocalSlowDownActiveChanged(bool newValue)
        {
            base.OnLocalSlowDownActiveChanged(newValue);

            // Each local toggle is also sent out with the local boss.
            this.onlineFlowManager.SendSlowDownModel(this.PlayerBoss, newValue);
        }
    }
}
