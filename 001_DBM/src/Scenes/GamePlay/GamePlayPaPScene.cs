/*
 * Runs a two-player game on one screen, with the board stepped locally. Two random bosses start
 * the game. When the acting player changes outside the adventure phases, the hand is hidden, the
 * top and bottom dungeon frames trade places, and the hand is switched to the new boss once no
 * modal scene is open. The isTwoPlayerTurnActive flag, set by CreateChangePlayerSceneTask, keeps
 * the hand hidden while both players act, as in the bait phase. Most helpers wrap their work in
 * TaskFactory.CreateTask, so the phase, fade state and active player are read when the task runs,
 * not when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Extensions;
using DBM.Scenes.GamePlay.Components;
using DBM.Services;
using DBM.Services.Log;
using DBMGameModel;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameProject.Storage;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay
{
    /// <summary>
    /// Scene with game play logic. Uses local shared services
    /// </summary>
    public class GamePlayPaPScene : GamePlayBaseScene
    {
        /// <summary>
        /// Set by CreateChangePlayerSceneTask when it is given a second boss. While true,
        /// CreateChangeActiveUser redoes the scene change even for the same player, and the hand
        /// stays hidden.
        /// </summary>
        private bool isTwoPlayerTurnActive = false;

        public GamePlayPaPScene(IEnumerable<GameDecks> expansions)
            : base(2, expansions)
        {
            this.useTimeoutInBossSelection = true;
            this.handleAbilityDoneHandRefresh = false;
        }

        protected override void InitializeGameboard()
        {
            CardInfoService cardsInfoManager = WaveServices.GetService<CardInfoService>();

            // generate the deck using the expansions
            IEnumerable<CardInfo> deck = cardsInfoManager.GetCardInfoFromDeck(this.cardDecks);

            // set two random bosses as initial cards in decks
            this.userSelectedBosses = RandomProvider.Shuffle(deck.Where(info => info is BossInfo), true).Take(2).Cast<BossInfo>().ToList();
            gameboard.InititalizeGameBoard(this.numberOfPlayers, this.userSelectedBosses, deck);
        }

        /// <summary>
        /// Opening sequence: the hand jump with no boss and the frame swap run in parallel, then
        /// boss selection is shown for the chosen bosses. The GUI is then refreshed with players
        /// reversed and input enabled, the top dungeon fades in, the view moves to the first player
        /// in priority order, and only then does the first step run.
        /// </summary>
        protected override ITask CreateInitialiceEndTask()
        {                         
            //// should do next steps up to second turn       
            return TaskFactory.ContinueWith(
                
                TaskFactory.ContinueWith(

                    TaskFactory.ContinueWith(
                        TaskFactory.ContinueWith(

                            TaskFactory.ContinueWith(
                                // initialization to ready to play
                                TaskFactory.CreateParallelTasks(this,                                     
                                    () => this.CreateChangePlayerSceneTask(null),
                                    () => this.CreateSwithTopBottomDungeonTask()).WaitAll(),

                                // show town           
                                this.CreateShowBossSelectionTask(
                                    1, 
                                    this.userSelectedBosses)),

                            () =>
                            {
                                this.RefreshGUI(Enumerable.Reverse(this.gameboard.Players));
                                this.IsUserInteractionActive = true;
                            }),
                        this.VisibleTopDungeon.FadeBehavior.CreateFadeInTask()),

                    () =>
                    {
                        // Semaphoric
                        var player = this.gameboard.InGamePlayersPriorized.First();
                        // The first player in priority order gets the view and hand before the
                        // first step.
                        return this.CreateChangeActiveUser(player);
                    }),

                //// do next steps up to boss selection
                () =>
                    this.DoNextStepAndRefresh());
        }

        protected override ITask CreateNextStepTask()
        {
            // The board is stepped locally at once, with no waiting.
            return TaskFactory.CreateActionTask(this, () =>
            {                
                this.gameboard.NextStep();
            });
        }

        /// <summary>
        /// Sets the townDungeon to the current player's option and updates the hand
        /// </summary>
        protected override ITask CreateBeforeHeroesPanelUpdateTask()
        {
            var theTask = TaskFactory.CreateEmptyTask(this);

            // In the bait phase both the top frame's boss and the local boss are passed, so the
            // two-player flag is set and the hand stays hidden while both act.
            if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.BaitPhase)
            {                
                theTask = TaskFactory.ContinueWith(theTask,
                    this.CreateChangePlayerSceneTask(VisibleTopDungeon.Boss, PlayerBoss));
            }
            
            return theTask;
        }

        protected override ITask CreateBeforePlayerInteractionTask()
        {
            ITask beforePlayerInteractionTask;
            // Adventure phases keep the current view; any other phase switches to the active
            // player, if there is one.
            switch (this.gameboard.CurrentGamePhase)
            {                    
                case GameBoard.GamePhases.AdventurePhase_a:
                case GameBoard.GamePhases.AdventurePhase_b:
                case GameBoard.GamePhases.AdventurePhase_c:
                    {
                        beforePlayerInteractionTask = TaskFactory.CreateEmptyTask(this);
                        break;
                    }

                default:
                    {
                        if (this.gameboard.ActivePlayer != null)
                        {
                            beforePlayerInteractionTask = this.CreateChangeActiveUser(this.gameboard.ActivePlayer);
                        }
                        else
                        {
                            beforePlayerInteractionTask = TaskFactory.CreateEmptyTask(this);                            
                        }
                        break;
                    }
            }

            return beforePlayerInteractionTask;
        }

        protected override ITask CreateAfterPlayerInteractionTask()
        {
            // Wrapped so the phase is read when the task runs, after the interaction.
            return TaskFactory.CreateTask(this, () =>
                {
                    ITask task = TaskFactory.CreateEmptyTask(this);

                    switch (this.gameboard.CurrentGamePhase)
                    {
                        case GameBoard.GamePhases.Setup_b:
                            {
                                // In the second setup phase, the second player in priority order
                                // still has to act. If the view is not on them yet, controls are
                                // refreshed, the view switched, interaction mode turned on and
                                // controls refreshed again. ElementAt(1) needs at least two
                                // in-game players.
                                var secondPlayer = this.gameboard.InGamePlayersPriorized.ElementAt(1);
                                if (this.PlayerBoss != secondPlayer)
                                {
                                    task = TaskFactory.ContinueWith(
                                                TaskFactory.ContinueWith(
                                                    TaskFactory.ContinueWith(
                                                        this.CreateRefreshControlsTask(),
                                                        this.CreateChangeActiveUser(secondPlayer)),
                                                    this.CreateActivateUserIteractionModeTask()),
                                            () =>
                                                this.CreateRefreshControlsTask());
                                }

                                break;
                            }
                    }

                    return task;
                });
        }

        /// <summary>
        /// When the user finish to interact in an adventure turn, moves the active hero to the next slot
        /// </summary>
        protected override void OnUserInteractionModeFinished()
        {
            ITask mainTask = TaskFactory.CreateEmptyTask(this);

            // The hero moves on only during an adventure interaction turn; otherwise the empty
            // task runs.
            if (this.gameboard.IsAdventureInteractionTurn(false))
            {
                mainTask = TaskFactory.ContinueWith(mainTask, this.CreateWaitAndMoveHeroToNextSlotTask());
            }

            mainTask.Run();
        }

        /// <summary>
        /// The empty body replaces the base behavior, so nothing is drawn for an ability request
        /// here.
        /// </summary>
        protected override void ShowAbilityApplyRequestBubble(Boss fromPlayer, ILogicCard abilityOwner, IEnumerable<AbilityUnit> abilityUnits)
        {
        }

        private ITask CreateChangeActiveUser(Boss player)
        {
            return TaskFactory.CreateTask(this, () =>
            {
                ITask mainTask = TaskFactory.CreateEmptyTask(this);

                // Example: with the same player and no two-player turn, the else branch runs. The
                // hand is jumped back with true, switched to the player and refreshed, and the
                // dungeon frames are left alone.
                bool playerChanged = this.PlayerBoss != player;
                if (this.isTwoPlayerTurnActive || playerChanged)
                {
                    // The frames are swapped only if the player changed. The scene change runs
                    // alongside the swap, and both are awaited.
                    var jumpTask = TaskFactory.CreateConditionTask(
                                        this,
                                        () => playerChanged,
                                        this.CreateSwithTopBottomDungeonTask());

                    mainTask = TaskFactory.ContinueWith(
                        mainTask,
                        jumpTask,
                        this.CreateChangePlayerSceneTask(player)).WaitAll();
                }
                else
                {
                    if (!this.isTwoPlayerTurnActive)
                    {
                        mainTask = TaskFactory.ContinueWith(
                                TaskFactory.ContinueWith(
                                    TaskFactory.ContinueWith(
                                        mainTask,
                                        this.myHand.HandVisibilityBehavior.JumpTask(true)),
                                    () =>
                                        {
                                            this.myHand.CardManagerComponent.SwitchToBoss(player);
                                        }),
                                    () =>
                                        this.CreateRefreshHandTask()); // Semaphoric
                    }
                }

                return mainTask;
            });                            
        }

        private ITask CreateChangePlayerSceneTask(Boss player, Boss player2 = null)
        {
            return TaskFactory.CreateTask(this, () =>
            {
                var handVisibility = this.myHand.HandVisibilityBehavior;
                // Set when the task runs, not when it is created, and read again after the wait
                // below.
                this.isTwoPlayerTurnActive = player2 != null;

                var initialTask =
                    TaskFactory.CreateActionTask(this, () =>
                    {
                    }); // Semaphoric

                // The hand is jumped with false first, then the task waits actively until no modal
                // scene is open, so a message box or selection still on screen holds back the next
                // player's hand.
                return TaskFactory.ContinueWith(
                            TaskFactory.AndWaitConditionActively(
                                TaskFactory.ContinueWith(
                                    handVisibility.JumpTask(false),
                                    initialTask),
                                () => this.modalSceneService.CurrentModalScene == null),
                        () =>
                        {
                            // With a second boss, nothing more happens. Otherwise the hand jumps
                            // back with true. A non-null player also switches the hand to that
                            // boss and refreshes it, while a null player, as in the opening, only
                            // brings the hand back.
                            if (!this.isTwoPlayerTurnActive)
                            {
                                var theTask = handVisibility.JumpTask(true);
                                if (player != null)
                                {
                                    this.myHand.CardManagerComponent.SwitchToBoss(player);
                                    theTask = TaskFactory.ContinueWith(theTask, this.CreateRefreshHandTask());
                                }

                                return theTask;
                            }

                            return TaskFactory.CreateEmptyTask(this);
                        });
            }); // Semaphoric
        }

        /// <summary>
        /// Creates a task to switch the top and bottom dungeon frames.
        /// </summary>
        /// <returns>
        /// The task in charge of switching the top and bottom dungeon frames.
        /// </returns>
        private ITask CreateSwithTopBottomDungeonTask()
        {            
            return TaskFactory.CreateTask(this, () =>
            {
                // Fade states are captured before both frames fade out, so each frame can be
                // restored to how it was.
                bool makeTopVisible = this.VisibleTopDungeon.FadeBehavior.IsFadeIn;
                bool makeBottomVisible = this.BottomDungeon.FadeBehavior.IsFadeIn;

                // The fade-in tasks below are created before the swap runs, so each is bound to
                // the frame object it was read from. Example: if only the top was visible, both
                // frames fade out, the refresh gets {PlayerBoss, null}, and only the old top
                // frame, now in the bottom slot, fades back in.
                return TaskFactory.AndParallelyIfCondition(
                                TaskFactory.ContinueIfCondition(
                                    TaskFactory.ContinueWith(
                                        TaskFactory.AndParallely(
                                            this.BottomDungeon.FadeBehavior.CreateFadeOutTask(),
                                            this.VisibleTopDungeon.FadeBehavior.CreateFadeOutTask()).WaitAll(),
                                        () =>
                                        {
                                            // switch dungeon frame and its contained items in order
                                            Transform2D botomTrans = this.BottomDungeon.Entity.FindComponent<Transform2D>();
                                            // Draw order and position are swapped first, then the
                                            // references and IsTopFrame flags, so the old bottom
                                            // frame now sits and draws where the top one was.
                                            Transform2D topTrans = this.VisibleTopDungeon.Entity.FindComponent<Transform2D>();

                                            // First, switch the draw order
                                            float depth = topTrans.DrawOrder;
                                            topTrans.DrawOrder = botomTrans.DrawOrder;
                                            botomTrans.DrawOrder = depth;

                                            // Second, switch positions
                                            Vector2 tempVect = topTrans.Position;
                                            topTrans.Position = botomTrans.Position;
                                            botomTrans.Position = tempVect;

                                            var tempDungeon = this.VisibleTopDungeon;
                                            this.VisibleTopDungeon = this.BottomDungeon;
                                            this.VisibleTopDungeon.IsTopFrame = true;
                                            this.BottomDungeon = tempDungeon;
                                            this.BottomDungeon.IsTopFrame = false;
                                                                    
                                            // After the swap, VisibleTopDungeon is the old bottom
                                            // frame, so its boss is paired with the local boss. A
                                            // null stands in for any frame that was not visible.
                                            var playerBoss2 = makeBottomVisible ? this.VisibleTopDungeon.Boss : null;
                                            var playerBoss = makeTopVisible ? this.PlayerBoss : null;
                                            this.RefreshGUI(new List<Boss>() { playerBoss, playerBoss2 });
                                        }),
                                    () => makeBottomVisible,
                                    this.BottomDungeon.FadeBehavior.CreateFadeInTask()),
                                () => makeTopVisible,
                                this.VisibleTopDungeon.FadeBehavior.CreateFadeInTask()).WaitAll();
            });
        }        
    }
}
