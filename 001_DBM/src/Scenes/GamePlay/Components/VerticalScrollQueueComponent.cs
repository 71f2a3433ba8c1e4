/*
 * Shows a vertical, scrollable column of card entities (heroes waiting in town and items to
 * attach) inside a container child entity, and keeps that column in step with the GameBoard.
 * Refresh compares the cards shown with the board's HeroesInTownQueue and PendingToAttachItems.
 * Depending on the game phase, it then chains tasks that add or remove cards, move lured heroes to
 * dungeons, attach items and reorder. Scrolling is one shared state: the container's LocalY. Drags
 * move it directly, and while isInAnimation is set Update eases it each frame toward
 * animationFinalPosition. The Show*Task methods set that target and then wait until Update clears
 * isInAnimation, so they only finish while the component keeps updating.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using WaveEngine.Extensions;
using WaveEngine.Extensions.ITasks;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Common.Components;
using DBM.Factories;
using DBM.Common;
using DBM.Extensions;
using WaveEngine.Framework.Managers;
using DBM.Services;
using DBMGameModel.Logic;
using DBMGameModel.Logic.OnlineModels;
using DBM.Scenes.GamePlay.Entities;

namespace DBM.Scenes.GamePlay.Components
{
    /// <summary>
    /// Cards are laid out from the end of CardEntitiesList: the last entry sits at Y = 120, and
    /// each earlier one sits 230 below the next, plus 50 more below any hero that shows an attached
    /// item.
    /// </summary>
    public class VerticalScrollQueueComponent : Behavior, IHighLight
    {
        #region Fields

        private const int TOP_BOTTOM_MARGIN = 120;
        private const int MARGIN_BTW_CARDS = 230;
        /// <summary>
        /// Height of the visible strip; it sets the owner's touch rectangle height, and the scroll
        /// limits are computed against it.
        /// </summary>
        private const int VISIBLE_HEIGHT = 810;
        /// <summary>
        /// Local draw order given to each card this component creates for the column.
        /// </summary>
        private const float CARDS_LOCAL_DRAWORDER = -0.0000010f;
        /// <summary>
        /// Extra vertical space left for a hero whose item card is shown; TotalHeight,
        /// CreateShowAtIndexTask and CreateReorderTask all use it, so they stay consistent only
        /// through this one value.
        /// </summary>
        public static int MARGIN_ITEM_CARDS = 50;
        [RequiredComponent]
        private Transform2D ownerTransform2D;
        [RequiredComponent]
        private TouchGestures touchGestures;
        [RequiredComponent]
        private AlternativeTouchBehavior alternativeTapBehavior;

        private GameBoard gameboard;

        /// <summary>
        /// Child entity that parents the column's cards; scrolling moves only this entity's LocalY,
        /// not the cards themselves.
        /// </summary>
        private Entity containerPanel;
        private Transform2D containerPanelTransform2D;
        /// <summary>
        /// Target LocalY for the current eased scroll; Update reads it only while isInAnimation is
        /// true.
        /// </summary>
        private int animationFinalPosition;
        /// <summary>
        /// Set by the Show*Task actions and cleared by Update once the target is reached; drags are
        /// ignored while it is set, and waiting tasks poll it.
        /// </summary>
        private bool isInAnimation;
        /// <summary>
        /// True from a drag move until the next release; while true, Update skips the bounce-back
        /// so the list follows the finger.
        /// </summary>
        private bool isDragging;
        private AudioService audioService;
        private GamePlayBaseScene gamescene;
        #endregion

        #region Properties

        /// <summary>
        /// Logic cards in the same order as CardEntitiesList, copied into a new list on every read;
        /// IndexOf and CheckRefreshTown depend on that order.
        /// </summary>
        public IEnumerable<ILogicCard> LogicList
        {
            get
            {
                return this.CardEntitiesList.Select(c => c.Attributes.LogicCard).ToList();
            }
        }
        /// <summary>
        /// Height of the whole column as CreateReorderTask lays it out, counting every card entity,
        /// item cards included. Example: five cards with one hero holding an item give 4*230 +
        /// 2*120 + 50 = 1210, so the lowest scroll offset is 810 - 1210 = -400.
        /// </summary>
        private int TotalHeight
        {
            get
            {
                var itemsCardsBonus = this.LogicList.OfType<Hero>().Where(h => h.HasItem).Count();
                return (this.LogicList.Count() - 1) * MARGIN_BTW_CARDS + TOP_BOTTOM_MARGIN * 2 + (itemsCardsBonus * MARGIN_ITEM_CARDS);
            }
        }
        #endregion
        #region [Public Properties]

        public List<CardEntity> CardEntitiesList { get; private set; }

        /// <summary>
        /// Gates dragging and the bounce-back clamp; eased scrolling started by the Show*Task
        /// methods runs regardless of it.
        /// </summary>
        public bool IsUserInteractionActive { get; set; }

        /// <summary>
        /// Setting the board immediately runs Refresh, so the column is compared against the new
        /// board state.
        /// </summary>
        public GameBoard Gameboard
        {
            get { return this.gameboard; }
            set
            {
                this.gameboard = value;
                Refresh();
            }
        }

        #endregion

        #region Constructors
        public VerticalScrollQueueComponent()
        {
            this.CardEntitiesList = new List<CardEntity>();
        }
        #endregion

        #region Protected methods
        protected override void Initialize()
        {
            base.Initialize();
            // The guard keeps the container from being created a second time if Initialize runs
            // again.
            if (!this.isInitialized)
            {
                this.containerPanel = new Entity("Container").AddComponent(new Transform2D());
                this.containerPanelTransform2D = this.containerPanel.FindComponent<Transform2D>();
                this.Owner.AddChild(this.containerPanel);
                this.isInAnimation = false;
                // Looks up the gameplay scene in the current screen context;
                // CreateAssignHeroesTask and AssingItemsToHeroes rely on it.
                this.gamescene = WaveServices.ScreenContextManager.CurrentContext.FindScene<GamePlayBaseScene>();
            }
        }
        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            this.audioService = WaveServices.GetService<AudioService>();
            // The touch area is 183 wide, twice the 91.5 X at which new cards are created, so
            // cards are centred in it.
            this.ownerTransform2D.Rectangle = new RectangleF(0, 0, 183, VISIBLE_HEIGHT);
            // Both gesture sources feed the same handlers, so a drag from either one scrolls the
            // column; DeleteDependencies removes exactly these subscriptions.
            this.touchGestures.TouchReleased += this.TouchGestures_TouchReleased;
            this.touchGestures.TouchMoved += this.TouchGestures_TouchMoved;
            this.alternativeTapBehavior.TouchReleased += this.TouchGestures_TouchReleased;
            this.alternativeTapBehavior.TouchMoved += this.TouchGestures_TouchMoved;
        }

        protected override void DeleteDependencies()
        {
            base.DeleteDependencies();
            this.touchGestures.TouchReleased -= this.TouchGestures_TouchReleased;
            this.touchGestures.TouchMoved -= this.TouchGestures_TouchMoved;
            this.alternativeTapBehavior.TouchReleased -= this.TouchGestures_TouchReleased;
            this.alternativeTapBehavior.TouchMoved -= this.TouchGestures_TouchMoved;
        }

        /// <summary>
        /// A drag moves the container by the gesture's Y delta with no limit; the limits are
        /// applied afterwards in Update, once the touch is released.
        /// </summary>
        private void TouchGestures_TouchMoved(object sender, GestureEventArgs e)
        {
            if (this.IsUserInteractionActive && !this.isInAnimation)
            {
                var newPosition = this.containerPanelTransform2D.LocalY + e.GestureSample.DeltaTranslation.Y;
                this.containerPanelTransform2D.LocalY = newPosition;
                this.isDragging = true;
            }
        }

        private void TouchGestures_TouchReleased(object sender, GestureEventArgs e)
        {
            this.isDragging = false;
        }

        /// <summary>
        /// Runs every frame and is the only code that eases the container toward a target. Each
        /// call closes 20% of the remaining gap, so easing speed depends on frame rate: from 0
        /// toward -400 the position goes -80, -144, -195.2 and so on.
        /// </summary>
        protected override void Update(TimeSpan gameTime)
        {
            if (this.isInAnimation)
            {
                // Within 0.01 of the target, the value is snapped and the flag cleared, which
                // releases any task waiting on !isInAnimation.
                if (Math.Abs(this.containerPanelTransform2D.LocalY - animationFinalPosition) < 0.01f)
                {
                    this.containerPanelTransform2D.LocalY = this.animationFinalPosition;
                    this.isInAnimation = false;
                }
                this.containerPanelTransform2D.LocalY = MathHelper.Lerp(this.containerPanelTransform2D.LocalY, this.animationFinalPosition, 0.2f);
            }
            else if (this.IsUserInteractionActive)
            {
                // Bounce-back: after a release, a container pulled beyond either limit eases back
                // toward that limit by 20% per frame.
                if (!isDragging)
                {
                    // Lowest allowed offset is VISIBLE_HEIGHT minus TotalHeight, for example -400
                    // for the five-card column described at TotalHeight.
                    var minimumScroll = VISIBLE_HEIGHT - TotalHeight;
                    if (this.containerPanelTransform2D.LocalY > 0)
                    {
                        this.containerPanelTransform2D.LocalY = MathHelper.Lerp(this.containerPanelTransform2D.LocalY, 0, 0.2f);
                    }
                    else if (this.containerPanelTransform2D.LocalY < minimumScroll)
                    {
                        this.containerPanelTransform2D.LocalY = MathHelper.Lerp(this.containerPanelTransform2D.LocalY, minimumScroll, 0.2f);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Syncs town cards with the board. Cards whose CardNumber is no longer in
        /// HeroesInTownQueue are removed at once. The chain (show top, add new cards, add item
        /// cards, attach items to heroes, show bottom) is built only when at least one card must be
        /// added; otherwise the empty task is returned.
        /// </summary>
        private ITask UpdateItems()
        {
            ITask assignHTask = TaskFactory.CreateEmptyTask(this.Owner.Scene);
            //add new cards to list
            if (CheckRefreshTown())
            {
                // Deferred LINQ query, evaluated at Count() and again at the foreach, both after
                // the removal loop below, so cards removed there count as missing. Matching is by
                // CardNumber, not by reference.
                var cardsToAddToTown = this.gameboard.HeroesInTownQueue.Union<LogicCardBase>(this.gameboard.PendingToAttachItems).Where(card => !this.CardEntitiesList.Exists(existingCard => existingCard.Attributes.LogicCard.CardNumber == card.CardNumber));
                ITask equiptItemsTask = TaskFactory.CreateEmptyTask(this.Owner.Scene);
                // Iterates over a copy because entries are removed from CardEntitiesList inside
                // the loop.
                foreach (var cardEntity in this.CardEntitiesList.ToList())
                {
                    if (!this.gameboard.HeroesInTownQueue.ToList().Any(card => card.CardNumber == cardEntity.Attributes.LogicCard.CardNumber))
                    {
                        this.containerPanel.RemoveChild(cardEntity.Name);
                        this.CardEntitiesList.Remove(cardEntity);
                    }
                    else if (cardEntity is HeroCardEntity)
                    {
                        var heroEntity = cardEntity as HeroCardEntity;
                        var heroStatus = cardEntity.Attributes.LogicCard as Hero;
                        // When the board's item state for a kept hero differs from what its card
                        // shows, a card for the hero's ActiveItem is queued for adding.
                        if (heroStatus.HasItem != heroEntity.AttachItemToCardBehavior.HasITem)
                        {
                            equiptItemsTask = equiptItemsTask.ContinueWith(this.CreateAddToTownTask(heroStatus.ActiveItem));
                        }
                    }
                }

                // add cards in queue not added yet
                if (cardsToAddToTown.Count() > 0)
                {
                    var addNewCardsTask = TaskFactory.CreateEmptyTask(this.Owner.Scene);
                    foreach (var card in cardsToAddToTown)
                    {
                        addNewCardsTask = addNewCardsTask.ContinueWith(this.CreateAddToTownTask(card));
                        if (card is Hero)
                        {
                            var hero = card as Hero;
                            if (hero.HasItem)
                            {
                                equiptItemsTask = equiptItemsTask.ContinueWith(this.CreateAddToTownTask(hero.ActiveItem));
                            }
                        }
                    }

                    // Order matters: the column scrolls to the top where new cards appear, heroes
                    // are added before their item cards, then items are attached and the view
                    // scrolls to the bottom.
                    assignHTask = assignHTask
                        .ContinueWith(CreateShowTopTask())
                        .ContinueWith(addNewCardsTask)
                        .ContinueWith(equiptItemsTask)
                        .ContinueWith(AssingItemsToHeroes())
                        .ContinueWith(CreateShowBottomTask());
                }
            }

            return assignHTask;
        }

        /// <summary>
        /// Returns true when the displayed items or heroes, in list order, differ from the board's
        /// PendingToAttachItems or HeroesInTownQueue. SequenceEqual compares with default equality
        /// and by position, so a pure reordering also counts as a change.
        /// </summary>
        private bool CheckRefreshTown()
        {
            var items = this.LogicList.OfType<Item>();
            var heroes = this.LogicList.OfType<Hero>();

            return (!items.SequenceEqual(this.gameboard.PendingToAttachItems) || !heroes.SequenceEqual(this.gameboard.HeroesInTownQueue));
        }

        /// <summary>
        /// The card entity is built inside the task at (91.5, -110), above the top of the column,
        /// so the reorder that follows slides it down into place. Item cards have their touch
        /// gestures turned off.
        /// </summary>
        private ITask CreateAddToTownTask(LogicCardBase card, bool showItem = false)
        {
            return TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                var startpos = new Vector2(91.5f, -110f);
                var newCard = CardsFactory.CreateInGameCard(card, startpos, CustomLayers.SidePanelLayer, CARDS_LOCAL_DRAWORDER, 0.44f, true);
                if (card is Item)
                {
                    newCard.TouchGestures.IsActive = false;
                }
                return CreateAddToTownTask(newCard, showItem);
            });
        }

        /// <summary>
        /// Position of the card's logic object, compared by reference, in LogicList, which follows
        /// CardEntitiesList order. A card not in the list yields 0, the same as the first entry.
        /// </summary>
        private int IndexOf(CardEntity card)
        {
            int counter = 0;
            int index = 0;
            foreach (var c in this.LogicList)
            {
                if (c == card.Attributes.LogicCard)
                {
                    index = counter;
                    break;
                }
                counter++;
            }
            return index;
        }

        /// <summary>
        /// Works through every player in priority order that has heroes in its EntranceQueue. For
        /// each, it shows that player's dungeon, then moves each lured hero into the dungeon's
        /// HeroesQueueComponent. The bottom or top dungeon layer is used depending on whether the
        /// player is the bottom dungeon's boss.
        /// </summary>
        private ITask CreateAssignHeroesTask()
        {
            ITask mainTask = CreateShowTopTask();
            //update cards
            foreach (var player in gameboard.InGamePlayersPriorized)
            {
                if (player.EntranceQueue.Any())
                {
                    var destinationLayerType = player == this.gamescene.BottomDungeon.Boss
                        ? CustomLayers.DungeonBottomScissorLayer
                        : CustomLayers.DungeonTopScissorLayer;
                    var dungeon = gamescene.GetDungeon(player);

                    mainTask = mainTask.ContinueWith(() => this.gamescene.ShowDungeon(player));
                    List<HeroCardEntity> newHeroes = new List<HeroCardEntity>();
                    foreach (var luredHero in player.EntranceQueue)
                    {
                        // A hero already shown in town reuses its entity, keeps its current
                        // position and is removed from the column right away, while the tasks are
                        // still being built; otherwise a new card is created at the origin.
                        HeroCardEntity heroCard = this.CardEntitiesList.FirstOrDefault(h => h.Attributes.LogicCard == luredHero) as HeroCardEntity;
                        Vector2 lastPosition = Vector2.Zero;
                        if (heroCard == null)
                        {
                            heroCard = CardsFactory.CreateInGameCard(luredHero, lastPosition, destinationLayerType, 0.1f, 0.4f, luredHero.HasItem) as HeroCardEntity;
                        }
                        else
                        {
                            lastPosition = heroCard.Transform2D.Position;
                            this.DetachFromList(heroCard);
                        }
                        // Only Y is taken from the dungeon's first slot; X stays at the town
                        // position, or 0 for a new card.
                        lastPosition.Y = dungeon.Slots[0].Transform2D.Y;
                        // heroCard and lastPosition are declared inside the loop, so each chained
                        // lambda captures its own hero and position.
                        mainTask = mainTask.ContinueWith(() =>
                        {
                            heroCard.ChangeLayer(destinationLayerType);
                            heroCard.RecreateHearts(destinationLayerType);
                        }).ContinueWith(() => dungeon.HeroesQueueComponent.UpdateHeroes(heroCard, lastPosition));

                        newHeroes.Add(heroCard);
                    }
                }
            }
            return mainTask;
        }

        /// <summary>
        /// Scrolls so the card at index is in view. invertedIndex counts from the newest card,
        /// which sits at the top, and any of the three newest just scrolls to the top. Example:
        /// with six cards, index 1 gives invertedIndex 4 and a target of -(230*3) = -690, minus 50
        /// for each hero before index 1 that shows an item.
        /// </summary>
        private ITask CreateShowAtIndexTask(int index)
        {
            return TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                int invertedIndex = CardEntitiesList.Count - 1 - index;

                if (invertedIndex < 3)
                {
                    return CreateShowTopTask();
                }

                else
                {
                    ITask animateTask = TaskFactory.CreateActionTask(
                        Owner.Scene,
                        () =>
                        {
                            isInAnimation = true;

                            // Counts heroes showing an item among entries 0 to index-1 and adds
                            // their extra spacing to the offset.
                            var nbItemCardsVisibles = 0;
                            for (var i = 0; i < index; i++)
                            {
                                var cardEntity = CardEntitiesList[i] as HeroCardEntity;
                                if (cardEntity != null && cardEntity.AttachItemToCardBehavior.HasITem)
                                {
                                    nbItemCardsVisibles++;
                                }
                            }

                            this.animationFinalPosition = -(MARGIN_BTW_CARDS * (invertedIndex - 1)) - (MARGIN_ITEM_CARDS * nbItemCardsVisibles);
                        });

                    // Completes only after Update has eased the container to the target and
                    // cleared isInAnimation.
                    var finalWaiter = TaskFactory.AndWaitConditionActively(animateTask, () => !isInAnimation);
                    return finalWaiter;
                }
            });
        }

        /// <summary>
        /// Starts an eased scroll to offset 0, which puts the newest card at the top, and waits for
        /// Update to finish it.
        /// </summary>
        public ITask CreateShowTopTask()
        {
            ITask animateTask = TaskFactory.CreateActionTask(
                Owner.Scene,
                () =>
                {
                    isInAnimation = true;
                    animationFinalPosition = 0;
                });

            var finalWaiter = TaskFactory.AndWaitConditionActively(animateTask, () => !isInAnimation);
            return finalWaiter;
        }

        /// <summary>
        /// Scrolls to the lowest offset only when there are more than four cards; with four or
        /// fewer it scrolls to the top. The count and TotalHeight are read inside the task
        /// delegates, so they see cards added by earlier tasks in a chain.
        /// </summary>
        public ITask CreateShowBottomTask()
        {
            return TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                if (CardEntitiesList.Count > 4)
                {
                    ITask animateTask = TaskFactory.CreateActionTask(
                        Owner.Scene,
                        () =>
                        {
                            isInAnimation = true;
                            animationFinalPosition = VISIBLE_HEIGHT - TotalHeight;
                        });

                    var finalWaiter = TaskFactory.AndWaitConditionActively(animateTask, () => !isInAnimation);
                    return finalWaiter;
                }
                else
                {
                    return CreateShowTopTask();
                }
            });
        }

        /// <summary>
        /// Builds the task chain for the current phase, or returns an empty task when
        /// CheckRefreshTown finds no change. Beginning of turn only syncs town cards. Bait phase
        /// moves lured heroes to dungeons, then syncs, reorders and scrolls to the bottom. Any
        /// other phase adds heroes missing from the column, with their items shown.
        /// </summary>
        public ITask Refresh()
        {
            var mainTask = TaskFactory.CreateEmptyTask(this.Owner.Scene);
            if (CheckRefreshTown())
            {
                if (gameboard.CurrentGamePhase == GameBoard.GamePhases.BeginningOfTurn)
                {
                    mainTask = mainTask.ContinueWith(this.UpdateItems());
                }
                else if (gameboard.CurrentGamePhase == GameBoard.GamePhases.BaitPhase)
                {
                    mainTask = mainTask
                        .ContinueWith(() => this.CreateAssignHeroesTask())
                        .ContinueWith(() => this.UpdateItems())
                        .ContinueWith(() => this.CreateReorderTask())
                        .ContinueWith(() => this.CreateShowBottomTask());
                }
                else
                {
                    // figthing phase
                    foreach (var item in this.gameboard.HeroesInTownQueue)
                    {
                        // Matched by logic object reference here, unlike the CardNumber match in
                        // UpdateItems.
                        var cardOnTown = this.CardEntitiesList.FirstOrDefault(h =>
                            h.Attributes.LogicCard == item);
                        if (cardOnTown == null)
                        {
                            mainTask = mainTask.ContinueWith(CreateAddToTownTask(item, true));
                        }
                    }
                }
            }

            return mainTask;
        }

        public ITask AssingItemsToHeroes()
        {
            // The change check runs inside the task, after earlier steps of the chain. If town
            // still differs from the board, the draw emitter first extracts items from town and
            // then attaches items to town.
            return TaskFactory.CreateTask(this.gamescene, () =>
            {
                ITask initialTask = TaskFactory.CreateEmptyTask(this.gamescene);
                if (CheckRefreshTown())
                {
                    var drawEmitter = this.gamescene.CardDrawEmitter.DrawEmitterComponent;
                    initialTask = initialTask.ContinueWith(() => drawEmitter.ExtractItemsfromTown(this, gameboard)
                                                .ContinueWith(() => drawEmitter.AttachItemsToTown(this)));
                }
                return initialTask;
            });
        }

        /// <summary>
        /// Highlight a list of heroes
        /// </summary>
        /// <param name="cards"></param>
        /// <param name="borderStyle"></param>
        /// <returns>Dictionary of heroes that contains the entity associated.</returns>
        public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle)
        {
            // Matches shown cards to the requested ones by UniqueID, sets their border style and
            // maps each logic card to its entity; Dictionary.Add throws if two shown entities
            // share the same logic card object.
            Dictionary<LogicCardBase, Entity> dictionaryOfHeroes = new Dictionary<LogicCardBase, Entity>();
            foreach (var card in this.CardEntitiesList)
            {
                LogicCardBase heroLogic = card.Attributes.LogicCard as LogicCardBase;

                if (cards.Any(c => c.UniqueID == heroLogic.UniqueID))
                {
                    dictionaryOfHeroes.Add(heroLogic, card.Entity);
                    card.Attributes.BorderStyle = borderStyle;
                }
            }

            return dictionaryOfHeroes;
        }

        /// <summary>
        /// Clean the highlight if the highlight has the same style that the style.
        /// </summary>
        /// <param name="borderStyle"></param>
        public void CleanHighLightCards(BorderStyles? borderStyle)
        {
            // A null style clears every card's border; otherwise only borders equal to that style
            // are reset to None.
            foreach (var card in this.CardEntitiesList)
            {
                if (borderStyle == null || card.Attributes.BorderStyle == borderStyle)
                {
                    card.Attributes.BorderStyle = BorderStyles.None;
                }
            }
        }

        public ITask CreateAddToTownTask(CardEntity newCard, bool showItem = false)
        {
            // The entity joins the container and the end of CardEntitiesList at call time, not
            // when the returned task runs, so the reorder it returns places it at the top (Y =
            // 120).
            this.containerPanel.AddChild(newCard.Entity);
            this.CardEntitiesList.Add(newCard);

            if (newCard is HeroCardEntity && showItem)
            {
                (newCard as HeroCardEntity).AttachItemToCardBehavior.Refresh();
            }
            this.audioService.Play(Resources.Audio.Sfx.ui_shuffle_left, false);

            return CreateReorderTask();
        }

        public void DetachFromList(CardEntity card)
        {
            // Does nothing when the card is not in the list.
            if (this.CardEntitiesList.Contains(card))
            {
                this.CardEntitiesList.Remove(card);
                this.Owner.DetachChild(card.Name);
            }
        }

        /// <summary>
        /// Lays out every card from the last entry to the first. Y starts at 120 and grows by 230
        /// per card, plus 50 after a hero showing an item. Example: three cards with the middle one
        /// holding an item give Y 120, 350 and 630 for entries 2, 1 and 0. All moves start
        /// together, each lasts 0.5 s times the game speed setting, and the task ends when every
        /// move has finished.
        /// </summary>
        public ITask CreateReorderTask()
        {
            var result = new List<ITask>();

            int currentYPosition = TOP_BOTTOM_MARGIN;

            for (int i = this.CardEntitiesList.Count - 1; i >= 0; i--)
            {
                var card = this.CardEntitiesList[i];
                var animation = card.MovementBehavior.CreateYMovementTask(currentYPosition, TimeSpan.FromSeconds(0.5 * WaveEngine.Components.Catalog.GetItem<DBMGameProject.Storage.GameSettings>().GetSpeed()), true, new CubicEase());
                result.Add(animation);

                if (card is HeroCardEntity && (card as HeroCardEntity).AttachItemToCardBehavior.HasITem)
                {
                    currentYPosition += MARGIN_ITEM_CARDS;
                }

                currentYPosition += MARGIN_BTW_CARDS;
            }

            return TaskFactory.CreateParallelTasks(
                            this.Owner.Scene,
                            result).WaitAll();
        }

        /// <summary>
        /// Scrolls to a hero's position; a hero not in the column maps to index 0, the oldest
        /// entry.
        /// </summary>
        public ITask CreateShowAtIndexTask(HeroCardEntity heroCard)
        {
            return CreateShowAtIndexTask(IndexOf(heroCard));
        }
    }
}
