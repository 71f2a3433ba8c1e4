/*
 * Animates a boss's hand whenever its logic hand changes, and moves item cards between this
 * entity's card manager and a vertical scroll queue (the town). Refresh compares the per-boss
 * snapshot in lastHands with boss.AllCardsInHand to build a discard task for cards that left and a
 * draw task for cards that arrived. It runs them between an increment and a decrement of
 * refreshingCounter, so IsRefreshing reports that a refresh is in progress. Both paths lay cards
 * out with CalculateCenterPositionScaleAndDrawOrder and stagger them by 0.1 s each.
 * ExtractItemsfromTown records a town card's scale and position, which AttachItemsToTown later
 * uses as the return target for items that no hero holds.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TaskFactory = WaveEngine.Extensions.ITasks.TaskFactory;
    using Common.Entities;
    using DBM.Extensions;
    using DBMGameModel.Logic;
    using Extensions;
    using Factories;
    using static Resources.Audio;
    using WaveEngine.Common.Math;
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Animation;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Managers;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;
    using WaveEngine.Framework.Sound;
    using WaveEngine.Framework.UI;
    using Entities;
    using SceneBehaviors;
    using Services;
    using Common.Layers;
    /// <summary>
    /// A component to handle card drawing.
    /// </summary>
    public class DrawEmitterComponent :
        Component
    {
        /// <summary>
        /// Per-boss hand as of the last visible refresh; it is diffed against the live hand to find
        /// removed and new cards.
        /// </summary>
        private Dictionary<Boss, List<ILogicCard>> lastHands;

        private AudioService audioService;

        /// <summary>
        /// A counter rather than a flag, so overlapping refreshes nest: each one increments before
        /// its discards and decrements after its draws, and IsRefreshing stays true while any
        /// refresh is between those two points.
        /// </summary>
        private int refreshingCounter;

        /// <summary>
        /// Scale and local position of a town item card, written by ExtractItemsfromTown and read
        /// by AttachItemsToTown as the destination for items that go back to the town.
        /// </summary>
        private Vector2 townScale;
        private Vector2 townPosition;
        /// <summary>
        /// Spawn point for drawn cards: half a virtual width left of the origin, at mid height. The
        /// viewport values are read once, when the component is constructed.
        /// </summary>
        private readonly Vector2 DrawInitialPosition = new Vector2(WaveServices.ViewportManager.VirtualWidth * -0.5f, WaveServices.ViewportManager.VirtualHeight * 0.5f);
        private readonly Vector2 DrawFinalPosition = new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, WaveServices.ViewportManager.VirtualHeight * 1.25f);

        /// <summary>
        /// Gets a value indicating whether this instance is refreshing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is refreshing; otherwise, <c>false</c>.
        /// </value>
        public bool IsRefreshing
        {
            get
            {
                return this.refreshingCounter > 0;
            }
        }

        /// <summary>
        /// While true, MoveCardToPosition holds each drawn card after its slide and does not attach
        /// it to the hand until the flag clears.
        /// </summary>
        public bool IsPausedOnDraw;

        /// <summary>
        /// Scene every task here is bound to; it is null until ResolveDependencies runs.
        /// </summary>
        private Scene scene;

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawEmitterComponent"/> class.
        /// </summary>
        public DrawEmitterComponent()
        {
            this.lastHands = new Dictionary<Boss, List<ILogicCard>>();
            this.audioService = WaveServices.GetService<AudioService>();
        }

      
        /// <summary>
        /// Card manager on this same entity; only the town item methods use it, while hand
        /// refreshes use the hand entity's own manager.
        /// </summary>
        [RequiredComponent]
        protected CardManagerComponent cardManagerComponent;

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            this.scene = Owner.Scene;
        }

        /// <summary>
        /// Creates the discard removed cards task.
        /// </summary>
        /// <param name="boss">The boss.</param>
        /// <param name="handEntity">The hand entity.</param>
        /// <returns>
        /// As ITask to discard the cards.
        /// </returns>
        private ITask CreateDiscardRemovedCardsTask(Boss boss, HandEntity handEntity)
        {
            // Cards in the old snapshot that are gone from the live hand. Example: old {A,B,C},
            // live {B,C,D} gives removed {A}.
            List<ILogicCard> removedCards = this.lastHands[boss].Except(boss.AllCardsInHand).ToList();
            if (removedCards.Count == 0)
            {
                // An empty task keeps the chain in Refresh valid when nothing left the hand.
                return TaskFactory.CreateEmptyTask(this.scene);
            }
            else
            {
                List<ITask> tasks = new List<ITask>();
                float delayDiscard = 0.0f;
                BossCardManagerComponent cardManager = handEntity.CardManagerComponent;
                IEnumerable<CardEntity> currentHandCards = handEntity.CardManagerComponent.Cards;
                // Maps each removed logic card to its visual entity in the hand and drops any with
                // no entity, so this list can be shorter than removedCards.
                List<CardEntity> discardedCards = removedCards.Select(
                    rc => currentHandCards.FirstOrDefault(c => c.Attributes.LogicCard == rc)).Where(rc => rc != null).ToList();
                int j = 0;
                foreach (var discardedCard in discardedCards)
                {
                    float scale, middlePosition, drawOrder;
                    // The layout uses discardedCards.Count, so dropped cards leave no gaps in the
                    // spacing.
                    this.CalculateCenterPositionScaleAndDrawOrder(discardedCards.Count, j++, out scale, out middlePosition, out drawOrder);

                    tasks.Add(this.CreateSingleCardDiscardTask(discardedCard, middlePosition, scale, drawOrder, delayDiscard, cardManager));
                    // Each later card waits another 0.1 s in the centre, so cards leave for the
                    // pile one after another.
                    delayDiscard += 0.1f;
                }

                // WaitAll makes the returned task finish only when the last discard animation has
                // ended.
                return TaskFactory.CreateParallelTasks(this.scene, tasks).WaitAll();
            }
        }

        /// <summary>
        /// Creates the drag new cards task.
        /// </summary>
        /// <param name="boss">The boss.</param>
        /// <param name="handEntity">The hand entity.</param>
        /// <returns>
        /// As ITask to draw the cards.
        /// </returns>
        private ITask CreateDragNewCardsTask(Boss boss, HandEntity handEntity)
        {
            List<ILogicCard> oldHand = (List<ILogicCard>)this.lastHands[boss];
            IEnumerable<LogicCardBase> editableCards = handEntity.CardManagerComponent.LogicCards;
            // New cards are in the live hand but neither shown by the hand's manager nor in the
            // old snapshot. Example: old {A,B}, manager shows {B}, live {B,C} gives new {C}.
            IEnumerable<ILogicCard> newCards = boss.AllCardsInHand.Except(editableCards).Except(oldHand);
            // Returning cards were in the snapshot and are still in the live hand, but the manager
            // no longer shows them. With the example above, {A} minus {B} intersected with {B,C}
            // is empty.
            IEnumerable<ILogicCard> comingBackCards = oldHand.Except(editableCards).Intersect(boss.AllCardsInHand);
            BuildRoomHandSceneBehavior handBehavior = (this.Owner.Scene as BaseScene).FindSceneBehavior<BuildRoomHandSceneBehavior>();

            int index = 0;
            float delayDraw = 0.0f;
            // Each returning card that has a pending build entry is cleared from that state and
            // reserves one layout slot and 0.1 s of delay ahead of the new cards. This runs
            // immediately, not inside a task, and no draw animation is made for returning cards.
            foreach (var comingBackCard in comingBackCards)
            {
                CardEntity card = handBehavior.RoomPendingToBuild(comingBackCard);
                if (card != null)
                {
                    handBehavior.CleanPendingCardsToBuildByBossHand(boss, card);
                    delayDraw += 0.1f;
                    index++;
                }
            }

            List<ITask> tasks = new List<ITask>();
            // Slots are counted over returning plus new cards, and new cards take the indices
            // after the returning ones. Example: 1 returning and 2 new gives count 3, with the new
            // cards at indices 1 and 2.
            int count = newCards.Count() + index;
            foreach (var newCard in newCards)
            {
                float scale, middlePosition, drawOrder;
                this.CalculateCenterPositionScaleAndDrawOrder(count, index, out scale, out middlePosition, out drawOrder);

                tasks.Add(this.CreateSingleCardDrawTask(newCard, middlePosition, scale, drawOrder, delayDraw, handEntity.CardManagerComponent));
                delayDraw += 0.1f;
                index++;
            }

            return TaskFactory.CreateParallelTasks(this.scene, tasks).WaitAll();
        }

        /// <summary>
        /// Calculates the center position, scale and the draw order.
        /// </summary>
        /// <param name="elementsCount">The elements count.</param>
        /// <param name="elementIndex">Index of the element.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="middlePosition">The middle position x.</param>
        /// <param name="drawOrder">The draw order.</param>
        private void CalculateCenterPositionScaleAndDrawOrder(int elementsCount, int elementIndex, out float scale, out float middlePosition, out float drawOrder)
        {
            // Cards shrink as the row grows: the lerp from 0.37 to 1 is driven by 1/count. 1 card
            // gives 1.0, 2 give 0.685 and 4 give 0.5275. Callers only call this inside loops over
            // at least one element, so count is at least 1.
            scale = MathHelper.Lerp(0.37f, 1, 1.0f / elementsCount);
            // Spaces cards evenly and keeps them off both edges: index i of n gets (i+1)/(n+1).
            // For n = 3 that gives 0.25, 0.5 and 0.75.
            float relativeDivision = (1.0f / (elementsCount + 1)) * (elementIndex + 1);
            // Maps that fraction onto x between the left edge plus 160 and the right edge minus
            // 190.
            middlePosition = MathHelper.Lerp(WaveServices.ViewportManager.LimitedLeftEdge() + 160f, WaveServices.ViewportManager.LimitedRightEdge() - 190f, relativeDivision);
            // Later indices get a draw order closer to -3, so the order follows the left-to-right
            // position.
            drawOrder = MathHelper.Lerp(-4.0f, -3.0f, relativeDivision);
        }

        /// <summary>
        /// Creates the single card discard task.
        /// </summary>
        /// <param name="toRemoveCardEntity">The card entity.</param>
        /// <param name="middlePosition">The middle position.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="drawOrder">The draw order.</param>
        /// <param name="delay">The delay.</param>
        /// <param name="cardManager">The card manager.</param>
        /// <returns>As ITask</returns>
        private ITask CreateSingleCardDiscardTask(CardEntity toRemoveCardEntity, float middlePosition, float scale, float drawOrder, float delay, CardManagerComponent cardManager)
        {
            // The setup runs when the task starts, not when it is built, so reparenting happens in
            // sequence after earlier steps.
            return TaskFactory.CreateTask(this.scene, () =>
            {
                // Cancels movements already queued on the card so they do not compete with the
                // discard animation.
                toRemoveCardEntity.Entity.FindComponent<CardMoveBehavior>(true).CancelPendingMovements();
                toRemoveCardEntity.Attributes.EmitParticles = true;
                toRemoveCardEntity.Attributes.IsCardEnabled = true;
                // Moves the entity from the hand's manager onto this owner; DiscardCardTask later
                // removes it from Owner.
                cardManager.ReatachTo(toRemoveCardEntity, this.Owner);

                // 1. Move to the center and wait 2 seconds
                float waitTime = 2;
                TimeSpan movingTime = TimeSpan.FromSeconds(0.5);
                var viewport = WaveServices.ViewportManager;
                float discardPilePositionX;
                // Item cards go to a pile 300 units past the right edge and other cards to the
                // left edge. Both x values are then shifted right by 5 % of the width and placed
                // at 90 % of the height.
                if (toRemoveCardEntity.Attributes.LogicCard is Item)
                {
                    discardPilePositionX = viewport.LimitedRightEdge() + 300;
                }
                else
                {
                    discardPilePositionX = viewport.LimitedLeftEdge();
                }
                Vector2 destinationPosition = new Vector2(middlePosition, viewport.VirtualHeight * 0.5f);
                Vector2 discardPilePosition = new Vector2(discardPilePositionX + viewport.VirtualWidth * 0.05f, viewport.VirtualHeight * 0.9f);

                return this.DiscardCardTask(toRemoveCardEntity, scale, drawOrder, delay, waitTime, movingTime, destinationPosition, discardPilePosition);
            });
        }

        /// <summary>
        /// Creates the single card draw task.
        /// </summary>
        /// <param name="cardToDraw">The card to draw.</param>
        /// <param name="middlePosition">The middle position.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="drawOrder">The draw order.</param>
        /// <param name="delay">
        /// The delay.</param>
        /// <param name="handEntity">The hand entity.</param>
        /// <returns>As ITask</returns>
        private ITask CreateSingleCardDrawTask(ILogicCard cardToDraw, float middlePosition, float scale, float drawOrder, float delay, CardManagerComponent handEntity)
        {
            return TaskFactory.CreateTask(this.scene, () =>
            {
                // The card is created at the spawn point on the top cards layer, already at its
                // final draw order and scale, and is then turned face down.
                CardEntity newCardEntity = CardsFactory.CreateInGameCard(
                        cardToDraw, this.DrawInitialPosition, CustomLayers.TopCardsLayer, drawOrder, scale);
                newCardEntity.FlipBehavior.IsFaceUp = false;
                newCardEntity.Attributes.EmitParticles = true;

                return this.AddCardTask(middlePosition, delay, handEntity, newCardEntity);
            });
        }

        /// <summary>
        /// Refreshes the hand.
        /// </summary>
        /// <returns>As Task</returns>
        public ITask Refresh(Boss boss, HandEntity hand)
        { 
            return TaskFactory.CreateTask(this.scene, () =>
            {
                // Only a visible hand that shows this boss is animated. Otherwise lastHands is
                // left as it is, so the next visible refresh diffs against the older snapshot and
                // animates every change made since then.
                if (hand.HandVisibilityBehavior.IsVisible && hand.CardManagerComponent.SelectedBoss == boss)
                {
                    // On a boss's first refresh the snapshot is empty, so every live card counts
                    // as new.
                    if (!this.lastHands.ContainsKey(boss))
                    {
                        this.lastHands.Add(boss, new List<ILogicCard>());
                    }

                    // Both sub-tasks compute their card lists now, while building, so they must be
                    // created before the snapshot is replaced on the next line.
                    ITask discardTask = this.CreateDiscardRemovedCardsTask(boss, hand);
                    ITask drawTask = this.CreateDragNewCardsTask(boss, hand);

                    this.lastHands[boss] = boss.AllCardsInHand;

                    // Order: count up, run all discards, then all draws, then count down, so new
                    // cards never start moving while old ones are still leaving.
                    return TaskFactory.CreateActionTask(this.scene, () => this.refreshingCounter++)
                                      .ContinueWith(discardTask)
                                      .ContinueWith(drawTask)
                                      .ContinueWith(() => this.refreshingCounter--);
                }
                else
                {
                    return TaskFactory.CreateEmptyTask(this.scene);
                }
            });
        }

        /// <summary>
        /// Creates a card discard animation.
        /// </summary>
        /// <param name="toRemoveCardEntity">Card entity.</param>
        /// <param name="scale">Scale.</param>
        /// <param name="drawOrder">Draw order.</param>
        /// <param name="delay">Delay.</param>
        /// <param name="emitTime">EMit time.</param>
        /// <param name="movingTime">Moving time.</param>
        /// <param name="destinationPosition">Destination position.</param>
        /// <param name="discardPilePosition">Discard pile position.</param>
        /// <returns>As ITask.</returns>
        public ITask DiscardCardTask(CardEntity toRemoveCardEntity, float scale, float drawOrder, float delay, float emitTime, TimeSpan movingTime, Vector2 destinationPosition, Vector2 discardPilePosition)
        {
            // In the first phase the card rotates upright, scales to its layout size and eases to
            // the centre in parallel. It then takes its draw order, waits emitTime plus the
            // stagger, flips face down, and then rotates 90°, shrinks to 0.375 and eases to the
            // pile in parallel. Last, particles stop, the card fades out and it is removed from
            // Owner by name.
            return TaskFactory.CreateParallelTasks(
                                     this.scene,
                                     toRemoveCardEntity.MovementBehavior.CreateRotationMovementTask(0, movingTime),
                                     toRemoveCardEntity.MovementBehavior.CreateScaleMovementTask(scale, movingTime),
                                     toRemoveCardEntity.MovementBehavior.CreateMovementTask(destinationPosition, movingTime, false, new CubicEase())).WaitAll()
                               .ContinueWith(() => { toRemoveCardEntity.Transform2D.LocalDrawOrder = drawOrder; })
                               .Delay(TimeSpan.FromSeconds(emitTime + delay))
                               .ContinueWith(toRemoveCardEntity.FlipBehavior.CreateFaceDownTask())
                               .ContinueWith(
                                     toRemoveCardEntity.MovementBehavior.CreateRotationMovementTask((float)Math.PI / 2.0f, movingTime),
                                     toRemoveCardEntity.MovementBehavior.CreateScaleMovementTask(0.375f, movingTime),
                                     toRemoveCardEntity.MovementBehavior.CreateMovementTask(discardPilePosition, movingTime, false, new CubicEase())).WaitAll()
                               .ContinueWith(() => { toRemoveCardEntity.Attributes.EmitParticles = false; })
                               .ContinueWith(() => toRemoveCardEntity.FadeBehavior.CreateFadeOutTask())
                               .ContinueWith(() => this.Owner.RemoveChild(toRemoveCardEntity.Name));
        }

        /// <summary>
        /// Add new card to the hand.
        /// </summary>
        /// <param name="middlePosition">Middle position.</param>
        /// <param name="delay">Delay.</param>
        /// <param name="cardManager">Card manager.</param>
        /// <param name="drawedCard">As ITask.</param>
        /// <returns>As ITask.</returns>
        public ITask AddCardTask(float middlePosition, float delay, CardManagerComponent cardManager, CardEntity drawedCard)
        {
            // Adds the card to the scene under this owner before any movement runs.
            this.Owner.AddChild(drawedCard.Entity);
            return this.MoveCardToPosition(middlePosition, delay, cardManager, drawedCard);
        }

        private ITask MoveCardToPosition(float middlePosition, float delay, CardManagerComponent cardManager, CardEntity drawedCard)
        {
            float waitTime = 2;
            float dragTime = 0.5f;

            // Only x is animated, so the card keeps its spawn y (half the virtual height), which
            // is the same y that discards use for the centre row. The slide and face-up flip are
            // paired with a wait of 2 s plus the stagger. The card is attached to the manager,
            // with a slide sound, only once IsPausedOnDraw is false.
            return TaskFactory.Delay(
                                drawedCard.MovementBehavior.CreateXMovementTask(middlePosition, TimeSpan.FromSeconds(dragTime), false, new CubicEase())
                                .ContinueWith(drawedCard.FlipBehavior.CreateFaceUpTask()),
                                TimeSpan.FromSeconds(waitTime + delay))
                              .AndWaitConditionActively(() => !this.IsPausedOnDraw)
                              .ContinueWith(() =>
                              {
                                  this.audioService.Play(Sfx.ui_card_slide_general, false);
                                  cardManager.Attach(drawedCard);
                              });
        }
        
        public ITask AttachItemsToTown(VerticalScrollQueueComponent verticalScroll)
        {
            // Starts from an empty task and appends steps per card, so cards are handled one after
            // another, not in parallel.
            ITask taskResult = TaskFactory.CreateEmptyTask(scene);
            foreach (var card in cardManagerComponent.Cards)
            {
                Item item = card.Attributes.LogicCard as Item;
                // Looks for a hero in the town whose active item is this card.
                HeroCardEntity heroCard = verticalScroll.CardEntitiesList.FirstOrDefault(c => c.Attributes.LogicCard is Hero && (c.Attributes.LogicCard as Hero).HasItem && (c.Attributes.LogicCard as Hero).ActiveItem == item) as HeroCardEntity;
                if (heroCard != null)
                {
                    // If a hero holds the item, the queue scrolls to that hero, the card leaves
                    // this manager and is attached to the hero, and the queue reorders.
                    taskResult = taskResult
                    .ContinueWith(() => verticalScroll.CreateShowAtIndexTask(heroCard))
                    .ContinueWith(() => cardManagerComponent.Detach(card))
                    .ContinueWith(() => heroCard.AttachItemToCardBehavior.Refresh(card))
                    .ContinueWith(() => verticalScroll.CreateReorderTask());
                }
                else
                {
                    // If no hero holds it, the queue scrolls to the top and the card is added to
                    // the town. It then moves to the saved town x and scale over 0.4 s in
                    // parallel.
                    taskResult = taskResult
                   .ContinueWith(() => verticalScroll.CreateShowTopTask())
                   .ContinueWith(() => cardManagerComponent.Detach(card))
                   .ContinueWith(() => verticalScroll.CreateAddToTownTask(card))
                   .ContinueWith(
                        () => card.MovementBehavior.CreateXMovementTask(townPosition.X, TimeSpan.FromSeconds(.4f), true, null),
                        () => card.MovementBehavior.CreateScaleMovementTask(townScale.X, TimeSpan.FromSeconds(.4f))).WaitAll();
                }
            }
            return taskResult;
        }

        public ITask ExtractItemsfromTown(VerticalScrollQueueComponent verticalScroll, GameBoard gameBoard)
        {
            List<ITask> movementsTask = new List<ITask>();
            ITask taskResult = TaskFactory.CreateEmptyTask(this.scene);
            // Items pending attachment stay in the town and are not extracted.
            var pedingItems = gameBoard.PendingToAttachItems;
            // A lazy query, so Any, the loop and Count each evaluate it again.
            var townItems = verticalScroll.LogicList.OfType<Item>().Where(i => !pedingItems.Contains(i));
            if (townItems.Any())
            {
                
                taskResult = taskResult.ContinueWith(() => verticalScroll.CreateShowTopTask());
                int index = 0;
                foreach (var item in townItems)
                {
                    var card = verticalScroll.CardEntitiesList.FirstOrDefault(i => (i.Attributes.LogicCard as Item) == item);
                    // Overwritten on each pass, so the values from the last extracted card are the
                    // ones kept.
                    townScale = card.Transform2D.Scale;
                    townPosition = card.Transform2D.LocalPosition;
                    // The card leaves the scroll list and joins this manager now, at build time,
                    // while its movement only runs later in the chain.
                    verticalScroll.DetachFromList(card);
                    this.cardManagerComponent.Attach(card);
                    float scale, middlePosition, drawOrder;
                    this.CalculateCenterPositionScaleAndDrawOrder(townItems.Count(), index++, out scale, out middlePosition, out drawOrder);
                    // Each card eases to its layout x at y 600 and to its layout scale over 0.5 s;
                    // all these movements run in parallel.
                    movementsTask.Add(card.MovementBehavior.CreateMovementTask(new Vector2(middlePosition,600), TimeSpan.FromSeconds(.5f), false, new CubicEase()));
                    movementsTask.Add(card.MovementBehavior.CreateScaleMovementTask(scale, TimeSpan.FromSeconds(.5f), new CubicEase()));
                }
                // The order is scroll to top, all movements, scroll to bottom, then reorder.
                taskResult = taskResult
                    .ContinueWith(movementsTask).WaitAll()
                    .ContinueWith(() => verticalScroll.CreateShowBottomTask())
                    .ContinueWith(() => verticalScroll.CreateReorderTask());
            }
            return taskResult;
        }

    }
}
