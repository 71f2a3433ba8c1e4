/*
 * Lifts the card under the finger out of the hand once the first touch moves above a line near the
 * top of the owner's rectangle, then drops it again when the finger goes back below that line,
 * when the touch ends, or when the shared stopwatch fires. CardHoverBehavior supplies the hovered
 * card, CardManagerComponent re-parents it and later attaches it back, and the card's own
 * CardMoveBehavior has its pending animation cancelled. draggedCard is the shared state: it is
 * non-null while a card is held, and OnCardDropped clears it. Subscribers to CardDropped decide
 * whether a dropped card returns to the hand or stays out. OnHandInteractionChanged reports when
 * hovering starts and when the hand is released with nothing hovered.
 */
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Services;
using DBM.Services.StopWatchService;
using DBMGameModel.Logic;
using System;
using System.Linq;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class CardExtractBehavior : Behavior, IDisposable
    {
        //Events
        public event EventHandler<CardEntity> InvalidCardPlayed;
        public event EventHandler<CardEntity> CardExtracted;
        public event EventHandler<CardDroppedEventArgs> CardDropped;
        public event EventHandler<bool> OnHandInteractionChanged;

        //Properties
        public ILogicCard ForcedToExtractCard;
        public bool IsLocked;

        //Members
        [RequiredComponent(false)] private Transform2D transform2D;
        [RequiredComponent] private CardHoverBehavior cardHoverBehavior;
        [RequiredComponent(false)] private CardManagerComponent cardManagerComponent;
        [RequiredComponent] private CardPositionComponent cardPositionComponent;
        private CommonStopWatchService stopWatchService;

        private bool isInvalidDraggedCard;
        private float upperLimit;
        private CardMoveBehavior cardMoveBehavior;
        private CardEntity draggedCard;
        private bool isHandInteractionActive;
        public GamePlayBaseScene scene;

        protected override void Initialize()
        {
            base.Initialize();
            if (!this.isInitialized)
            {
                // The extraction line is half the rectangle height above Position, then 50 units
                // back down: with Position.Y 900 and height 400 it is 900 - 200 + 50 = 750, so
                // only touches with Y below 750 extract a card.
                this.upperLimit = (this.transform2D.Position - new Vector2(0, this.transform2D.Rectangle.Height / 2.0f)).Y + 50;
                this.stopWatchService = WaveServices.GetService<CommonStopWatchService>();
                // Subscribed only on the first initialization, and removed again in Dispose.
                this.stopWatchService.Elapsed += StopWatchService_Elapsed;
            }

            // Resolved on every Initialize. While the owner's scene is not a GamePlayBaseScene,
            // ExtractCard does nothing.
            scene = this.Owner.Scene as GamePlayBaseScene;
        }

        /// <summary>
        /// When the timer elapses mid-drag, the card is dropped as if released over the hand, so it
        /// is attached back.
        /// </summary>
        private void StopWatchService_Elapsed(object sender, TimerId e)
        {
            if (this.draggedCard != null)
            {
                this.OnCardDropped(this.draggedCard, true);
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // The first frame with a hovered card switches hand interaction on and notifies
            // listeners once.
            if (!this.isHandInteractionActive && this.cardHoverBehavior.SelectedCard != null)
            {
                this.isHandInteractionActive = true;
                this.RaiseOnHandInteractionChanged();
            }

            if (WaveServices.Input.TouchPanelState.Count > 0)
            {
                var position = WaveServices.Input.TouchPanelState.First().Position;
                // Converts the touch into viewport coordinates so it can be compared with
                // upperLimit.
                WaveServices.ViewportManager.RecoverPosition(ref position);

                if (position.Y < this.upperLimit)
                {
                    // Runs on every frame the touch stays above the line, but it returns early
                    // once draggedCard is set.
                    this.ExtractCard();
                }
                else
                {
                    if (this.draggedCard != null)
                    {
                        // Dragging back below the line cancels the drag and returns the card to
                        // the hand.
                        this.OnCardDropped(this.draggedCard, true);
                    }
                }
            }
            else
            {
                if (this.draggedCard != null)
                {
                    // Releasing while still above the line drops with droppedIntoHand false, which
                    // lets CardDropped handlers take the card.
                    this.OnCardDropped(this.draggedCard, false);
                }
                else if (this.isHandInteractionActive && this.cardHoverBehavior.SelectedCard == null)
                {
                    // Hand interaction ends only when nothing is being dragged and nothing is
                    // hovered, so a drop and the end of interaction never happen on the same
                    // frame.
                    this.isHandInteractionActive = false;
                    this.RaiseOnHandInteractionChanged();
                }
            }
        }

        /// <summary>
        /// Removes the resume-dragging handler that OnCardDropped may have attached to a card kept
        /// out of the hand.
        /// </summary>
        public void CleanCardDependencies(CardEntity card)
        {
            card.TouchGestures.TouchPressed -= CardEntity_TouchPressed;
        }

        private void ExtractCard()
        {
            if ((this.draggedCard == null) && (this.scene != null))
            {
                if (scene.IsUserInteractionActive || scene.gameboard.IsSpellBattleActive)
                {
                    var card = this.cardHoverBehavior.SelectedCard;
                    if (card != null)
                    {
                        // The card is invalid when the behavior is locked, or when a forced card
                        // is set and this is a different card. With ForcedToExtractCard null and
                        // IsLocked false, every card is valid.
                        this.isInvalidDraggedCard = (this.IsLocked || ((this.ForcedToExtractCard != null) && (this.ForcedToExtractCard != card.Attributes.LogicCard)));

                        // A valid card that is disabled is ignored, and draggedCard stays null, so
                        // the next frame above the line tries again.
                        if (card.Attributes.IsCardEnabled && !this.isInvalidDraggedCard)
                        {
                            this.draggedCard = this.cardHoverBehavior.SelectedCard;
                            this.draggedCard.ChangeLayer(CustomLayers.TopCardsLayer);

                            // Takes the card out of the hand's layout so it can follow the finger,
                            // and resets its pending scale and rotation animation to the normal
                            // upright pose.
                            this.cardManagerComponent.ReatachTo(this.draggedCard, EntityManager);
                            this.cardMoveBehavior = this.draggedCard.Entity.FindComponent<CardMoveBehavior>();
                            this.cardMoveBehavior.CancelPendingMovements();
                            this.cardMoveBehavior.ToScale = this.cardPositionComponent.NormalScale;
                            this.cardMoveBehavior.ToRotation = 0f;

                            // The same draw order that CardEntity_TouchPressed sets when a drag
                            // resumes.
                            this.draggedCard.Transform2D.LocalDrawOrder = -0.01f;

                            this.draggedCard.Attributes.IsDragEnabled = true;
                            this.draggedCard.Attributes.IsShadowVisible = true;
                            this.RefreshCardTouchables();
                            this.OnCardExtracted(this.draggedCard);
                        }
                        else if (this.isInvalidDraggedCard)
                        {
                            // An invalid card is still stored so that later frames above the line
                            // skip ExtractCard and InvalidCardPlayed is raised only once.
                            // OnCardDropped then only clears it.
                            this.draggedCard = this.cardHoverBehavior.SelectedCard;
                            if (this.InvalidCardPlayed != null)
                            {
                                this.InvalidCardPlayed(this, card);
                            }
                        }
                    }
                }
            }
        }

        private void RefreshCardTouchables()
        {
            var touchPanel = WaveServices.TouchPanel;
            foreach (var card in this.cardManagerComponent.AllCards)
            {
                touchPanel.Unsubscribe(card.TouchGestures);
                touchPanel.Subscribe(card.TouchGestures);
            }
        }

        private void AttachCard()
        {
            if (this.draggedCard != null)
            {
                this.cardManagerComponent.Attach(this.draggedCard, -1, false);
            }
        }

        private void OnCardExtracted(CardEntity cardEntity)
        {
            if (CardExtracted != null)
            {
                this.CardExtracted(this, cardEntity);
            }
        }

        /// <summary>
        /// Handlers can dispose the card, so disposal is checked both before and after CardDropped
        /// is raised.
        /// </summary>
        private void OnCardDropped(CardEntity cardEntity, bool droppedIntoHand)
        {
            if (!this.isInvalidDraggedCard)
            {
                var eventArgs = new CardDroppedEventArgs(cardEntity, droppedIntoHand);

                if (!cardEntity.Entity.IsDisposed)
                {
                    cardEntity.Attributes.IsDragEnabled = false;

                    if (this.CardDropped != null)
                    {
                        this.CardDropped(this, eventArgs);
                    }

                    if (!cardEntity.Entity.IsDisposed)
                    {
                        // An unhandled drop, or any drop over the hand, sends the card back to the
                        // hand. A handled drop with ContinueDraggingBehavior leaves the card out,
                        // waiting for a press to pick it up again.
                        if (!eventArgs.Handled || droppedIntoHand)
                        {
                            cardEntity.Attributes.IsShadowVisible = false;
                            this.AttachCard();
                        }
                        else if (eventArgs.ContinueDraggingBehavior)
                        {
                            cardEntity.TouchGestures.TouchPressed += CardEntity_TouchPressed;
                        }
                    }
                }
            }

            // Cleared in every case, including the invalid-card case, so the next touch can
            // extract again.
            this.draggedCard = null;
        }

        /// <summary>
        /// A one-shot handler that resumes dragging a card left out of the hand. It is ignored
        /// while another card is held.
        /// </summary>
        private void CardEntity_TouchPressed(object sender, WaveEngine.Components.Gestures.GestureEventArgs e)
        {
            if (this.draggedCard == null)
            {
                var cardEntity = (sender as Entity).FindComponent<CardAttributesComponent>(true).CardEntity;
                cardEntity.TouchGestures.TouchPressed -= CardEntity_TouchPressed;
                cardEntity.Attributes.IsDragEnabled = true;
                this.draggedCard = cardEntity;
                this.draggedCard.Transform2D.LocalDrawOrder = -0.01f;

                this.OnCardExtracted(cardEntity);
            }
        }

        private void RaiseOnHandInteractionChanged()
        {
            if (this.OnHandInteractionChanged != null)
            {
                this.OnHandInteractionChanged(this, this.isHandInteractionActive);
            }
        }

        /// <summary>
        /// Detaches from the shared stopwatch that Initialize subscribed to.
        /// </summary>
        public void Dispose()
        {
            stopWatchService.Elapsed -= this.StopWatchService_Elapsed;
        }
    }
}
