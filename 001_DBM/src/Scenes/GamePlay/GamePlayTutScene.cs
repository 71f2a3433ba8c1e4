/*
 * Runs a scripted tutorial match on top of the single-player gameplay scene. It seeds the board
 * with a fixed tutorial setup and, only during the first turn (NumberOfTurns == 0), locks
 * controls, restricts which hand card may be dragged and pushes tutorial overlay scenes at chosen
 * phases. Each overlay goes through CreateShowTurorialOverSceneTask, which pushes a screen context
 * and then waits until the scene-deactivation handler clears isTutorialOverSceneVisible.
 * Phase-driven overlays are chained into the tasks the base scene asks for (start, boss selection,
 * before player interaction, level up, hand refresh). Handlers for stopwatch ticks, invalid plays,
 * locked done-button presses, ability results and card reveals start overlays directly with Run.
 */
using DBM.Services.Log;
using StopWatchService = DBM.Services.StopWatchService;
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Common;
using DBM.Common.Entities;
using DBM.Extensions;
using DBM.Resources;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.Tutorial;
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using WaveEngine.Components.Transitions;

namespace DBM.Scenes.GamePlay
{
    public class GamePlayTutScene : GamePlaySPScene
    {
        /// <summary>
        /// Tutorial checks compare CardNumber strings against these constants; if a constant
        /// matches no card, GetPlayerHandCard returns null and the matching condition never holds.
        /// </summary>
        private readonly string FIRST_ROOM_BUILT = "BMA034";
        private readonly string SECOND_ROOM_BUILT = "BMA016";
        private readonly string THIRD_ROOM_BUILT = "BMA027";
        /// <summary>
        /// Holds the same value as THIRD_ROOM_BUILT, so the room forced in BuildPhase_a is the one
        /// CheckPlayRoomAbilityCondition looks for.
        /// </summary>
        private readonly string FIRST_ROOM_PLAYED = "BMA027";
        private readonly string FIRST_HERO_KILLED = "BMA064";
        private readonly string SECOND_HERO_KILLED = "BMA068";
        private readonly string SECOND_SPELL_PLAYED = "BMA041";
        private readonly string HUMAN_PLAYER = "BMA003";
        private readonly string IA_PLAYER = "BMA006";

        /// <summary>
        /// Set true when an overlay is pushed and cleared when any TutorialBaseScene deactivates;
        /// every overlay task waits for it to become false, and all of them share this single flag.
        /// </summary>
        private bool isTutorialOverSceneVisible;
        /// <summary>
        /// The *Visible flags gate optional overlays; in this class they are never assigned after
        /// their initializers, so every gated overlay is enabled.
        /// </summary>
        private bool tutorialIntroVisible = true;
        private bool tutorialBuildVisible = true;
        private bool tutorialBaitPhaseVisible = true;
        private bool tutorialUserAdventurePhaseVisible = true;
        private bool tutorialLevelUpVisible = true;
        /// <summary>
        /// One-shot guard so the level-up overlay is added at most once per scene instance.
        /// </summary>
        private bool levelUpTutorialShown;
        /// <summary>
        /// firstWound is the one-shot guard read and set by CheckFirstSoulHero, and firstSoul the
        /// one for CheckFirstWoundHero.
        /// </summary>
        private bool firstWound;
        private bool firstSoul;

