/*
 * Lays out the card manager's cards in a horizontal row centred on the owner, and lays them out
 * again whenever the card collection changes. The row width grows with the card count but is
 * capped by the owner's width scaled to the current viewport. When there is more than one card,
 * they move through a CardMoveBehavior rather than being placed directly.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WaveEngine.Framework;
    using DBM.Common.Entities;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Framework.Services;
    using WaveEngine.Common.Graphics;
    using DBM.Common.Layers;
    using WaveEngine.Components.Graphics2D;
    using DBM.Common;

    public class SimplePositionComponent : Component
    {
        [RequiredComponent]
        protected Transform2D transform2D;

        [RequiredComponent(false)]
        protected CardManagerComponent cardManagerComponent;

        protected float maxRelativeWidth;

        public float DistanceBetWeenCards = 200;
        public Vector2 Scale = new Vector2(0.6f, 0.6f);

        protected override void Initialize()
        {
            base.Initialize();
            if (!this.isInitialized)
            {
                // The isInitialized guard subscribes only once, so initializing again adds no
                // extra handler.
                this.cardManagerComponent.CardsCollectionChanged += (s, e) => this.Refresh(null);
            }
            
            this.maxRelativeWidth = this.transform2D.Rectangle.Width;
        }

        public virtual void Refresh(CardEntity selectedCard)
        {
            this.maxRelativeWidth = this.CalculateScreenWidth();
            List<CardEntity> cards = this.cardManagerComponent.Cards.ToList();
            int count = cards.Count;

            if (count == 1)
            {
                // A single card is set straight to the centre, with no move behavior and no scale
                // change; with zero cards nothing is done.
                cards[0].Transform2D.LocalPosition = Vector2.Zero;
            }
            else if (count > 1)
            {
                int i = 0;
                float actualWidth = Math.Min(count * this.DistanceBetWeenCards, this.maxRelativeWidth);
                Vector2 halfizeMaxWidth = new Vector2(actualWidth, 0f);
                foreach (CardEntity card in cards)
                {
                    // Cards are spaced evenly from -width/2 to +width/2. For example, three cards
                    // with DistanceBetWeenCards 200 and a cap of 1000 give a width of 600 and
                    // positions -300, 0 and 300.
                    Vector2 newPosition = Vector2.Lerp(halfizeMaxWidth * new Vector2(-0.5f), halfizeMaxWidth * new Vector2(0.5f), (float)i++ / (count - 1));

                    CardMoveBehavior moveBehavior = card.Entity.FindComponent<CardMoveBehavior>();
                    Transform2D cardTransform = card.Entity.FindComponent<Transform2D>();
                    if (moveBehavior == null)
                    {
                        moveBehavior = new CardMoveBehavior();
                        card.Entity.AddComponent(moveBehavior);
                    }

                    moveBehavior.ToLocalPosition = newPosition;
                    moveBehavior.ToScale = this.Scale;

                    // i has already been incremented, so the first card gets -0.0001, the second
                    // -0.0002, and so on.
                    cardTransform.LocalDrawOrder = -0.0001f * (i);
                }
            }
        }

        protected float CalculateScreenWidth()
        {
            float localWidth = WaveServices.ViewportManager.RightEdge - WaveServices.ViewportManager.LeftEdge;
            localWidth = Math.Min(DBM.Game.MAX_SCREEN_WIDTH, localWidth);
            // Ratio of the viewport width, capped at MAX_SCREEN_WIDTH, to the virtual width. If
            // the cap is not reached, a 1600-wide viewport over a 1280 virtual width gives 1.25,
            // so an 800-wide owner allows a 1000-wide row.
            float virtualRationX = localWidth / WaveServices.ViewportManager.VirtualWidth;

            return this.ApplyRatio(virtualRationX);
        }

        protected virtual float ApplyRatio(float virtualRationX)
        {
            return this.transform2D.Rectangle.Width * virtualRationX;
        }
    }
}
