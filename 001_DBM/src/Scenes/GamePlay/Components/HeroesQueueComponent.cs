/*
 * Keeps a row of hero card entities as children of the owner entity, kept in step with the boss's
 * entrance queue, and builds chained ITask animations for heroes joining the row, entering the
 * dungeon and crossing it. UpdateHeroes appends a card and slides it into place. RefreshTask is
 * the per-phase entry point: depending on the phase and on whether the owning boss is the active
 * player, it shifts the row until the entrance-queue head is at the front, or moves the front hero
 * through the dungeon, then refreshes hearts and drops cards no longer queued. All methods share
 * itemList, whose index 0 is the front card, and the layout from GetRelativePositionAndScale.
 */
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Extensions;
using DBM.Scenes.GamePlay.Entities;
using DBM.Services.Log;
using DBM.Services.StopWatchService;
using DBMGameModel.Logic;
using static DBMGameModel.Logic.GameBoard;
using DBMGameProject.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
using WaveEngine.Materials;


namespace DBM.Scenes.GamePlay.Components
{
    public class HeroesQueueComponent : Component, IHighLight
    {
        private const float DRAWORDER_DEC = -0.1f;
        /// <summary>
        /// Horizontal gap between neighbouring cards; the card at index i sits i * 40 units left of
        /// the row origin.
        /// </summary>
        private const int MARGIN_BTW_CARDS = 40;

        [RequiredComponent]
        private Transform2D transform2D;

        /// <summary>
        /// Index 0 is the front card, the one next to enter or currently crossing; removals from
        /// the front go through ShiftAndRemoveFirstHero so the other cards animate forward.
        /// </summary>
        private List<HeroCardEntity> itemList;
        /// <summary>
        /// Last crossing animation chain; HeroCrossingDungeonUpdateTask reads its state to decide
        /// whether a new crossing may start.
        /// </summary>
        private ITask heroRefreshingTask;

        GamePlayBaseScene gameScene;

        /// <summary>
        /// Null when the row is empty.
        /// </summary>
        public HeroCardEntity TopHeroEntity
        {
            get
            {
                return this.itemList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Builds a new list on every read, so changes to it do not affect the row; entries are
        /// null for cards whose logic card is not a LogicCardBase.
        /// </summary>
        public List<LogicCardBase> Heroes
        {
            get
            {
                List<LogicCardBase> heroes = new List<LogicCardBase>();
                if (this.itemList != null)
                {
                    this.itemList.ForEach(x =>
                    heroes.Add(x.Attributes.LogicCard as LogicCardBase));
                }

                return heroes;
            }
        }

        /// <summary>
        /// Read by RefreshTask and the crossing logic, so it must be set before RefreshTask runs in
        /// adventure phases b or c.
        /// </summary>
        public Boss DungeonPlayerOwner { get; set; }


        public HeroesQueueComponent()
        {
            this.itemList = new List<HeroCardEntity>();
        }

        #region protected methods

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            // Every task factory call in this component is given this scene, so it is resolved
            // once here; it is null if the owner's scene is not a GamePlayBaseScene.
            this.gameScene = this.Owner.Scene as GamePlayBaseScene;
        }

        #endregion

        #region IHighLight

        /// <summary>
        /// Matches cards by UniqueID rather than by reference, sets the border on each match, and
        /// returns only the cards it changed, keyed by logic card, with their entities.
        /// </summary>
        public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle)
        {
            Dictionary<LogicCardBase, Entity> dModified = new Dictionary<LogicCardBase, Entity>();

            foreach (HeroCardEntity heroCardEntity in this.itemList)
            {
                LogicCardBase logicHero = heroCardEntity.Attributes.LogicCard as LogicCardBase;
                if (cards.Any((c) => c.UniqueID == logicHero.UniqueID))
                {
                    heroCardEntity.Attributes.BorderStyle = borderStyle;

                    dModified.Add(logicHero, heroCardEntity.Entity);
                }
            }

            return dModified;
        }