        /// <summary>
        /// Force user to drag next card to show all tutorial drag event, but cardExtractBehabior reads from gameboard.
        /// This card brings cardExtractBehavior which decides If total card viewer can be dragged or expanded
        /// </summary>
        private ILogicCard ForcedToDragCard
        {
            // The value is stored on the hand's CardExtractBehavior, not in this scene, so
            // clearing it here also clears it for that behaviour.
            get { return this.myHand.CardExtractBehavior.ForcedToExtractCard; }
            set { this.myHand.CardExtractBehavior.ForcedToExtractCard = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public GamePlayTutScene() : base(2, Enumerable.Empty<GameDecks>())
        {
            // The deactivation handler is registered on the global ScreenContextManager, so it
            // runs for every scene that deactivates; both subscriptions made here are removed in
            // Dispose.
            WaveServices.ScreenContextManager.OnDesactivatingScene += this.ScreenContextManager_OnDesactivatingScene;
            this.stopwatchService.Elapsed += this.StopwatchService_Elapsed;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // InvalidCardPlayed and PressedWhenLocked both lead to ShowReinforcementScene,
            // CardToRevealAdded drives the done-button overlay, and AbilityApplyDone checks for
            // the spell effect.
            this.buildRoomHandSceneBehavior.CardToRevealAdded += this.PlayHandCardSceneBehavior_CardToRevealAdded;
            this.myHand.CardExtractBehavior.InvalidCardPlayed += this.CardExtractBehavior_InvalidCardPlayed;
            doneButtonBehavior.PressedWhenLocked += DoneHaltButton_PressedWhenLocked;
            this.gameboard.AbilityApplyDone += this.Gameboard_AbilityApplyDone;
            // Switched off again in CreateBeforePlayerInteractionTask as soon as NumberOfTurns is
            // no longer zero.
            this.buildRoomHandSceneBehavior.IsTutorialModeActive = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            WaveServices.ScreenContextManager.OnDesactivatingScene -= this.ScreenContextManager_OnDesactivatingScene;
            this.stopwatchService.Elapsed -= this.StopwatchService_Elapsed;
        }

        protected override void InitializeGameboard()
        {
            LogService.Instance.LogInfo(LogCategory.UI, "Tutorial game started");
            // The tutorial board chooses its boss itself, so userSelectedBosses holds just that
            // one boss rather than a user choice.
            BossInfo initialBoss = this.gameboard.InitializeGameBoardTutorial();
            this.userSelectedBosses = new List<BossInfo>() { initialBoss };
        }

        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            // Clearing the flag ends the wait inside CreateShowTurorialOverSceneTask, letting
            // whatever was chained after the overlay continue.
            if (scene is TutorialBaseScene)
            {
                this.isTutorialOverSceneVisible = false;
            }

            //Modals over the base scene pause it
            var modalScene = WaveServices.ScreenContextManager.CurrentContext.FindScene<ModalScene>();
            // Whenever any scene deactivates while the current context holds a modal with
            // PauseBaseScene set, this scene is paused.
            if (modalScene != null && modalScene.PauseBaseScene)
            {
                this.Pause();
            }
        }

        public ITask CreateShowTurorialOverSceneTask(TutorialBaseScene overScene)
        {
            // The action switches the current context to DrawInBackground so gameplay stays drawn
            // under the overlay, pushes overScene in a new context with a cross-fade of
            // ModalTransitionsTime, and raises the flag; the returned task completes only after
            // the overlay's deactivation clears it.
            return TaskFactory.AndWaitConditionActively(TaskFactory.CreateActionTask(this, () =>
            {
                //put me on top
                WaveServices.ScreenContextManager.CurrentContext.Behavior = ScreenContextBehaviors.DrawInBackground;
                var screenContext = new ScreenContext("TutorialBaseScene", overScene);
                var transitionTime = DBMBaseScene.ModalTransitionsTime;
                var transition = new CrossFadeTransition(transitionTime);
                WaveServices.ScreenContextManager.Push(screenContext, transition);
                this.isTutorialOverSceneVisible = true;
            }), () => { return !this.isTutorialOverSceneVisible; });
        }

        protected override ITask CreateShowBossSelectionTask(int selectedIndex, IEnumerable<BossInfo> selectedBosses)
        {
            // The base selection task is built inside the lambda, so tutorialIntroVisible is read
            // when this task runs, and TutorialIntroScene(false) is appended after the selection.
            return TaskFactory.CreateTask(this, () =>
            {
                var task = base.CreateShowBossSelectionTask(selectedIndex, selectedBosses);

                if (this.tutorialIntroVisible)
                {
                    task = task.ContinueWith(this.CreateShowTurorialOverSceneTask(new TutorialIntroScene(false)));
                }
                return task;
            });
        }

        protected override ITask CreateInitialiceStartTask()
        {
            // The start task shows TutorialIntroScene(true), while boss selection appends
            // TutorialIntroScene(false); with the flag off, an empty task is returned.
            if (this.tutorialIntroVisible)
            {
                return this.CreateShowTurorialOverSceneTask(new TutorialIntroScene(true));
            }
            return TaskFactory.CreateEmptyTask(this);
        }

        protected override ITask CreateBeforePlayerInteractionTask()
        {
            // Overlays are prepended with overlayTask.ContinueWith(returnValue), so each one runs
            // before the base task and the last one added runs first: in BuildPhase_a the bait
            // overlay plays, then drag page16, then the base interaction task.
            ITask returnValue = base.CreateBeforePlayerInteractionTask();

            //Clean
            this.ForcedToDragCard = null;
            // Every interaction starts by releasing the restrictions of the previous phase; the
            // branches below re-apply only what the current phase needs.
            this.myHand.CardExtractBehavior.IsLocked = false;
            this.CardDetailBehavior.IsLocked = false;
            this.middleCarousel.ShowHideComponent.IsLocked = false;

            // Only the first turn is scripted; later turns skip to turning tutorial mode off.
            if (this.gameboard.NumberOfTurns == 0)
            {
                // In Setup_b no overlay is queued here; help appears only through
                // ShowReinforcementScene or after the card is revealed.
                if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.Setup_b)
                {
                    //3 - if player build-phase and room - bait lock done button
                    this.doneButtonBehavior.IsLocked = true;
                    // The done button stays locked until
                    // PlayHandCardSceneBehavior_CardToRevealAdded unlocks it once the forced room
                    // is revealed.
                    this.ForcedToDragCard = this.GetPlayerHandCard<Room>(FIRST_ROOM_BUILT);
                }
                else if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.ExtraBuildPhase)
                {
                    //3 - if player build-phase and room - bait lock done button
                    this.doneButtonBehavior.IsLocked = true;
                    this.ForcedToDragCard = this.GetPlayerHandCard<Room>(SECOND_ROOM_BUILT);

                    if (tutorialBuildVisible)
                    {
                        returnValue = this.CreateShowTurorialOverSceneTask(new TutorialDragCardScene(this.myHand, this.ForcedToDragCard, TutorialEnum.page19))
                                      .ContinueWith(returnValue);
                    }
                }
                else if (this.PlayerBoss == this.gameboard.ActivePlayer && this.gameboard.CurrentGamePhase == GameBoard.GamePhases.BuildPhase_a)
                {
                    //3 - if player build-phase and room - bait lock done button
                    this.doneButtonBehavior.IsLocked = true;
                    // Reached only when the player's boss is the active player in BuildPhase_a.
                    this.ForcedToDragCard = this.GetPlayerHandCard<Room>(THIRD_ROOM_BUILT);

                    if (tutorialBuildVisible)
                    {
                        returnValue = this.CreateShowTurorialOverSceneTask(new TutorialDragCardScene(this.myHand, this.ForcedToDragCard, TutorialEnum.page16))
                                      .ContinueWith(returnValue);
                    }

                    // Added after the page16 overlay, so it is the first to play.
                    if (tutorialBaitPhaseVisible)
                    {
                        returnValue = this.CreateShowTurorialOverSceneTask(new TutorialBaitScene(this.topLeftPanel.Entity))
                                      .ContinueWith(returnValue);
                    }
                }
                else if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.AdventurePhase_b)
                {
                    // Each Check call below sets its one-shot guard when it returns true, so
                    // calling these checks has side effects and each passes at most once.
                    if (this.CheckFirstSoulHero(this.gameboard.ActivePlayer))
                    {
                        this.doneButtonBehavior.IsLocked = false;
                        // The extra wait on the flag is chained after the overlay task, ahead of
                        // the tasks it precedes.
                        returnValue = this.CreateShowTurorialOverSceneTask(new TutorialAdventureScene(TutorialEnum.page26, this.BottomDungeon.BossCharacter, this.topRightPanel.ChallengerDetail.Entity))
                                      .AndWaitConditionActively(() => !this.isTutorialOverSceneVisible)
                                      .ContinueWith(returnValue);
                    }

                    if (this.CheckFirstWoundHero(this.gameboard.ActivePlayer))
                    {
                        returnValue = this.CreateShowTurorialOverSceneTask(new TutorialAdventureScene(TutorialEnum.page25, this.VisibleTopDungeon.BossCharacter, this.topRightPanel.OneOpponentDetail.Entity))
                                      .AndWaitConditionActively(() => !this.isTutorialOverSceneVisible)
                                      .ContinueWith(returnValue);
                    }

                    // When the spell condition holds, the hand is unlocked, looping is turned on
                    // so StopwatchService_Elapsed can repeat the spell overlay, and the first
                    // spell in hand is forced; that is null if the hand has no spells.
                    if (this.CheckPlaySpellCondition())
                    {
                        var topHero = this.VisibleTopDungeon.TopHeroEntity;

                        //Hand opens fullsize by itself
                        this.myHand.CardExtractBehavior.IsLocked = false;
                        // Stays on until OnCardAddedToSpellBattle sees SECOND_SPELL_PLAYED and
                        // turns it off.
                        this.stopwatchService.IsLooped = true;
                        this.ForcedToDragCard = this.PlayerBoss.SpellsInHand.FirstOrDefault(); //Escape Spell

                        returnValue = this.CreateShowTurorialOverSceneTask(new TutorialDragCardScene(this.myHand, this.ForcedToDragCard, TutorialEnum.page27, topHero, showDraggingHandCardUp: true))
                                .AndWaitConditionActively(() => !this.isTutorialOverSceneVisible)
                                .ContinueWith(returnValue);
                    }

                    // Runs only while the player has zero souls and a hero stands in the bottom
                    // dungeon; the hand is locked so the player watches the adventure.
                    if (this.PlayerBoss == this.gameboard.ActivePlayer
                        && this.PlayerBoss.Souls == 0
                        && this.BottomDungeon.TopHeroEntity != null
                        && this.tutorialUserAdventurePhaseVisible)
                    {
                        this.myHand.CardExtractBehavior.IsLocked = true;

                        returnValue = this.CreateShowTurorialOverSceneTask(new TutorialAdventureScene(TutorialEnum.page22, this.BottomDungeon.TopHeroEntity.Entity, this.BottomDungeon.TotalDamageEntity))
                                      .ContinueWith(returnValue);
                    }
                }
                else if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.AdventurePhase_c
                         && this.PlayerBoss == this.gameboard.ActivePlayer
                         && this.tutorialUserAdventurePhaseVisible)
                {
                    // Index 2 is the third dungeon slot, whose top room the page15 overlay points
                    // at.
                    var thirdRoom = this.BottomDungeon.Slots[2].TopRoom;
                    var hero = this.BottomDungeon.TopHeroEntity;

                    this.myHand.CardExtractBehavior.IsLocked = true;
                    this.stopwatchService.IsLooped = true;

                    //Wait the timer goes to zero
                    var waitForTimer = TaskFactory.CreateWaitConditionTask(this, () => this.stopwatchService.CurrentTime(StopWatchService.TimerId.AdventurePhaseTimer) == TimeSpan.Zero);

                    // This chain is started at once with Run and is not merged into returnValue,
                    // so the base interaction task goes ahead in parallel. It waits for the
                    // adventure timer to reach zero, shows page15, refreshes controls, then waits
                    // for user interaction.
                    ITask task = TaskFactory.ContinueWith(waitForTimer,
                                 this.CreateShowTurorialOverSceneTask(new TutorialAdventureScene(TutorialEnum.page15, thirdRoom: thirdRoom, adventureTimeBar: this.adventureTimeBar)))
                                 .ContinueWith(this.CreateRefreshControlsTask())
                                 .AndWaitConditionActively(()=> this.IsUserInteractionActive);

                    task.Run();
                }
            }
            else
            {
                // After the first turn the build-room behaviour leaves tutorial mode; nothing in
                // this class turns it back on.
                this.buildRoomHandSceneBehavior.IsTutorialModeActive = false;
            }

            // Copies the hand lock decided above, for example true in AdventurePhase_c, into the
            // base scene's field.
            this.adventurePhaseHandExtractLocked = this.myHand.CardExtractBehavior.IsLocked;

            return returnValue;
        }

        private void StopwatchService_Elapsed(object sender, StopWatchService.TimerId timerId)
        {
            // Reacts only while IsLooped is set by the spell or AdventurePhase_c branches, during
            // the first turn with an active hero; every Elapsed event that meets these conditions
            // starts another overlay.
            if (stopwatchService.IsLooped
               && this.gameboard.NumberOfTurns == 0
               && this.gameboard.ActiveHero != null)
            {
                // For FIRST_HERO_KILLED any timer id triggers page15; for SECOND_HERO_KILLED only
                // the adventure-phase timer triggers page27.
                if (this.gameboard.ActiveHero.CardNumber == this.FIRST_HERO_KILLED)
                {
                    var room1 = this.BottomDungeon.Slots[2].TopRoom;

                    this.CreateShowTurorialOverSceneTask(new TutorialAdventureScene(TutorialEnum.page15, thirdRoom: room1, adventureTimeBar: this.adventureTimeBar))
                        .AndWaitConditionActively(() => this.IsUserInteractionActive)
                        .Run();
                }
                else if (this.gameboard.ActiveHero.CardNumber == this.SECOND_HERO_KILLED
                         && timerId == StopWatchService.TimerId.AdventurePhaseTimer)
                {
                    var visibleHero = this.VisibleTopDungeon.TopHeroEntity;

                    this.CreateShowTurorialOverSceneTask(new TutorialDragCardScene(this.myHand, this.ForcedToDragCard, TutorialEnum.page27, visibleHero, showDraggingHandCardUp: true))
                        .AndWaitConditionActively(() => this.IsUserInteractionActive)
                        .Run();
                }
            }
        }

        private void DoneHaltButton_PressedWhenLocked(object sender, EventArgs e)
        {
            this.ShowReinforcementScene();
        }

        private void CardExtractBehavior_InvalidCardPlayed(object sender, CardEntity invalidCard)
        {
            this.ShowReinforcementScene();
        }

        /// <summary>
        /// Branches are tried in order. A visible, unlocked done button wins (page18); otherwise
        /// the phase plus the number of rooms in hand picks the drag hint. For example, with the
        /// done button locked in ExtraBuildPhase and 3 rooms in hand page19 shows, but with 2 rooms
        /// nothing shows.
        /// </summary>
        private void ShowReinforcementScene()
        {
            if (this.doneButton.IsVisible && !this.doneButtonBehavior.IsLocked)
            {
                this.CreateShowTurorialOverSceneTask(new TutorialDoneButtonScene(this.doneButton, false, true, TutorialEnum.page18))
                    .Run();
            }
            else if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.Setup_b && this.PlayerBoss.RoomsInHand.Count == 4)
            {
                this.CreateShowTurorialOverSceneTask(new TutorialDragCardScene(this.myHand, this.ForcedToDragCard, TutorialEnum.page13, showDraggingHandCardUp: true))
                    .Run();
            }
            else if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.ExtraBuildPhase && this.PlayerBoss.RoomsInHand.Count == 3)
            {
                this.CreateShowTurorialOverSceneTask(new TutorialDragCardScene(this.myHand, this.ForcedToDragCard, TutorialEnum.page19, showDraggingHandCardUp: true))
                    .Run();
            }
            else if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.BuildPhase_a && this.PlayerBoss.RoomsInHand.Count == 3)
            {
                this.CreateShowTurorialOverSceneTask(new TutorialDragCardScene(this.myHand, this.ForcedToDragCard, TutorialEnum.page16, showDraggingHandCardUp: true))
                    .Run();
            }
        }

        private void Gameboard_AbilityApplyDone(object sender, IEnumerable<AbilityUnit> abilityUnits)
        {
            // Shows page29 only when the second hero's health reached exactly its initial health
            // plus 3.
            if (this.CheckSpellAbilityEffect())
            {
                this.CreateShowTurorialOverSceneTask(new TutorialAdventureScene(TutorialEnum.page29, null, null))
                    .Run();
            }
        }

        protected override void OnRoomDetailShow(ILogicCard room)
        {
            // The carousel and card detail stay locked while page24 is up; they are released at
            // the next CreateBeforePlayerInteractionTask.
            if (this.CheckPlayRoomAbilityCondition(room))
            {
                this.middleCarousel.ShowHideComponent.IsLocked = true;
                this.CardDetailBehavior.IsLocked = true;

                var thirdRoom = this.BottomDungeon.Slots[2].TopRoom;
                var hero = this.BottomDungeon.TopHeroEntity;
                this.CreateShowTurorialOverSceneTask(new TutorialAdventureScene(TutorialEnum.page24, null, null))
                    .AndWaitConditionActively(() => !this.isTutorialOverSceneVisible)
                    .Run();
            }
        }

        protected override void OnCardAddedToSpellBattle(CardEntity card)
        {
            //SECOND ESCAPE SPELL PLAYED
            if (this.gameboard.NumberOfTurns == 0 && card.Attributes.LogicCard.CardNumber == this.SECOND_SPELL_PLAYED)
            {
                // Turning looping off stops StopwatchService_Elapsed from queuing more overlays;
                // page28 follows after a half-second wait.
                this.stopwatchService.IsLooped = false;
                TaskFactory.CreateWaitTask(this, TimeSpan.FromSeconds(0.5))
                            .ContinueWith(() => this.CreateShowTurorialOverSceneTask(new TutorialAdventureScene(TutorialEnum.page28, card.Entity, this.myHand.Entity, adventureTimeBar: this.adventureTimeBar))).Run();
            }
        }

        private void PlayHandCardSceneBehavior_CardToRevealAdded(object sender, DBM.Common.Entities.CardEntity cardEntity)
        {
            // During the first turn a revealed card loses touch input and the done button is
            // unlocked, ending the lock set before interaction.
            if (this.gameboard.NumberOfTurns == 0)
            {
                cardEntity.TouchGestures.IsActive = false;
                this.doneButtonBehavior.IsLocked = false;

                if(tutorialBuildVisible){
                    // Setup_b passes different boolean arguments to TutorialDoneButtonScene than
                    // the two later build phases; other phases show nothing.
                    if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.Setup_b)
                    {
                        // Step 6-> the first
                       this.CreateShowTurorialOverSceneTask(new TutorialDoneButtonScene(this.doneButton, true, false,TutorialEnum.page18))
                            .Run();
                    }

                    // Step 10-> the second and third in build phase
                    else if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.ExtraBuildPhase
                             || this.gameboard.CurrentGamePhase == GameBoard.GamePhases.BuildPhase_a)
                    {
                        this.CreateShowTurorialOverSceneTask(new TutorialDoneButtonScene(this.doneButton, false, false,TutorialEnum.page18))
                            .Run();
                    }
                }
            }
        }

        protected override ITask CreateBeforeLevelUpTask(Boss boss)
        {
            var returnValue = base.CreateBeforeLevelUpTask(boss);

            // Step 5 -> Player level up tutorial
            if (!this.levelUpTutorialShown && this.tutorialLevelUpVisible && this.PlayerBoss == boss)
            {
                // Set before chaining, so a later level-up of the same boss adds no second
                // overlay.
                this.levelUpTutorialShown = true;
                returnValue = returnValue.ContinueWith(this.CreateShowTurorialOverSceneTask(new TutorialLevelUpScene(this.BottomDungeon.BossCharacter, topRightPanel.LevelUpBtn.Entity)));
            }
            return returnValue;
        }

        public override ITask CreateRefreshHandTask()
        {
            // The draw emitter is refreshed first; at BeginningOfTurn of the first turn the
            // first-drawn-card overlay is chained in, and card status refresh always runs last,
            // reading IsUserInteractionActive at that moment.
            ITask refreshTask = TaskFactory.CreateTask(this, () => this.CardDrawEmitter.DrawEmitterComponent.Refresh(this.PlayerBoss, this.myHand));

            // Step 6-> the first
            if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.BeginningOfTurn && this.gameboard.NumberOfTurns == 0)
            {
                refreshTask = refreshTask.ContinueWith(() => this.CreateShowTurorialOverSceneTask(new TutorialFirstDrawedCardScene(this.myHand)));
            }

            return refreshTask.ContinueWith(() => { this.myHand.CardManagerComponent.RefreshCardsStatus(this.PlayerBoss, this.gameboard, this.IsUserInteractionActive); });
        }

        //Play "25- Room 1 ability Tutorial"
        private bool CheckPlayRoomAbilityCondition(ILogicCard roomCard)
        {
            //First Room of the first hero
            var firstHero = this.gameboard.ActiveHero;

            // All conditions must hold at once: no spell battle, the inspected room is
            // FIRST_ROOM_PLAYED, and the active hero is FIRST_HERO_KILLED still standing in a slot
            // whose top room is that room.
            return firstHero != null
                && !this.gameboard.IsSpellBattleActive
                && roomCard.CardNumber == this.FIRST_ROOM_PLAYED
                && firstHero.CardNumber == this.FIRST_HERO_KILLED
                && firstHero.InsideDungeonSlot != null
                && firstHero.InsideDungeonSlot.TopRoom.CardNumber == this.FIRST_ROOM_PLAYED
                && this.stopwatchService.CurrentTime(StopWatchService.TimerId.AdventurePhaseTimer) > TimeSpan.Zero; //As happens just after timer cancellation and just before hero removal from dungeon slot,
        }

        //Play "26- Spell Escape Tutorial"
        private bool CheckPlaySpellCondition()
        {
            var firstHero = this.gameboard.ActiveHero;
            // Players[0] must still hold SECOND_SPELL_PLAYED in its hand, and the second hero must
            // have left the dungeon slot.
            var enemy = this.gameboard.Players[0];

            return (this.gameboard.NumberOfTurns == 0) &&
                firstHero != null &&
                firstHero.CardNumber == this.SECOND_HERO_KILLED
                && enemy.SpellsInHand.FirstOrDefault((s) => s.CardNumber == this.SECOND_SPELL_PLAYED) != null
                && firstHero.InsideDungeonSlot == null;
        }

        //"27- Spell ability tutorial"
        private bool CheckSpellAbilityEffect()
        {
            var firstHero = this.gameboard.ActiveHero;

            // Compares exact health: a hero with InitialHealth 5 passes only at CurrentHealth 8.
            return this.gameboard.NumberOfTurns == 0
                && firstHero != null
                && firstHero.CardNumber == this.SECOND_HERO_KILLED
                && firstHero.InsideDungeonSlot == null
                && firstHero.CurrentHealth == firstHero.InitialHealth + 3;
        }

        //"InsideDungeonExtraInfo" -> isTutorialMode
        private bool CheckFirstSoulHero(Boss boss)
        {
            bool res = false;
            // True only for the HUMAN_PLAYER boss once FIRST_HERO_KILLED is among its soul heroes.
            if (!this.firstWound && boss.CardNumber == this.HUMAN_PLAYER && boss.SoulsHeroes.FirstOrDefault((h) => h.CardNumber == this.FIRST_HERO_KILLED) != null)
            {
                this.firstWound = true;
                res = true;
            }
            return res;
        }

        //"InsideDungeonExtraInfo" -> isTutorialMode
        private bool CheckFirstWoundHero(Boss boss)
        {
            bool res = false;
            // True only for the IA_PLAYER boss once SECOND_HERO_KILLED is among its wounded
            // heroes.
            if (!this.firstSoul && boss.CardNumber == this.IA_PLAYER && boss.WoundsHeroes.FirstOrDefault((h) => h.CardNumber == this.SECOND_HERO_KILLED) != null)
            {
                this.firstSoul = true;
                res = true;
            }
            return res;
        }

        private T GetPlayerHandCard<T>(string cardNumber) where T : ILogicCard
        {
            IEnumerable<T> allCards;
            // Any T other than Room reads SpellsInHand; the first card with the given number is
            // returned, or default when none matches.
            if (typeof(T) == typeof(Room))
            {
                allCards = this.PlayerBoss.RoomsInHand.Cast<T>();
            }
            else
            {
                allCards = this.PlayerBoss.SpellsInHand.Cast<T>();
            }
            return allCards.FirstOrDefault(card => card.CardNumber == cardNumber);
        }

        /// <summary>
        /// Create a task to show to the player the selectable discard cards
        /// </summary>
        /// <param name="options">List of cards to wipe</param>
        /// <param name="ammount">Number of cards to wipe</param>
        public override void ChooseCardsToDiscard(List<ILogicCard> options, int ammount, Action<List<LogicCardBase>> callback)
        {
            // Only Setup_a uses the tutorial selector; for ammount 2 the header reads "SELECT 2
            // CARDS TO DISCARD" with "2 CARDS" in gold. Other phases use the base behaviour.
            if (this.gameboard.CurrentGamePhase == GameBoard.GamePhases.Setup_a)
            {
                var headerText = ("SELECT " + CustomColors.GetRTFColorString(string.Format("{0} CARDS", ammount), CustomColors.GoldColor, false) + " TO DISCARD");

                this.middleCarousel.ShowHideComponent.ShowCardSelector(options, ammount, false, headerText, callback, CardSelectorType.Tutorial);
            }
            else
            {
                base.ChooseCardsToDiscard(options, ammount, callback);
            }
        }
    }
}
