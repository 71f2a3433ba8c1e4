/*
 * Holds the cards of one hand and brings newly attached cards into it one at a time. Attach
 * records a card's logic object at once but parks the entity in a pending list. Update then moves
 * the oldest pending card under the owner every 0.01 seconds, turns it face up, re-sorts the
 * visible list and raises CardAdded and CardsCollectionChanged. Detach, ReatachTo and
 * RemoveAllCards take cards out of either list. CardPositionComponent and CardHoverBehavior read
 * Cards, Number and Count to lay out and hit-test the hand. Because logicCards is filled at Attach
 * time, Count and Number already include pending cards.
 */
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Extensions;
using static DBM.Resources.Audio;
using DBM.Services;
using DBMGameModel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class CardManagerComponent : Behavior
    {
        #region Fields

        [RequiredComponent]
        protected Transform2D transform2D;

        /// <summary>
        /// visibleCards are children of the owner, kept in display order. pendingCardsToAdd still
        /// belong to the scene. logicCards holds the logic card of every card in either list.
        /// </summary>
        protected List<CardEntity> visibleCards;
        protected List<LogicCardBase> logicCards;
        private List<CardEntity> pendingCardsToAdd;

        /// <summary>
        /// The CurrentTime.
        /// </summary>
        private TimeSpan currentTime;

        /// <summary>
        /// The AddDuration.
        /// </summary>
        private TimeSpan AddDuration;

        /// <summary>
        /// Set by each Attach call, so the flag from the latest Attach decides whether every later
        /// addition re-sorts the hand.
        /// </summary>
        private bool disableAutoSort;
        private AudioService audioService;

        #endregion Fields

        #region Events

        /// <summary>
        /// Occurs when CardsCollection change.
        /// </summary>
        public event EventHandler CardsCollectionChanged;

        /// <summary>
        /// Occurs when a new Card is addded.
        /// </summary>
        public event EventHandler<CardEntity> CardAdded;

        #endregion Events

        #region Properties

        /// <summary>
        /// Returns a copy, so callers can keep iterating while cards are added or removed.
        /// </summary>
        public IEnumerable<CardEntity> Cards { get { return this.visibleCards.ToList(); } }

        /// <summary>
        /// Index of the last card: 5 cards give 4. CardPositionComponent uses it as the divisor
        /// when spreading cards.
        /// </summary>
        public int Number { get { return this.logicCards.Count() - 1; } }

        public int Count { get { return this.logicCards.Count(); } }

        /// <summary>
        /// Union also drops duplicates.
        /// </summary>
        public IEnumerable<CardEntity> AllCards { get { return this.Cards.Union(this.pendingCardsToAdd); } }

        public IEnumerable<LogicCardBase> LogicCards { get { return this.logicCards.ToList(); } }

        #endregion Properties

        #region Initialize

        public CardManagerComponent()
        {
            this.visibleCards = new List<CardEntity>();
            this.pendingCardsToAdd = new List<CardEntity>();
            this.logicCards = new List<LogicCardBase>();
            this.currentTime = TimeSpan.Zero;
            this.AddDuration = TimeSpan.FromSeconds(0.01f);
            this.audioService = WaveServices.GetService<AudioService>();
        }

        #endregion Initialize

        #region Public methods

        /// <summary>
        /// Swaps the two cards' places in the visible order only. The new order shows at the next
        /// layout refresh.
        /// </summary>
        public void SwapCards(CardEntity card1, CardEntity card2)
        {
            var index1 = this.visibleCards.IndexOf(card1);
            var index2 = this.visibleCards.IndexOf(card2);

            this.visibleCards[index1] = card2;
            this.visibleCards[index2] = card1;
        }

        public void Attach(CardEntity card, int index = -1, bool disableAutoSort = false)
        {
            this.disableAutoSort = disableAutoSort;

            // A card that is already visible or pending is ignored, so its logic card is not added
            // twice.
            if (!this.AllCards.Contains(card))
            {
                var logicCard = card.Attributes.LogicCard as LogicCardBase;
                this.logicCards.Add(logicCard);
                this.pendingCardsToAdd.Add(card);
            }
        }

        public void ReatachTo(CardEntity card, EntityManager entityManager)
        {
            // The world position is saved before detaching and written back after re-parenting, so
            // the card stays where it appears on screen under its new parent.
            var position = card.Transform2D.Position;

            this.Detach(card);

            entityManager.Add(card);

            card.Transform2D.Position = position;
        }

        public void ReatachTo(CardEntity card, Entity owner)
        {
            var position = card.Transform2D.Position;

            this.Detach(card);
            owner.AddChild(card.Entity);

            card.Transform2D.Position = position;
        }

        public void Detach(CardEntity card)
        {
            if (this.visibleCards.Remove(card))
            {
                // Visible cards are children of the owner, while pending cards still sit in the
                // scene's entity manager, so each list needs its own removal call.
                this.Owner.DetachChild(card.Name);
                this.logicCards.Remove(card.Attributes.LogicCard as LogicCardBase);
            }
            else if (this.pendingCardsToAdd.Remove(card))
            {
                this.Owner.Scene.EntityManager.Remove(card);
                this.logicCards.Remove(card.Attributes.LogicCard as LogicCardBase);
            }

            // Raised even when the card was in neither list.
            this.OnCardsCollectionChanged();
        }

        public void RemoveAllCards()
        {
            // Unlike Detach, this raises no CardsCollectionChanged, so CardPositionComponent is
            // not told to relayout.
            foreach (CardEntity entity in this.visibleCards)
            {
                this.Owner.RemoveChild(entity.Name);
            }

            if (this.pendingCardsToAdd.Any())
            {
                foreach (CardEntity entity in this.pendingCardsToAdd.ToList())
                {
                    this.Owner.Scene.EntityManager.Remove(entity);
                }
            }

            this.pendingCardsToAdd.Clear();
            this.logicCards.Clear();
            this.visibleCards.Clear();
        }

        public void RefreshCardsStatus(Boss owner, GameBoard gameboard, bool isPlayerInteractionActive)
        {
            foreach (var attributes in this.AllCards.Select(c => c.Attributes))
            {
                var logicCard = attributes.LogicCard;
                var isCardEnabled = false;
                // A card is enabled only while player interaction is active and the card is in the
                // owner's hand. Rooms are checked with CanBuildRoom and every other card with
                // CanPlayAbility, and all remaining cards are disabled.
                if (isPlayerInteractionActive && owner.AllCardsInHand.Contains(logicCard))
                {
                    if (logicCard is Room)
                    {
                        isCardEnabled = owner.CanBuildRoom(gameboard, logicCard as Room, false);
                    }
                    else
                    {
                        isCardEnabled = owner.CanPlayAbility(gameboard, logicCard as LogicCardBase);
                    }
                }

                attributes.IsCardEnabled = isCardEnabled;
            }
        }

        #endregion Public methods

        #region Notification methods

        protected void OnCardsCollectionChanged()
        {
            if (this.CardsCollectionChanged != null)
            {
                this.CardsCollectionChanged(this, EventArgs.Empty);
            }
        }

        protected void OnCardAdded(CardEntity card)
        {
            if (this.CardAdded != null)
            {
                this.CardAdded(this, card);
            }
        }

        #endregion Notification methods

        #region Behavior

        /// <summary>
        /// Performs the behavior processing.
        /// </summary>
        /// <param name="gameTime">Elapsed time since the last call to Update.</param>
        protected override void Update(TimeSpan gameTime)
        {
            // Only one card moves per interval, and the timer restarts from zero instead of
            // carrying over, so even a long frame brings in a single card.
            if (this.pendingCardsToAdd.Any())
            {
                // I use the currentTime to make the animation on load.
                this.currentTime += gameTime;

                // when currentTime > AddDuration ...
                if (this.currentTime > this.AddDuration)
                {
                    // Restart the currentTime
                    this.currentTime = TimeSpan.Zero;

                    // select the first card to be added
                    var entity = this.pendingCardsToAdd[0];

                    // remove the card from the pending list...
                    this.pendingCardsToAdd.RemoveAt(0);

                    // play the card slide sound
                    this.audioService.Play(Sfx.ui_card_slide_general);

                    // grab the position of the card...
                    var position = entity.Transform2D.Position - this.transform2D.Position;

                    // The offset from the owner is taken before detaching and reapplied as local
                    // position after AddChild. This way the card starts its slide from the same
                    // place relative to the owner.
                    entity.DetachFromOwner();
                    entity.Attributes.IsDragEnabled = false;
                    entity.Attributes.EmitParticles = false;
                    entity.FlipBehavior.CreateFaceUpTask().Run();
                    entity.Transform2D.LocalPosition = position;

                    this.Owner.AddChild(entity.Entity);
                    this.visibleCards.Add(entity);

                    if (!this.disableAutoSort)
                    {
                        // OrderBy on a bool puts false first and keeps arrival order within ties.
                        // The result is cards that are neither items nor spells first, then
                        // spells, then items.
                        this.visibleCards = this.visibleCards.OrderBy(c => c.Attributes.LogicCard is DBMGameModel.Logic.Item).ThenBy(c => c.Attributes.LogicCard is Spell).ToList();
                    }

                    this.OnCardAdded(entity);
                    // CardPositionComponent listens to this event and lays out the hand again with
                    // no card selected.
                    this.OnCardsCollectionChanged();
                }
            }
            else
            {
                // Resetting while idle means the first card of a new batch waits a full interval.
                this.currentTime = TimeSpan.Zero;
            }
        }

        #endregion Behavior
    }
}