        /// <summary>
        /// A null style clears every card's border; a value clears only the cards currently showing
        /// that style, leaving other highlights in place.
        /// </summary>
        public void CleanHighLightCards(BorderStyles? borderStyle)
        {
            foreach (HeroCardEntity heroCardEntity in this.itemList)
            {
                if (!borderStyle.HasValue || (heroCardEntity.Attributes.BorderStyle == borderStyle.Value))
                {
                    heroCardEntity.Attributes.BorderStyle = BorderStyles.None;
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Phase b (hero enters) and phase c (hero crosses) animate only for the active player;
        /// every phase then refreshes hearts and prunes the row.
        /// </summary>
        public ITask RefreshTask(DungeonFrameEntity dungeonEntity, GamePhases gamePhase)
        {
            return TaskFactory.CreateTask(this.gameScene, () =>
            {
                ITask task = TaskFactory.CreateEmptyTask(this.gameScene);

                if (gamePhase == GamePhases.AdventurePhase_b && this.DungeonPlayerOwner.IsActivePlayer)
                {
                    task = TaskFactory.ContinueWith(task, this.HeroEntersDungeonUpdateTask(dungeonEntity));
                }
                else if (gamePhase == GamePhases.AdventurePhase_c && this.DungeonPlayerOwner.IsActivePlayer)
                {
                    task = TaskFactory.ContinueWith(task, this.HeroCrossingDungeonUpdateTask(dungeonEntity));
                }

                return TaskFactory
                .ContinueWith(task, () =>
                {
                    // Started with Run inside the action rather than chained, so the pruning step
                    // below is not ordered after the heart refreshes finish.
                    this.RefreshHeroesHealth().Run();
                })
                .ContinueWith(() =>
                {
                    Queue<Hero> enteredQueue = dungeonEntity.Boss.EntranceQueue;

                    HeroCardEntity heroCardEntity;
                    // The front card is skipped because it may be inside the dungeon and no longer
                    // in the entrance queue; ToList copies the rest so removing from itemList
                    // inside the loop does not alter the sequence being enumerated.
                    var nonFirstCardEntities = this.itemList.Skip(1).ToList();
                    foreach (HeroCardEntity item in nonFirstCardEntities)
                    {
                        ILogicCard logicHero = item.Attributes.LogicCard;
                        if (!enteredQueue.Contains(logicHero))
                        {
                            // The child is removed only when still attached, since a card may
                            // already have been detached.
                            if (this.Owner.FindChild(item.Name) != null)
                            {
                                this.Owner.RemoveChild(item.Name);
                            }
                            this.itemList.Remove(item);

                        }
                    }

                    // After pruning, the remaining front card refreshes its attached items.
                    heroCardEntity = this.itemList.FirstOrDefault();
                    if (heroCardEntity != null)
                    {
                        heroCardEntity.AttachItemToCardBehavior.Refresh();
                    }
                });
            });
        }

        /// <summary>
        /// Walks the row from the front and queues one ShiftAndRemoveFirstHero per live card ahead
        /// of the entrance-queue head. Example: row [A, B, C] with head C gives two shifts, then
        /// C's enter animations. The shifts only run later, so itemList and its indices do not
        /// change during this loop.
        /// </summary>
        private ITask HeroEntersDungeonUpdateTask(DungeonFrameEntity dungeonEntity)
        {
            ITask task = TaskFactory.CreateEmptyTask(this.gameScene);
            HeroCardEntity heroCardEntity = null;
            Hero hero = dungeonEntity.Boss.EntranceQueue.FirstOrDefault();

            for (int i = 0; i < this.itemList.Count; ++i)
            {
                heroCardEntity = this.itemList[i];

                if (!heroCardEntity.Entity.IsDisposed)
                {
                    if (heroCardEntity.Attributes.LogicCard as Hero == hero)
                    {
                        // The dungeon frame is assigned only once, so an earlier assignment is
                        // kept.
                        if (heroCardEntity.HeroCrossingBehavior.DungeonFrameEntity == null)
                        {
                            heroCardEntity.HeroCrossingBehavior.DungeonFrameEntity = dungeonEntity;
                        }
                        break;
                    }

                    // Cleared so that, if no card matches, the enter animations below are not
                    // chained for the last card visited.
                    heroCardEntity = null;
                    task = task.ContinueWith(this.ShiftAndRemoveFirstHero());
                }
            }

            // Disposed cards are skipped by the loop without clearing the variable, so it can
            // still hold one here; particles are only switched on for a live entity.
            if (heroCardEntity != null && !heroCardEntity.Entity.IsDisposed)
            {
                heroCardEntity.Attributes.EmitParticles = true;
            }

            if (heroCardEntity != null)
            {
                task = task
                    .ContinueWith(heroCardEntity.HeroCrossingBehavior.PrepareToEnterDungeon())
                    .ContinueWith(heroCardEntity.ShowHeroHeart())
                    .ContinueWith(this.CreateHeroDecrementAnimation(heroCardEntity, dungeonEntity));
            }

            return task;
        }

        /// <summary>
        /// The seeded empty task keeps the parallel set non-empty when the row is empty; WaitAny
        /// ends the group as soon as its first member completes.
        /// </summary>
        private ITask RefreshHeroesHealth()
        {
            return TaskFactory.CreateTask(this.gameScene, () =>
            {
                List<ITask> addHeartAnimations = new List<ITask>();
                addHeartAnimations.Add(TaskFactory.CreateEmptyTask(this.gameScene));

                this.itemList.ForEach(x => addHeartAnimations.Add(x.RefreshCardHeart()));

                return TaskFactory.CreateParallelTasks(this.gameScene, addHeartAnimations).WaitAny();
            });
        }

        /// <summary>
        /// Moves the front hero one step through the dungeon. A call made while the previous
        /// crossing chain is unfinished clears heroRefreshingTask and returns an empty task, so the
        /// call after it builds a fresh chain. A hidden front card (opacity 0) or an empty row
        /// stores a completed-style empty task.
        /// </summary>
        private ITask HeroCrossingDungeonUpdateTask(DungeonFrameEntity dungeonEntity)
        {
            HeroCardEntity heroCardEntity = this.itemList.FirstOrDefault();

            if ((this.heroRefreshingTask == null || this.heroRefreshingTask.TaskState == TaskState.Completed))
            {
                if (heroCardEntity != null && heroCardEntity.HeroCharacterTransform2D.Opacity != 0f)
                {
                    Hero logicHero = heroCardEntity.Attributes.LogicCard as Hero;
                    CardStackSlotComponent logicSlotComp = dungeonEntity.Slots.FirstOrDefault((s) => s.LogicSlot == logicHero.InsideDungeonSlot);

                    CommonStopWatchService stopWatchService = WaveServices.GetService<CommonStopWatchService>();
                    // A wound sends the hero to the boss and fades it while its heart fades in
                    // parallel, then plays the boss hit; this branch and the soul branch first pop
                    // the adventure phase timer.
                    if (DungeonPlayerOwner.ContainsWound(heroCardEntity.Attributes.LogicCard))
                    {
                        this.heroRefreshingTask = TaskFactory.CreateActionTask(this.gameScene, () =>
                        {
                            stopWatchService.PopTimer(TimerId.AdventurePhaseTimer);
                        })
                    .ContinueWith(heroCardEntity.HeroCrossingBehavior.MoveToBossAndFade())
                    .AndParallely(heroCardEntity.HeartFadeBehavior.CreateFadeOutTask())
                    .WaitAll()
                    .ContinueWith(dungeonEntity.CreateBossHitAnimationTask());
                    }
                    else if (DungeonPlayerOwner.ContainsSoul(heroCardEntity.Attributes.LogicCard))
                    {
                        this.heroRefreshingTask =
    TaskFactory.CreateActionTask(this.gameScene, () =>
                        {
                            stopWatchService.PopTimer(TimerId.AdventurePhaseTimer);
                        })
                        .ContinueWith(this.MoveHeroToNextSlot(dungeonEntity, heroCardEntity))
                        .ContinueWith(this.CreateHeroDecrementAnimation(heroCardEntity, dungeonEntity))
                        .ContinueWith(heroCardEntity.HeartFadeBehavior.CreateFadeOutTask())
                    .ContinueWith(heroCardEntity.HeroCrossingBehavior.JumpAndFade());
                    }
                    else
                    {
                        // A hero that is neither wound nor soul just advances to its slot and
                        // updates its heart.
                        this.heroRefreshingTask =
                            this.MoveHeroToNextSlot(dungeonEntity, heroCardEntity)
                             .ContinueWith(this.CreateHeroDecrementAnimation(heroCardEntity, dungeonEntity));
                    }
                }
                else
                {
                    this.heroRefreshingTask = TaskFactory.CreateEmptyTask(this.gameScene);
                }
            }
            else
            {
                this.heroRefreshingTask = null;
                return TaskFactory.CreateEmptyTask(this.gameScene);
            }

            return this.heroRefreshingTask;
        }

        /// <summary>
        /// Uses the hero's current dungeon slot, falling back to the slot it died in; with neither,
        /// the task does nothing, and with a slot that has no matching slot component only a log
        /// line is written.
        /// </summary>
        private ITask MoveHeroToNextSlot(DungeonFrameEntity dungeonEntity, HeroCardEntity hero)
        {
            return TaskFactory.CreateTask(this.gameScene, () =>
            {
                ITask task = TaskFactory.CreateEmptyTask(this.gameScene);

                Hero logicHero = hero.Attributes.LogicCard as Hero;
                DungeonSlot logicSlot = logicHero.InsideDungeonSlot ?? logicHero.DeadInSlot;
                if (logicSlot != null)
                {
                    CardStackSlotComponent slotEntity = dungeonEntity.Slots.FirstOrDefault(d => d.LogicSlot == logicSlot);
                    if (slotEntity != null)
                    {
                        task = task.ContinueWith(hero.HeroCrossingBehavior.MoveHeroToSlot(hero, slotEntity));
                    }
                    else
                    {
                        LogService.Instance.LogInfo(LogCategory.UI, "MoveHeroToNextSlot, slot:{0}, hero slot:null", logicSlot);
                    }
                }
                return task;
            });
        }

        /// <summary>
        /// The heart animation is played only when the dungeon is the visible top one or the bottom
        /// one, so dungeons not shown skip it.
        /// </summary>
        private ITask CreateHeroDecrementAnimation(HeroCardEntity hero, DungeonFrameEntity dungeonEntity)
        {
            return TaskFactory.CreateTask(this.gameScene, () =>
            {
                ITask task = TaskFactory.CreateEmptyTask(this.gameScene);
                if (dungeonEntity == this.gameScene.VisibleTopDungeon || dungeonEntity == this.gameScene.BottomDungeon)
                {
                    task = task.ContinueWith(hero.RefreshHeroHeart(this.gameScene.HeartEmitter));
                }

                return task;
            });
        }
        #endregion

        #region private methods


        /// <summary>
        /// Cards already in the row are ignored. The layout uses the count before Add, so the card
        /// takes the next free slot: with two cards present it goes to index 2, at (-80, 0)
        /// relative with scale 0.36.
        /// </summary>
        public ITask UpdateHeroes(HeroCardEntity heroCard, Vector2 fromPosition)
        {
            return TaskFactory.CreateTask(this.gameScene, () =>
            {
                ITask task = TaskFactory.CreateEmptyTask(this.gameScene);

                if (!this.itemList.Contains(heroCard))
                {
                    heroCard.DetachFromOwner();

                    int itemListCount = this.itemList.Count;

                    this.Owner.AddChild(heroCard.Entity);
                    // The card starts at the caller's position, now relative to this owner, and
                    // animates from there.
                    heroCard.Transform2D.Position = fromPosition;
                    heroCard.TouchGestures.IsActive = false;
                    // Each later card gets a slightly higher draw order: the first gets -1, the
                    // second -0.999.
                    heroCard.Transform2D.DrawOrder = -1f + itemListCount * 0.001f;

                    Tuple<Vector2, float> positionScaleTuple = this.GetRelativePositionAndScale(itemListCount, 0, 0);

                    this.itemList.Add(heroCard);

                    // The duration in seconds equals the speed setting, so movement and scaling
                    // share one game-speed-dependent time and run together.
                    float timeFactor = 1f * Catalog.GetItem<GameSettings>().GetSpeed();
                    task= task.ContinueWith(
                        heroCard.MovementBehavior.CreateMovementTask(positionScaleTuple.Item1, TimeSpan.FromSeconds(timeFactor), true, new CubicEase()),
                        heroCard.MovementBehavior.CreateScaleMovementTask(positionScaleTuple.Item2, TimeSpan.FromSeconds(timeFactor), new CubicEase())).WaitAll();
                }
                return task;
            });
        }

        /// <summary>
        /// Fades the front card out while moving every other card one slot forward in parallel,
        /// then drops the front card from the list and the owner. If the row is empty it returns an
        /// empty task.
        /// </summary>
        private ITask ShiftAndRemoveFirstHero()
        {
            return TaskFactory.CreateTask(this.gameScene, () =>
            {
                if (this.itemList.Count > 0)
                {
                    List<ITask> moveAnimations = new List<ITask>();
                    HeroCardEntity firstItem = this.itemList.First();
                    moveAnimations.Add(TaskFactory.CreateActionTask(this.gameScene, () =>
                    {
                        firstItem.Attributes.EmitParticles = false;
                    }));

                    moveAnimations.Add(firstItem.FadeBehavior.CreateFadeOutTask());


                    // Starts at 0 for the second card so each card targets the slot before its
                    // own: the card at index 2 moves to (-40, 0) at scale 0.36 and the one at
                    // index 1 to (0, 0) at scale 0.4.
                    int i = 0;
                    foreach (HeroCardEntity card in this.itemList.Skip(1))
                    {
                        Tuple<Vector2, float> positionScale = this.GetRelativePositionAndScale(i++, 0, 0);
                        moveAnimations.Add(TaskFactory.CreateActionTask(this.gameScene, () =>
                        {
                            // The scale behaviour's minimum is set to the card's new target scale
                            // before the animations run.
                            card.ScaleBehavior.MinScale = new Vector2(positionScale.Item2);
                        }));

                        moveAnimations.Add(card.MovementBehavior.CreateMovementTask(positionScale.Item1, TimeSpan.FromSeconds(0.5), true, new CubicEase()));
                        moveAnimations.Add(card.MovementBehavior.CreateScaleMovementTask(positionScale.Item2, TimeSpan.FromSeconds(0.5), new CubicEase()));
                    }

                    return TaskFactory.CreateParallelTasks(this.gameScene, moveAnimations).WaitAll().ContinueWith(() =>
                    {
                        // The count is checked again because the list may have changed while the
                        // animations ran.
                        if (this.itemList.Count > 0)
                        {
                            this.itemList.RemoveAt(0);
                        }
                        if (this.Owner.FindChild(firstItem.Name) != null)
                        {
                            this.Owner.RemoveChild(firstItem.Name);
                        }
                    });
                }

                return TaskFactory.CreateEmptyTask(this.gameScene);
            });
        }

        /// <summary>
        /// x = xOffset - indexOffset * 40 and y = yOffset; the front card is scaled 0.4 and all
        /// others 0.36. Example: index 3 with no offsets gives (-120, 0) and 0.36.
        /// </summary>
        private Tuple<Vector2, float> GetRelativePositionAndScale(int indexOffset, float xOffset = 0, float yOffset = 0)
        {
            Vector2 position = new Vector2(xOffset + (-indexOffset * HeroesQueueComponent.MARGIN_BTW_CARDS), yOffset + 0);

            float scale = indexOffset == 0 ? 0.4f : 0.36f;

            return new Tuple<Vector2, float>(position, scale);
        }

        /// <summary>
        /// Adds this owner's transform position, so with the owner at (500, 300) index 1 maps to
        /// (460, 300).
        /// </summary>
        public Tuple<Vector2, float> GetAbsolutePositionAndScale(int indexOffset)
        {
            return this.GetRelativePositionAndScale(indexOffset, this.transform2D.X, this.transform2D.Y);
        }

        #endregion
    }
}
