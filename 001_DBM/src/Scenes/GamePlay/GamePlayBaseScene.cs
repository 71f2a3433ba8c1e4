/*
 * Sets up a gameplay screen and then runs the game as a loop of chained engine tasks. The
 * constructor seeds the shared random sequence and creates the gameboard. CreateScene fills the
 * board through the subclass, builds the on-screen entities and hooks the board and stopwatch
 * events. Start binds frames and panels to players and runs the startup tasks. Each turn of
 * DoNextStepAndRefresh chains these tasks in order: the subclass's next step, a refresh of the
 * controls, the players' interaction and a check for the end of the game. The events feed shared
 * state that the loop reads: pending level ups, the interaction timer's flag and the hand
 * refreshes. Human players route their card and item choices back to this scene.
 */
namespace DBM.Scenes.GamePlay
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DBM.Common;
    using DBM.Common.Components;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using DBM.Factories;
    using DBM.Scenes.GamePlay.Components;
    using DBM.Scenes.GamePlay.Entities;
    using DBM.Scenes.GamePlay.SceneBehaviors;
    using DBM.Scenes.GamePlay.UITargetResolution;
    using DBM.Scenes.MainMenu;
    using DBM.Services;
    using DBM.Services.Log;
    using DBM.Services.PlayerInteraction;
    using DBM.Services.StopWatchService;
    using DBMGameModel;
    using DBMGameModel.Info;
    using DBMGameModel.Logic;
    using DBMGameModel.Logic.Abilities;
    using DBMGameProject.Storage;
    using WaveEngine.Common.Math;
    using WaveEngine.Components;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Components.Transitions;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;
    using WaveEngine.Framework.UI;

    /// <summary>
    /// Base of the gameplay scenes: owns the gameboard and the board's entities, and runs the game loop
    /// as a pipeline of tasks (next step, refresh, players' interaction) that the subclasses shape
    /// through the Create*Task template methods.
    /// </summary>
    public abstract class GamePlayBaseScene : DBMBaseScene, IExternalInteractionResolver
    {
        #region Fields

        /// <summary>
        /// The pause CreateWaitAndMoveHeroToNextSlotTask makes before it redraws the visible
        /// dungeons.
        /// </summary>
        private static readonly TimeSpan HeroStepTime = TimeSpan.FromSeconds(0.5);

        /// <summary>
        /// Created in the constructor but empty until the subclass's InitializeGameboard adds
        /// players and decks. Every panel, frame and resolver built in CreateBoardEntities holds
        /// this same instance.
        /// </summary>
        protected internal GameBoard gameboard;
        protected int numberOfPlayers;
        /// <summary>
        /// The constructor always puts BaseDeck first and drops duplicates. For example, expansions
        /// {X, BaseDeck} become {BaseDeck, X}.
        /// </summary>
        protected IEnumerable<GameDecks> cardDecks;
        /// <summary>
        /// Passed to the boss selection task when Start runs, so it must be filled by then.
        /// </summary>
        protected List<BossInfo> userSelectedBosses;
        protected CommonStopWatchService stopwatchService;

        protected HandEntity myHand;
        protected List<DungeonFrameEntity> dungeonFrames;
        protected DoneButtonEntity doneButton;
        protected DoneButtonBehavior doneButtonBehavior;
        protected TopLeftPanelEntity topLeftPanel;
        protected TopRightPanelEntity topRightPanel;
        protected MiddleCarrouselEntity middleCarousel;
        protected ProgressBarEntity adventureTimeBar;
        protected SpellBattleEntity spellBattleEntity;
        protected BuildRoomHandSceneBehavior buildRoomHandSceneBehavior;
        protected TargetResolverManager targetResolverManager;
        protected PlaySpellsInHandComponent playSpellsInHandComponent;

        /// <summary>
        /// Read only in CreateBoardEntities, by the spell battle entity and the target resolver
        /// manager. Changing it after that has no effect on them.
        /// </summary>
        protected bool activateTimeOuts;
        /// <summary>
        /// Handed to the boss selection scene.
        /// </summary>
        protected bool useTimeoutInBossSelection;
        /// <summary>
        /// When false, ability-done and spell-battle-ready events leave the hand as it is, and the
        /// subclass refreshes it itself.
        /// </summary>
        protected bool handleAbilityDoneHandRefresh = true;
        protected bool adventurePhaseHandExtractLocked;

        /// <summary>
        /// Holds one emitter per opponent of PlayerBoss at Start. Lookups use TryGetValue, so a
        /// player with no emitter, such as the bottom player, gets no bubble and no error.
        /// </summary>
        private Dictionary<Boss, BubblesPlayerEmitter> bubbleEmitters;
        /// <summary>
        /// Bosses whose level up was activated but not yet animated. Filled without duplicates by
        /// the LevelUpActivated event and emptied by CreateLevelUpTask during the next controls
        /// refresh.
        /// </summary>
        private List<Boss> pendingLevelUps;
        /// <summary>
        /// The timer pushed when the players' interaction begins. The flag below stays true until
        /// the stopwatch reports that this timer has elapsed, and while it is true the interaction
        /// cannot end.
        /// </summary>
        private TimerId interactionTimer;
        private bool isInteractionTimerRunning;
        private bool isUserInteractionActive;
        /// <summary>
        /// Set once by CheckEndOfGame, so the victory or defeat scene is shown only once and
        /// DoNextStepAndRefresh stops looping.
        /// </summary>
        private bool isGameFinished;

        #endregion

        #region Properties

        /// <summary>
        /// The player whose dungeon is at the bottom: the user (pass and play: the human whose turn it is).
        /// </summary>
        public Boss PlayerBoss
        {
            // Before DoDungeonFramesBinding runs, the bottom frame has no boss, so this falls back
            // to the first human player. A subclass that rebinds BottomDungeon changes who counts
            // as the user.
            get { return this.BottomDungeon != null && this.BottomDungeon.Boss != null ? this.BottomDungeon.Boss : this.GetLocalHumanPlayer(); }
        }

        public DungeonFrameEntity BottomDungeon { get; protected set; }

        public DungeonFrameEntity VisibleTopDungeon { get; protected set; }

        public DrawCardEmitter CardDrawEmitter { get; private set; }

        public HeartDecrementEmitter HeartEmitter { get; private set; }

        public CardZoomComponent CardDetailBehavior { get; private set; }

        public bool IsUserInteractionActive
        {
            get
            {
                return this.isUserInteractionActive;
            }

            // Setting this also re-evaluates which hand cards are usable. Before the hand exists
            // or while there is no player, only the flag changes.
            set
            {
                this.isUserInteractionActive = value;
                if (this.myHand != null && this.PlayerBoss != null)
                {
                    this.myHand.CardManagerComponent.RefreshCardsStatus(this.PlayerBoss, this.gameboard, value);
                }
            }
        }

        #endregion

        #region Initialize

        /// <summary>
        /// The seed is set before the GameBoard is created, so every game random call from here on
        /// comes from that seed's sequence. Passing the same seed with the same calls gives the
        /// same game; without a seed, a fresh one is drawn.
        /// </summary>
        protected GamePlayBaseScene(int numberOfPlayers, IEnumerable<GameDecks> expansions, int? predefinedRandomSeed = null)
        {
            this.numberOfPlayers = numberOfPlayers;
            this.cardDecks = new List<GameDecks> { GameDecks.BaseDeck }.Concat(expansions).Distinct().ToList();
            if (predefinedRandomSeed.HasValue)
            {
                RandomProvider.Seed = predefinedRandomSeed.Value;
            }
            else
            {
                RandomProvider.SetNewRandomSeed();
            }

            this.gameboard = new GameBoard();
            this.stopwatchService = WaveServices.GetService<CommonStopWatchService>();
            // Clears every timer left over from an earlier scene before this game pushes its own.
            this.stopwatchService.ResetAll();
            this.bubbleEmitters = new Dictionary<Boss, BubblesPlayerEmitter>();
            this.pendingLevelUps = new List<Boss>();
        }

        /// <summary>
        /// The order matters. InitializeGameboard must create the players before
        /// CreateBoardEntities builds the frames and resolvers, and both must be done before the
        /// loop below can give each human this scene and the target resolver manager.
        /// </summary>
        protected override void CreateScene()
        {
            base.CreateScene();
            this.RegisterGameplayLayers();

            this.InitializeGameboard();

            this.CreateBoardEntities();

            // Human players forward their choices, such as cards to draw or discard and items, to
            // this scene, and their target picks to the resolver manager.
            foreach (var human in this.gameboard.GetPlayerInteractions<HumanPlayerInteraction>())
            {
                human.ExternalInteractionResolver = this;
                human.ExternalTargetResolver = this.targetResolverManager;
            }

            // These handlers are removed again in Dispose.
            this.gameboard.AbilityApplyRequest += this.Gameboard_AbilityApplyRequest;
            this.gameboard.AbilityApplyDone += this.Gameboard_AbilityApplyDone;
            this.gameboard.SpellBattleReadyReceived += this.Gameboard_SpellBattleReadyReceived;
            this.gameboard.LevelUpActivated += this.Gameboard_LevelUpActivated;
            this.stopwatchService.Elapsed += this.StopwatchService_Elapsed;

            this.buildRoomHandSceneBehavior = new BuildRoomHandSceneBehavior(this.gameboard);
            this.AddSceneBehavior(this.buildRoomHandSceneBehavior, SceneBehavior.Order.PostUpdate);
        }

        /// <summary>
        /// The entities created in CreateScene are initialized only by now, so the binding waits
        /// until Start.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // The board's entities are initialized now: bind them to the players
            this.DoDungeonFramesBinding();
            this.BindPanels();
            // Only players other than the bottom one get speech bubbles.
            foreach (var opponent in this.gameboard.Players.Where(p => p != this.PlayerBoss))
            {
                this.bubbleEmitters[opponent] = new BubblesPlayerEmitter(opponent, this);
            }

            // The startup chain runs in order: the subclass's start hook, the selection scene for
            // the first selected boss, a fade-in of the bottom dungeon, and then the subclass's
            // end task.
            this.CreateInitialiceStartTask()
                .ContinueWith(this.CreateShowBossSelectionTask(0, this.userSelectedBosses))
                .ContinueWith(() => this.BottomDungeon.FadeBehavior.CreateFadeInTask())
                .ContinueWith(() => this.CreateInitialiceEndTask())
                .Run();
        }

        /// <summary>
        /// Builds one frame per player; frames after the first are built with the flag set to true.
        /// Frame 0 becomes the bottom dungeon and frame 1 the first top dungeon shown, so at least
        /// two players are needed or the index 1 lookup throws. Positions are in the viewport's
        /// virtual coordinates.
        /// </summary>
        private void CreateBoardEntities()
        {
            var viewport = WaveServices.ViewportManager;

            this.EntityManager.Add(ControlsFactory.CreateInGameTopBar());
            this.EntityManager.Add(ControlsFactory.CreateInGameBottomBar());

            this.dungeonFrames = new List<DungeonFrameEntity>();
            for (int i = 0; i < this.numberOfPlayers; i++)
            {
                var frame = new DungeonFrameEntity(i > 0);
                frame.ShowRoomSlotDetail += this.DungeonFrame_ShowRoomSlotDetail;
                frame.ShowDungeonQueue += this.DungeonFrame_ShowDungeonQueue;
                this.dungeonFrames.Add(frame);
                this.EntityManager.Add(frame);
            }

            this.BottomDungeon = this.dungeonFrames[0];
            this.VisibleTopDungeon = this.dungeonFrames[1];

            this.adventureTimeBar = ControlsFactory.CreateAdventureProgressBar();
            this.adventureTimeBar.Transform2D.Position = new Vector2(viewport.VirtualWidth / 2f, 470);
            this.EntityManager.Add(this.adventureTimeBar);

            this.topLeftPanel = new TopLeftPanelEntity();
            this.EntityManager.Add(this.topLeftPanel);

            this.topRightPanel = new TopRightPanelEntity(this.numberOfPlayers);
            this.EntityManager.Add(this.topRightPanel);

            this.myHand = new HandEntity(new Vector2(viewport.VirtualWidth / 2f, 1000));
            this.EntityManager.Add(this.myHand);

            this.doneButton = new DoneButtonEntity(new Vector2(viewport.VirtualWidth - 150, 990));
            this.EntityManager.Add(this.doneButton);
            this.doneButtonBehavior = this.doneButton.DoneButtonBehavior;

            this.middleCarousel = new MiddleCarrouselEntity(Vector2.Zero);
            this.EntityManager.Add(this.middleCarousel);

            this.spellBattleEntity = new SpellBattleEntity(this.activateTimeOuts);
            // Each card added to the spell battle area is passed to the subclass hook
            // OnCardAddedToSpellBattle.
            this.spellBattleEntity.CardManagerComponent.CardAdded += (o, card) => this.OnCardAddedToSpellBattle(card);
            this.EntityManager.Add(this.spellBattleEntity);

            this.CardDrawEmitter = new DrawCardEmitter();
            this.EntityManager.Add(this.CardDrawEmitter);

            this.HeartEmitter = new HeartDecrementEmitter();
            this.EntityManager.Add(this.HeartEmitter);

            this.CardDetailBehavior = new CardZoomComponent();
            // The zoom entity for card details. Its TouchOutBehavior starts inactive, and its
            // negative draw order sets where it sits among the board's drawables.
            var zoomEntity = new Entity("CardDetailZoom")
                .AddComponent(new Transform2D() { DrawOrder = -0.5f })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchOutBehavior() { IsActive = false })
                .AddComponent(new AppearBehavior())
                .AddComponent(new EdgeAlignmentComponent())
                .AddComponent(this.CardDetailBehavior);
            this.EntityManager.Add(zoomEntity);

            this.targetResolverManager = new TargetResolverManager(this.activateTimeOuts);
            this.playSpellsInHandComponent = new PlaySpellsInHandComponent(this.gameboard);
            // One entity carries the target resolution behavior, the resolver manager the humans
            // use, and the component for playing spells from the hand.
            var resolverEntity = new Entity("TargetResolver")
                .AddComponent(new TargetResolverBehavior(this.gameboard))
                .AddComponent(this.targetResolverManager)
                .AddComponent(this.playSpellsInHandComponent);
            this.EntityManager.Add(resolverEntity);
        }

        private void BindPanels()
        {
            // The hand starts on the first human player, which is the same boss as PlayerBoss once
            // the base binding has run.
            this.myHand.CardManagerComponent.SwitchToBoss(this.GetLocalHumanPlayer());
            this.topLeftPanel.Gameboard = this.gameboard;
            // The discard carousel shows the discarded rooms first, then the discarded spells.
            this.topLeftPanel.ShowDiscardPile += (o, e) => this.middleCarousel.ShowHideComponent.ShowSlideShow(
                this.gameboard.DiscardPileRooms.Cast<LogicCardBase>().Concat(this.gameboard.DiscardPileSpells).ToList());
            this.topLeftPanel.ShowHeroesInTown += (o, e) => this.middleCarousel.ShowHideComponent.ShowSlideShow(
                this.gameboard.HeroesInTownQueue.Cast<LogicCardBase>().ToList());

            this.topRightPanel.OptionsButtonPressed += (o, e) => this.ShowPauseScene();
            this.topRightPanel.LevelUpButtonPressed += (o, e) => this.PlayLevelUp();
            // Picking another boss in the top-right panel fades that boss's dungeon into the top
            // frame.
            this.topRightPanel.ChangeVisibleBoss += (o, boss) => this.ShowDungeon(boss).Run();
            this.topRightPanel.ShowChallengerBossDetail += (o, boss) => this.ShowBossDetail(this.GetDungeon(boss).BossCharacter, boss);
            this.topRightPanel.ChallengerDetail.Boss = this.PlayerBoss;
            this.RefreshOpponentPanels();
        }

        /// <summary>
        /// With a single-opponent panel, that panel just follows the visible top dungeon. Otherwise
        /// the collapsed panels are filled in board order, up to whichever runs out first, panels
        /// or opponents, and the visible top boss is marked as the detailed one.
        /// </summary>
        private void RefreshOpponentPanels()
        {
            var opponents = this.GetOpponentsInPanelOrder();
            if (this.topRightPanel.OneOpponentDetail != null)
            {
                this.topRightPanel.OneOpponentDetail.Boss = this.VisibleTopDungeon.Boss;
            }
            else
            {
                for (int i = 0; i < this.topRightPanel.CollapsedOpponentDetailPanels.Count && i < opponents.Count; i++)
                {
                    this.topRightPanel.CollapsedOpponentDetailPanels[i].Boss = opponents[i];
                }

                this.topRightPanel.ChangeOpponentPanelDetail(this.VisibleTopDungeon.Boss);
            }
        }

        /// <summary>
        /// Creates the gameboard's players and decks (userSelectedBosses must be set).
        /// </summary>
        protected abstract void InitializeGameboard();

        /// <summary>
        /// Binds each dungeon frame to a boss: the user's at the bottom, the others on top.
        /// </summary>
        protected virtual void DoDungeonFramesBinding()
        {
            // Frame 0 gets the first human, and the remaining players fill frames 1, 2 and so on
            // in board order. For example, with 4 players, frames 1 to 3 get the other three
            // players and only frame 1 is visible. This assumes the board has numberOfPlayers
            // players.
            var user = this.GetLocalHumanPlayer();
            this.dungeonFrames[0].Boss = user;
            var others = this.gameboard.Players.Where(boss => boss != user).ToList();
            for (int i = 1; i < this.numberOfPlayers; i++)
            {
                this.dungeonFrames[i].Boss = others[i - 1];
                this.dungeonFrames[i].Entity.IsVisible = i == 1;
            }
        }

        #endregion

        #region Template tasks

        protected virtual ITask CreateInitialiceStartTask()
        {
            return TaskFactory.CreateEmptyTask(this);
        }

        protected abstract ITask CreateInitialiceEndTask();

        protected abstract ITask CreateNextStepTask();

        /// <summary>
        /// The bosses list is read when the task runs, not when it is built. An index past the end
        /// gives an empty task. Otherwise the selection scene opens as a modal, gets the remaining
        /// bosses, and the task waits until no modal scene is open.
        /// </summary>
        protected virtual ITask CreateShowBossSelectionTask(int selectedIndex, IEnumerable<BossInfo> selectedBosses)
        {
            return TaskFactory.CreateTask(this, () =>
            {
                var bosses = selectedBosses.ToList();
                if (selectedIndex >= bosses.Count)
                {
                    return TaskFactory.CreateEmptyTask(this);
                }

                var selected = bosses[selectedIndex];
                var scene = new RandomBossSelectionScene(selected, this.cardDecks, bosses.Where(b => b != selected), this.useTimeoutInBossSelection);
                return TaskFactory.CreateActionTask(this, () => this.modalSceneService.ShowModalScene(scene))
                                  .AndWaitConditionActively(() => this.modalSceneService.CurrentModalScene == null);
            });
        }

        protected virtual ITask CreateBeforeHeroesPanelUpdateTask()
        {
            return TaskFactory.CreateEmptyTask(this);
        }

        protected virtual ITask CreateBeforePlayerInteractionTask()
        {
            return TaskFactory.CreateEmptyTask(this);
        }

        protected virtual ITask CreateAfterPlayerInteractionTask()
        {
            return TaskFactory.CreateEmptyTask(this);
        }

        protected virtual ITask CreateBeforeLevelUpTask(Boss boss)
        {
            return TaskFactory.CreateEmptyTask(this);
        }

        /// <summary>
        /// First the emitter animates the player's new cards into the hand, then the hand cards'
        /// usable state is set from the current interaction flag.
        /// </summary>
        public virtual ITask CreateRefreshHandTask()
        {
            return TaskFactory.CreateTask(this, () => this.CardDrawEmitter.DrawEmitterComponent.Refresh(this.PlayerBoss, this.myHand))
                              .ContinueWith(() => this.myHand.CardManagerComponent.RefreshCardsStatus(this.PlayerBoss, this.gameboard, this.IsUserInteractionActive));
        }

        /// <summary>
        /// Refreshes the panels, the dungeons on screen, the hand and plays the pending level ups.
        /// </summary>
        protected ITask CreateRefreshControlsTask()
        {
            // Each step builds its task only when it is reached, so it reads the state as it is
            // then. The visible dungeons refresh in parallel and all must finish before the panels
            // update. Pending level ups come last, after everything is drawn.
            return TaskFactory.CreateTask(this, () => this.CreateBeforeHeroesPanelUpdateTask())
                .ContinueWith(() => this.topLeftPanel.RefreshTownTask())
                .ContinueWith(() => this.topLeftPanel.Refresh())
                .ContinueWith(() => TaskFactory.CreateParallelTasks(this, this.GetVisibleDungeons().Select(d => d.Refresh(this.gameboard)).ToList()).WaitAll())
                .ContinueWith(() => this.topRightPanel.RefreshChallengersPanels())
                .ContinueWith(() => this.CreateRefreshHandTask())
                .ContinueWith(() => this.CreateLevelUpTask());
        }

        /// <summary>
        /// Works on a snapshot of bosses that have an unlocked level up or a pending one. Each boss
        /// leaves the pending list as its tasks are chained, and the animations play one after
        /// another. For example, with A and B pending, the chain is: before-hook A, animation A,
        /// before-hook B, animation B.
        /// </summary>
        private ITask CreateLevelUpTask()
        {
            ITask task = TaskFactory.CreateEmptyTask(this);
            foreach (var boss in this.gameboard.Players.Where(b => b.IsLevelUpUnlocked || this.pendingLevelUps.Contains(b)).ToList())
            {
                var dungeon = this.GetDungeon(boss);
                this.pendingLevelUps.Remove(boss);
                task = task.ContinueWith(() => this.CreateBeforeLevelUpTask(boss))
                           .ContinueWith(() => dungeon.CreateLevelUpAnimationTask());
            }

            return task;
        }

        /// <summary>
        /// Lets every player act in the current step and waits until all of them (the user through the
        /// screen, the done button or the phase timer) are done.
        /// </summary>
        protected ITask CreateActivateUserIteractionModeTask()
        {
            // The phase timer, if any, starts before the players are asked to act. The interaction
            // flag is set next, so the hand cards become usable. Each in-game player is then asked
            // to act, in priority order over a snapshot of the list. The wait below polls
            // IsInteractionFinished until it is true.
            return TaskFactory.CreateActionTask(this, () =>
            {
                this.interactionTimer = this.GetInteractionTimer();
                this.isInteractionTimerRunning = this.interactionTimer != TimerId.None;
                if (this.isInteractionTimerRunning)
                {
                    this.stopwatchService.PushTimer(this.interactionTimer);
                }

                this.IsUserInteractionActive = true;
                foreach (var player in this.gameboard.InGamePlayersPriorized.ToList())
                {
                    player.PlayerInteraction.DoPlayerActions();
                }
            })
            .AndWaitConditionActively(() => this.IsInteractionFinished())
            .ContinueWith(() =>
            {
                this.IsUserInteractionActive = false;
                this.OnUserInteractionModeFinished();
            });
        }

        /// <summary>
        /// Waits HeroStepTime and then redraws the bottom and top dungeons together, so each hero
        /// move is visible as its own step.
        /// </summary>
        protected ITask CreateWaitAndMoveHeroToNextSlotTask()
        {
            return TaskFactory.CreateWaitTask(this, HeroStepTime)
                              .ContinueWith(() => TaskFactory.CreateParallelTasks(this, this.GetVisibleDungeons().Select(d => d.Refresh(this.gameboard)).ToList()).WaitAll());
        }

        protected virtual void OnUserInteractionModeFinished()
        {
        }

        /// <summary>
        /// One turn of the loop: the next step of the gameboard, the refresh of the screen and the players'
        /// interaction; then the next one, until the end of the game.
        /// </summary>
        protected void DoNextStepAndRefresh()
        {
            // This check stops the loop after the game has ended or after the scene was disposed
            // while a chain was still running.
            if (this.isGameFinished || this.IsDisposed)
            {
                return;
            }

            // One turn of the loop. The last step starts the next turn only if the game has not
            // ended.
            this.CreateNextStepTask()
                .ContinueWith(() => this.CreateRefreshControlsTask())
                .ContinueWith(() => this.CreateBeforePlayerInteractionTask())
                .ContinueWith(() => this.CreateActivateUserIteractionModeTask())
                .ContinueWith(() => this.CreateAfterPlayerInteractionTask())
                .ContinueWith(() =>
                {
                    if (!this.CheckEndOfGame())
                    {
                        this.DoNextStepAndRefresh();
                    }
                })
                .Run();
        }

        private bool IsInteractionFinished()
        {
            // The interaction ends only when all of these hold: the user's timer has elapsed or
            // was stopped, no player is still acting, no spell battle is active, no target is
            // unresolved, no card selector is showing and no modal scene is open.
            bool playersWaiting = this.gameboard.Players.Any(p => p.PlayerInteraction != null && p.PlayerInteraction.WaitingInternalPlayerActions);
            bool timerRunning = this.isInteractionTimerRunning && this.stopwatchService.CurrentTime(this.interactionTimer) > TimeSpan.Zero; // the heroes queue pops the adventure timer when its hero leaves
            return !timerRunning
                && !playersWaiting
                && !this.gameboard.IsSpellBattleActive
                && !this.targetResolverManager.HasUnresolvedTargets
                && !this.middleCarousel.ShowHideComponent.IsCarouselSelectorVisible
                && this.modalSceneService.CurrentModalScene == null;
        }

        private TimerId GetInteractionTimer()
        {
            // Gives no timer when there is no user or the user is dead. The build turn is checked
            // before the adventure turn, so a build turn always gets the build timer.
            var user = this.PlayerBoss;
            if (user == null || !user.IsAlive)
            {
                return TimerId.None;
            }

            if (this.gameboard.IsPlayerBuildTurn(user))
            {
                return TimerId.BuildPhaseTimer;
            }

            if (this.gameboard.IsAdventureInteractionTurn(false))
            {
                return TimerId.AdventurePhaseTimer;
            }

            return TimerId.None;
        }

        private bool CheckEndOfGame()
        {
            // The game counts as ended when the phase is EndOfGame or once a winner exists. Timers
            // are reset and the result scene is chosen only on the first call that sees this;
            // later calls just return true.
            bool ended = this.gameboard.CurrentGamePhase == GameBoard.GamePhases.EndOfGame || this.gameboard.Winner != null;
            if (ended && !this.isGameFinished)
            {
                this.isGameFinished = true;
                this.stopwatchService.ResetAll();
                LogService.Instance.LogInfo(LogCategory.UI, string.Format("Game finished. Winner: {0}", this.gameboard.Winner));
                // Any result other than a human winner, including an ended game with no winner,
                // shows the defeat scene.
                if (this.gameboard.Winner != null && this.gameboard.Winner.PlayerType == Boss.PlayerTypes.Human) // a user of this device (pass and play: either human)
                {
                    this.OnUserPlayerVictory();
                }
                else
                {
                    this.OnUserPlayerDefeat();
                }
            }

            return ended;
        }

        #endregion

        #region Game events

        private void StopwatchService_Elapsed(object sender, TimerId timerId)
        {
            // Clearing this flag lets IsInteractionFinished end the current interaction.
            if (timerId == this.interactionTimer)
            {
                this.isInteractionTimerRunning = false;
            }

            // When either spell battle timer runs out, every human is marked ready for the battle.
            if (timerId == TimerId.SpellBattleTimerSP || timerId == TimerId.SpellBattleTimerMO)
            {
                foreach (var human in this.gameboard.GetPlayerInteractions<HumanPlayerInteraction>())
                {
                    human.SetSpellBattleReady();
                }

                if (!this.gameboard.IsSpellBattleActive)
                {
                    this.stopwatchService.PopTimer(timerId); // a looped timer (tutorial) leaves once its battle is over
                }
            }
        }

        private void Gameboard_AbilityApplyRequest(object sender, IEnumerable<AbilityUnit> abilityUnits)
        {
            // The owner is the first unit's ability owner. An empty list, or a first unit with no
            // owner, makes the whole handler do nothing.
            var fromPlayer = sender as Boss;
            var owner = abilityUnits.Select(u => u.AbilityOwner).FirstOrDefault();
            if (owner == null)
            {
                return;
            }

            // During a spell battle, the entity of the card just played from the hand is replaced
            // by a new card for the owner, placed in the spell battle area, and the battle view is
            // shown.
            if (this.gameboard.IsSpellBattleActive)
            {
                this.playSpellsInHandComponent.RemoveLastPlayedCardEntity();
                var card = CardsFactory.CreateInGameCard(owner, new Vector2(WaveServices.ViewportManager.VirtualWidth / 2f, 498), CustomLayers.SpellBattleLayer, 0.006f, 0.5f);
                this.spellBattleEntity.CardManagerComponent.Attach(card);
                this.spellBattleEntity.SpellBattleShowComponent.ShowSpellBattle();
            }

            // Requests from other players get a bubble on that player's emitter; the user's own
            // requests do not.
            if (fromPlayer != null && fromPlayer != this.PlayerBoss)
            {
                this.ShowAbilityApplyRequestBubble(fromPlayer, owner, abilityUnits);
            }

            this.CreateRefreshHandTask().Run();
        }

        private void Gameboard_AbilityApplyDone(object sender, IEnumerable<AbilityUnit> abilityUnits)
        {
            // Once the battle is over, its view is hidden. All players' dungeons and the panels
            // are then redrawn, since the ability may have changed any of them.
            if (!this.gameboard.IsSpellBattleActive)
            {
                this.spellBattleEntity.SpellBattleShowComponent.HideSpellBattle(true);
            }

            this.RefreshGUI(this.gameboard.Players);
            if (this.handleAbilityDoneHandRefresh)
            {
                this.CreateRefreshHandTask().Run();
            }
        }

        /// <summary>
        /// The battle's abilities were applied while it was still active; once it is over, rooms may be built again.
        /// </summary>
        private void Gameboard_SpellBattleReadyReceived(object sender, Boss boss)
        {
            if (!this.gameboard.IsSpellBattleActive && this.handleAbilityDoneHandRefresh)
            {
                this.CreateRefreshHandTask().Run();
            }
        }

        private void Gameboard_LevelUpActivated(object sender, Boss boss)
        {
            // Adds the boss only if it is not already pending, so the level up animates once per
            // activation.
            if (!this.pendingLevelUps.Contains(boss))
            {
                this.pendingLevelUps.Add(boss);
            }
        }

        private void DungeonFrame_ShowRoomSlotDetail(object sender, CardStackSlotComponent slot)
        {
            // Zooms the slot's top room from the slot's position on screen.
            var room = slot.LogicSlot.TopRoom;
            var position = slot.Owner.FindComponent<Transform2D>().Position;
            this.CardDetailBehavior.ShowZoom(room as ILogicCard, position, new Vector2(1f), HorizontalAlignment.Center, null, null, slot.Owner);

            // The zoomed room plays its ability when its description (ability border) is tapped
            var zoomed = this.CardDetailBehavior.Owner.ChildEntities.LastOrDefault(e => e.FindComponent<CardAttributesComponent>() != null && e.FindComponent<CardAttributesComponent>().LogicCard == room);
            // Of the zoom's children that show this room, the last one is taken, which is the one
            // just added.
            if (zoomed != null)
            {
                zoomed.AddComponent(this.CreateZoomCardPlayAbilityBehavior());
            }

            this.OnRoomDetailShow(room);
        }

        private void DungeonFrame_ShowDungeonQueue(object sender, Vector2 position)
        {
            var frame = sender as DungeonFrameEntity;
            // Nothing is shown for a frame with no boss or with an empty entrance queue.
            if (frame != null && frame.Boss != null && frame.Boss.EntranceQueue.Any())
            {
                this.middleCarousel.ShowHideComponent.ShowSlideShow(frame.Boss.EntranceQueue.Cast<LogicCardBase>().ToList());
            }
        }

        protected virtual void ShowAbilityApplyRequestBubble(Boss fromPlayer, ILogicCard abilityOwner, IEnumerable<AbilityUnit> abilityUnits)
        {
            BubblesPlayerEmitter emitter;
            if (this.bubbleEmitters.TryGetValue(fromPlayer, out emitter))
            {
                emitter.ShowCardBubbleNotification(abilityOwner);
            }
        }

        protected virtual void OnRoomDetailShow(ILogicCard room)
        {
        }

        protected virtual void OnCardAddedToSpellBattle(CardEntity card)
        {
        }

        protected virtual void OnDrawToHand(Boss player, LogicCardBase desiredCard)
        {
            this.CreateRefreshHandTask().Run();
        }

        protected virtual void OnPutInTown(Boss player, LogicCardBase desiredCard)
        {
            this.topLeftPanel.Refresh().Run();
        }

        protected virtual void OnLocalSlowDownActiveChanged(bool newValue)
        {
        }

        /// <summary>
        /// Slows the timers down (or back to normal); the local change is told to the subclass.
        /// </summary>
        protected void OnTimerSlowDown(bool isSlowDownActive, bool isRemote)
        {
            // Only a local change reaches OnLocalSlowDownActiveChanged. With isRemote true, only
            // the stopwatch's speed and pause flag change.
            this.stopwatchService.Speed = isSlowDownActive ? TimerSpeedDivisor.SlowDown : TimerSpeedDivisor.Normal;
            this.stopwatchService.IsPausedWhenSlowDown = isSlowDownActive;
            if (!isRemote)
            {
                this.OnLocalSlowDownActiveChanged(isSlowDownActive);
            }
        }

        protected virtual void OnUserPlayerVictory()
        {
            this.modalSceneService.ShowModalScene(new WinnerScene(this.gameboard.Winner));
        }

        protected virtual void OnUserPlayerDefeat()
        {
            this.modalSceneService.ShowModalScene(new LoseScene(this.gameboard.Winner));
        }

        #endregion

        #region User interaction

        public void ChooseCardToDraw(Action<IEnumerable<CardTypes>> callback, int numberOfCards, bool canAvoid = false)
        {
            // Offers the top card of the room deck and the top card of the spell deck, if each
            // deck has cards. Peek leaves both cards in their decks.
            var options = new List<ILogicCard>();
            if (this.gameboard.DeckRooms.Any())
            {
                options.Add(this.gameboard.DeckRooms.Peek());
            }

            if (this.gameboard.DeckSpells.Any())
            {
                options.Add(this.gameboard.DeckSpells.Peek());
            }

            // For example, 1 gives "CHOOSE 1 CARD TO DRAW" and 2 gives "CHOOSE 2 CARDS TO DRAW".
            var text = string.Format("CHOOSE {0} CARD{1} TO DRAW", numberOfCards, numberOfCards > 1 ? "S" : string.Empty);
            this.middleCarousel.ShowHideComponent.ShowCardSelector(options, numberOfCards, canAvoid, text, selection =>
            {
                // A null selection, such as one the player avoided, becomes an empty list. Spells
                // map to Spell and every other card maps to Room. The callback gets the card types
                // and the hand is then redrawn.
                var types = (selection ?? new List<LogicCardBase>()).Select(card => card is Spell ? CardTypes.Spell : CardTypes.Room).ToList();
                callback(types);
                this.CreateRefreshHandTask().Run();
            }, CardSelectorType.Blind);
        }

        public virtual void ChooseCardsToDiscard(List<ILogicCard> options, int ammount, Action<List<LogicCardBase>> callback)
        {
            var text = string.Format("SELECT {0} CARDS TO DISCARD", ammount);
            // The discarding player is the one whose hand holds the first option, so the options
            // must not be empty and must come from a hand, or First throws.
            var owner = this.gameboard.Players.First(p => p.AllCardsInHand.Contains(options.First()));

            // One selection at a time, over the hand of the player who discards (pass and play asks both humans at once)
            TaskFactory.CreateWaitConditionTask(this, () => !this.middleCarousel.ShowHideComponent.IsCarouselSelectorVisible && !this.CardDrawEmitter.DrawEmitterComponent.IsRefreshing)
                .ContinueWith(() =>
                {
                    // The hand view switches to the discarding player so their cards can be seen
                    // while they choose.
                    this.myHand.CardManagerComponent.SwitchToBoss(owner);
                    this.CardDrawEmitter.DrawEmitterComponent.Refresh(owner, this.myHand)
                        .ContinueWith(() => this.myHand.CardManagerComponent.RefreshCardsStatus(owner, this.gameboard, this.IsUserInteractionActive))
                        .Run();
                    this.middleCarousel.ShowHideComponent.ShowCardSelector(options, ammount, false, text, selection =>
                    {
                        callback(selection);
                        // After the callback, the scene waits for any hand animation to finish
                        // before switching the hand back to PlayerBoss and redrawing it.
                        TaskFactory.CreateWaitConditionTask(this, () => !this.CardDrawEmitter.DrawEmitterComponent.IsRefreshing)
                            .ContinueWith(() =>
                            {
                                this.myHand.CardManagerComponent.SwitchToBoss(this.PlayerBoss);
                                return this.CreateRefreshHandTask();
                            })
                            .Run();
                    }, CardSelectorType.Default);
                })
                .Run();
        }

        public void ChooseActiveItem(IEnumerable<Item> item, Action<Item> callback)
        {
            this.middleCarousel.ShowHideComponent.ShowCardSelector(item.Cast<ILogicCard>(), 1, false, "CHOOSE AN ITEM", selection =>
            {
                // Gives null when nothing was chosen or the chosen card is not an Item.
                callback(selection == null ? null : selection.FirstOrDefault() as Item);
            }, CardSelectorType.Default);
        }

        private void PlayLevelUp()
        {
            var boss = this.PlayerBoss;
            // The level-up button does nothing unless the user's boss can play its level-up
            // ability right now.
            if (boss.CanPlayAbility(this.gameboard, boss))
            {
                boss.PlayerInteraction.PlayBossLevelUpAbility(boss);
            }
        }

        private void ShowPauseScene()
        {
            // Opens the pause scene only when no other modal scene is open. The argument tells the
            // pause scene whether this game is a GamePlayMOScene.
            if (this.modalSceneService.CurrentModalScene == null)
            {
                this.modalSceneService.ShowModalScene(new PauseScene(this is GamePlayMOScene));
            }
        }

        public override void NavigatedBack()
        {
            base.NavigatedBack();
            this.ShowPauseScene();
        }

        internal virtual ZoomCardPlayAbilityBehavior CreateZoomCardPlayAbilityBehavior()
        {
            // The behavior is bound to the boss that is PlayerBoss at the moment the zoom opens.
            return new ZoomCardPlayAbilityBehavior(this.gameboard, this.PlayerBoss);
        }

        public void ShowBossDetail(Entity bossCharacter, Boss boss)
        {
            var position = bossCharacter.FindComponent<Transform2D>().Position;
            this.CardDetailBehavior.ShowZoom(boss as ILogicCard, position, new Vector2(1f), HorizontalAlignment.Center, null, null, bossCharacter);
        }

        public void ShowIsPlayingNotification(Boss player)
        {
            BubblesPlayerEmitter emitter;
            if (this.bubbleEmitters.TryGetValue(player, out emitter))
            {
                emitter.IsPlayingBubbleActive = true;
            }
        }

        public void ClearIsPlayingNotification(Boss player)
        {
            BubblesPlayerEmitter emitter;
            if (this.bubbleEmitters.TryGetValue(player, out emitter))
            {
                emitter.IsPlayingBubbleActive = false;
            }
        }

        #endregion

        #region Board queries

        public DungeonFrameEntity GetDungeon(Boss boss)
        {
            // Gives null for a boss that has no frame.
            return this.dungeonFrames.FirstOrDefault(frame => frame.Boss == boss);
        }

        /// <summary>
        /// Shows the opponent's dungeon in the top frame.
        /// </summary>
        public ITask ShowDungeon(Boss boss)
        {
            var dungeon = this.GetDungeon(boss);
            // Does nothing for an unknown boss, for the bottom player, or for the boss already
            // shown on top.
            if (dungeon == null || dungeon == this.BottomDungeon || dungeon == this.VisibleTopDungeon)
            {
                return TaskFactory.CreateEmptyTask(this);
            }

            // The old top frame is kept in a local so the fade-out and the hiding affect it even
            // if VisibleTopDungeon changes later. The new frame is drawn for the current board
            // before it fades in.
            var oldTop = this.VisibleTopDungeon;
            return oldTop.FadeBehavior.CreateFadeOutTask()
                .ContinueWith(() =>
                {
                    oldTop.Entity.IsVisible = false;
                    dungeon.Entity.IsVisible = true;
                    this.VisibleTopDungeon = dungeon;
                    this.RefreshOpponentPanels();
                })
                .ContinueWith(() => dungeon.Refresh(this.gameboard))
                .ContinueWith(() => dungeon.FadeBehavior.CreateFadeInTask());
        }

        public int GetPlayerPanelIndex(Boss boss)
        {
            // Gives -1 for PlayerBoss or for any boss not on the board.
            return this.GetOpponentsInPanelOrder().IndexOf(boss);
        }

        /// <summary>
        /// Refreshes the dungeons, panels and hand of the given players (null entries are skipped).
        /// </summary>
        public void RefreshGUI(IEnumerable<Boss> players)
        {
            foreach (var boss in players.Where(p => p != null))
            {
                var dungeon = this.GetDungeon(boss);
                // Hidden top dungeons are skipped; ShowDungeon redraws a dungeon when it becomes
                // visible.
                if (dungeon != null && dungeon.Entity.IsVisible)
                {
                    dungeon.Refresh(this.gameboard).Run();
                }
            }

            this.topLeftPanel.Refresh().Run();
            this.topRightPanel.RefreshChallengersPanels();
        }

        public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle)
        {
            // Merges the entities from every highlight target. If two targets return the same
            // card, the later one wins, and null entities are dropped.
            var result = new Dictionary<LogicCardBase, Entity>();
            foreach (var highLight in this.GetHighLights())
            {
                foreach (var pair in highLight.HighLightCards(cards, borderStyle))
                {
                    if (pair.Value != null)
                    {
                        result[pair.Key] = pair.Value;
                    }
                }
            }

            return result;
        }

        public void CleanHighLightCards(BorderStyles borderStyle)
        {
            foreach (var highLight in this.GetHighLights())
            {
                highLight.CleanHighLightCards(borderStyle);
            }
        }

        /// <summary>
        /// Cheat: draws the next cards of a type to a player's hand (or to town when no player is given).
        /// </summary>
        public void CheatGetCard(Boss player, Type type, CardInfo.TreasureTypes treasure, int count, bool multiTreasure, bool epicHero)
        {
            // Reads the card numbers into a snapshot first. The hand or town hook runs only when
            // the board accepts the draw.
            foreach (var cardNumber in this.gameboard.GetNextCards(type, treasure, count, multiTreasure, epicHero).ToList())
            {
                var card = this.gameboard.GetCardByID(cardNumber);
                if (player != null)
                {
                    if (this.gameboard.DrawToHand(player, cardNumber, true))
                    {
                        this.OnDrawToHand(player, card);
                    }
                }
                else if (this.gameboard.DrawToTown(cardNumber, true))
                {
                    this.OnPutInTown(player, card);
                }
            }
        }

        private IEnumerable<IHighLight> GetHighLights()
        {
            // Only the two dungeons on screen are highlight targets, along with the panels. Which
            // opponent panels are added depends on whether the panel shows one opponent or the
            // collapsed list.
            var highLights = new List<IHighLight> { this.BottomDungeon, this.VisibleTopDungeon, this.topLeftPanel, this.topRightPanel.ChallengerDetail };
            if (this.topRightPanel.OneOpponentDetail != null)
            {
                highLights.Add(this.topRightPanel.OneOpponentDetail);
            }
            else
            {
                highLights.AddRange(this.topRightPanel.CollapsedOpponentDetailPanels);
            }

            return highLights;
        }

        private IEnumerable<DungeonFrameEntity> GetVisibleDungeons()
        {
            // Frames without a boss are left out.
            return new[] { this.BottomDungeon, this.VisibleTopDungeon }.Where(d => d.Boss != null);
        }

        private List<Boss> GetOpponentsInPanelOrder()
        {
            // Opponents keep the board's player order, which sets the collapsed panels' order and
            // GetPlayerPanelIndex.
            return this.gameboard.Players.Where(p => p != this.PlayerBoss).ToList();
        }

        private Boss GetLocalHumanPlayer()
        {
            // When several players are human, this is the first of them in board order.
            return this.gameboard.Players.FirstOrDefault(p => p.PlayerType == Boss.PlayerTypes.Human);
        }

        #endregion

        #region Leave

        /// <summary>
        /// Leaves the current game and goes back to the main menu.
        /// </summary>
        public static void LeaveGameplayScene()
        {
            // Static, so it can be called from modal scenes. Open modals are closed and timers
            // cleared before the main menu cross-fades in.
            var modalService = WaveServices.GetService<ModalSceneService>();
            modalService.CloseAllModalScenes();
            WaveServices.GetService<CommonStopWatchService>().ResetAll();
            var context = new ScreenContext(new MainMenuScene());
            WaveServices.ScreenContextManager.To(context, new CrossFadeTransition(DBMBaseScene.NormalTransitionsTime));
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the handlers added in CreateScene so the board and the stopwatch service no
            // longer call into this scene. The human interactions are disposed before the base
            // scene.
            this.stopwatchService.Elapsed -= this.StopwatchService_Elapsed;
            this.gameboard.AbilityApplyRequest -= this.Gameboard_AbilityApplyRequest;
            this.gameboard.AbilityApplyDone -= this.Gameboard_AbilityApplyDone;
            this.gameboard.SpellBattleReadyReceived -= this.Gameboard_SpellBattleReadyReceived;
            this.gameboard.LevelUpActivated -= this.Gameboard_LevelUpActivated;
            foreach (var human in this.gameboard.GetPlayerInteractions<HumanPlayerInteraction>())
            {
                human.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
