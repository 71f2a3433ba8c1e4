/*
 * Tracks which card of a hand lies under the pointer and drives the hand's layout from it. Each
 * Update reads the pointer position from the scene while input is enabled and passes it to
 * GetSelectedCard. That method first checks the hand's own collider, then gathers the card
 * colliders from CardManagerComponent that hold the point and picks one of them. Assigning
 * SelectedCard only reaches CardPositionComponent when the card actually changes, so a still
 * pointer causes no relayout.
 */
using DBM.Common;
using DBM.Common.Entities;
using System;
using System.Collections.Generic;
using WaveEngine.Common;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;

namespace DBM.Scenes.GamePlay.Components
{
    public class CardHoverBehavior : Behavior
    {
        #region Fields

        [RequiredComponent]
        protected RectangleCollider2D rectangleCollider;

        [RequiredComponent(false)]
        protected CardManagerComponent cardManagerComponent;

        [RequiredComponent]
        protected CardPositionComponent cardPositionBehavior;

        private CardEntity selectedCard;

        #endregion Fields

        #region Properties

        public CardEntity SelectedCard
        {
            get { return this.selectedCard; }
            // On a change the layout is refreshed around the new card, where null means no
            // selection. When the selection is cleared, RefreshLastSelected runs afterwards, so
            // the card just left keeps the selected draw order while the rest of the hand returns
            // to normal stacking.
            protected set
            {
                var lastCard = this.selectedCard;
                this.selectedCard = value;
                if (value != lastCard)
                {
                    this.cardPositionBehavior.Refresh(value);

                    if (value == null && lastCard != null)
                    {
                        this.cardPositionBehavior.RefreshLastSelected(lastCard);
                    }
                }
            }
        }

        /// <summary>
        /// Specifies whether this component is active or not.
        /// </summary>
        public bool IsHoverActive
        {
            get
            {
                return this.IsActive;
            }

            set
            {
                // Turning hover off clears the selection through SelectedCard, so the hand is laid
                // out without a raised card.
                this.IsActive = value;

                //if component is not active, Then unselect any card.
                if (!this.IsActive)
                {
                    this.SelectedCard = null;
                }
            }
        }

        #endregion Properties

        #region Behavior

        /// <summary>
        /// Performs the behavior processing.
        /// </summary>
        /// <param name="gameTime">Elapsed time since the last call to Update.</param>
        protected override void Update(TimeSpan gameTime)
        {
            var scene = this.Owner.Scene as DBMBaseScene;

            if (scene != null && scene.InputEnable())
            {
                var touchPosition = scene.GetPosition();
                this.SelectedCard = this.GetSelectedCard(touchPosition);
            }
            else
            {
                // Any frame without usable input drops the selection, including when the scene is
                // not a DBMBaseScene.
                this.SelectedCard = null;
            }
        }

        #endregion Behavior

        /// <summary>
        /// Returns null when the point is outside the hand's collider or no card collider holds it.
        /// CollisionDetection.Default picks the card by horizontal distance, and DrawOrder picks
        /// the card with the lowest draw order.
        /// </summary>
        public CardEntity GetSelectedCard(Vector2 touchPosition, CollisionDetection collisionDetection = CollisionDetection.Default)
        {
            CardEntity selectedCard = null;

            // if we are inside of play zone...
            if (this.rectangleCollider.Contain(touchPosition))
            {
                // Get all cards that colides
                var collisions = this.GetCollisions(ref touchPosition);

                if (collisions.Count > 0)
                {
                    // look for rectangle that contain touchPosition...
                    selectedCard = this.ResolveCollision(touchPosition, collisions, collisionDetection);
                }
            }

            return selectedCard;
        }

        protected List<CardEntity> GetCollisions(ref Vector2 touchPosition)
        {
            var collisions = new List<CardEntity>();
            foreach (CardEntity card in this.cardManagerComponent.Cards)
            {
                var cardCollider = card.Entity.FindComponent<RectangleCollider2D>(isExactType: true);
                if (cardCollider.Contain(touchPosition))
                {
                    collisions.Add(card);
                }
                else if (collisions.Count > 0)
                {
                    // Cards are scanned in hand order and only the first unbroken run of hits is
                    // kept. Once a miss follows a hit the scan stops, so a card further along
                    // whose collider also holds the point is ignored.
                    break;
                }
            }

            return collisions;
        }

        protected CardEntity ResolveCollision(Vector2 touchPosition, List<CardEntity> colides, CollisionDetection byDistance)
        {
            float distance = float.MaxValue;
            float normalDistance;
            CardEntity selectedEntity = null;
            foreach (CardEntity card in colides)
            {
                if (byDistance == CollisionDetection.DrawOrder)
                {
                    // With CardPositionComponent's default values the raised card has draw order
                    // -3 and the others about -1, so the raised card wins wherever it overlaps the
                    // point.
                    normalDistance = card.Transform2D.DrawOrder;
                }
                else
                {
                    // Only X is compared. With cards at X 100 and 180 and the touch at 150, the
                    // distances are 50 and 30, so the second card is chosen.
                    normalDistance = MathHelper.Distance(touchPosition.X, card.Transform2D.Position.X);
                }

                // if we are closer than nearest one ..
                if (normalDistance < distance)
                {
                    // The comparison is strict, so on a tie the earlier card in hand order is
                    // kept.
                    selectedEntity = card;
                    distance = normalDistance;
                }
            }

            return selectedEntity;
        }
    }
}
