/*
 * Lays out the cards of a hand as a fan and raises the one under the pointer. Refresh(CardEntity)
 * turns the hovered card into an index and plays a shuffle or slide sound as that index changes.
 * It then passes the index to Refresh(int), which gives every visible card a target local
 * position, rotation and scale through its CardMoveBehavior and sets its draw order directly.
 * Cards spread across the available width, rise along a sine arc and tilt toward the ends. A
 * selected card is raised, enlarged and given its own draw order, and its neighbours are pushed
 * apart. Any change in the manager's card collection triggers a relayout with no selection.
 */
using DBM.Common.Entities;
using static DBM.Resources.Audio;
using DBM.Services;
using System;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class CardPositionComponent : SimplePositionComponent
    {
        #region Fields

        /// <summary>
        /// At -0.00001 per step, even a hundred cards stay within 0.001 of NormalDrawOrder, well
        /// away from SelectedDrawOrder.
        /// </summary>
        private readonly float DRAWORDER_INC = -0.00001f;
        /// <summary>
        /// Unscaled card width. Multiplied by NormalScale.X, which is 0.5 by default, it gives 125
        /// for the spacing maths.
        /// </summary>
        private readonly float CARD_WIDTH = 250;

        public float RelativeWidth = 1f;
        public float NormalDrawOrder = -1f;
        public float SelectedDrawOrder = -3f;
        public Vector2 NormalScale = new Vector2(.5f);
        public Vector2 SelectedScale = new Vector2(1.2f);
        public float RotationMax;
        public float ArcHeight;
        public float SelectedYOffset;
        private int cardCount;
        private AudioService audioService;
        /// <summary>
        /// Index of the selected card, or int.MinValue when there is none. It starts at 0.
        /// </summary>
        private int lastIndex;

        public bool NoGapsBetweenCards { get; set; }

        /// <summary>
        /// Do not move when card movement will generate gaps...
        /// </summary>
        private bool noMoveWhenNoGaps;

        #endregion Fields

        #region Initialize

        protected override void Initialize()
        {
            base.Initialize();

            if (!this.isInitialized)
            {
                // initializes values ..
                this.audioService = WaveServices.GetService<AudioService>();

                // Any add or remove in the manager lays out the hand again with no selection.
                this.cardManagerComponent.CardsCollectionChanged += (s, e) => this.Refresh(null);

                this.maxRelativeWidth = this.transform2D.Rectangle.Width;
            }
        }

        #endregion Initialize

        #region Position

        /// <summary>
        /// Refreshes the card position and transform parameters
        /// </summary>
        /// <param name="selectedCard"></param>
        public override void Refresh(CardEntity selectedCard)
        {
            var cards = this.cardManagerComponent.Cards.ToList();

            if (cards.Contains(selectedCard))
            {
                var index = cards.IndexOf(selectedCard);

                // play sounds...
                if (index != this.lastIndex)
                {
                    // Moving to a higher index plays ui_shuffle_left and moving to a lower one
                    // plays ui_shuffle_right. Staying on the same card plays nothing. Because
                    // lastIndex starts at 0, the first hover over index 0 is silent.
                    if (index > this.lastIndex)
                    {
                        this.audioService.Play(Sfx.ui_shuffle_left);
                    }
                    else
                    {
                        this.audioService.Play(Sfx.ui_shuffle_right);
                    }
                }

                this.lastIndex = index;
            }
            else
            {
                // Leaving a card plays the slide sound only if a card was selected before.
                // int.MinValue then marks no selection for Refresh(int) and for the next
                // comparison.
                if (this.lastIndex >= 0)
                {
                    this.audioService.Play(Sfx.ui_card_slide_general);
                }

                this.lastIndex = int.MinValue;
            }

            this.Refresh(this.lastIndex);
        }

        /// <summary>
        /// Refreshes the card position and transform parameters
        /// </summary>
        /// <param name="selectedIndex"></param>
        public void Refresh(int selectedIndex)
        {
            // appearance of card...
            this.cardCount = this.cardManagerComponent.Number;
            // With defaults and 5 cards, cardCount is 4 and cardwidth is 250 x 0.5 = 125, so
            // maxWidthForCards is 500, which is compared with the screen width minus one card.
            var cardwidth = this.CARD_WIDTH * this.NormalScale.X;
            var virtualWidth = this.CalculateScreenWidth() - cardwidth;
            // When gaps are allowed and the cards laid side by side fit the width,
            // noMoveWhenNoGaps is set, and a selection no longer pushes its neighbours aside.
            var maxWidthForCards = cardwidth * this.cardCount;

            // calculate if we need normal movements...
            this.noMoveWhenNoGaps = !this.NoGapsBetweenCards && maxWidthForCards < virtualWidth;

            //// calculate the distance between cards ...
            if (this.NoGapsBetweenCards)
            {
                // Caps the spread at cardCount card widths, so cards sit edge to edge instead of
                // filling the screen.
                virtualWidth = Math.Min(maxWidthForCards, virtualWidth);
            }

            // for each card...
            var index = 0;
            // The loop covers visible cards only, but cardCount also counts pending cards, so
            // existing cards are spread as if the pending ones already had their slots.
            foreach (CardEntity card in this.cardManagerComponent.Cards)
            {
                var cardMover = card.Entity.FindComponent<CardMoveBehavior>(isExactType: true);
                var transform = card.Entity.FindComponent<Transform2D>(isExactType: true);

                // A card that has no mover gets one here, so every visible card can be animated.
                if (cardMover == null)
                {
                    cardMover = new CardMoveBehavior();
                    card.Entity.AddComponent(cardMover);
                }

                // calculate new position...
                var newPosition = new Vector2(
                    this.PositionX(index, selectedIndex, cardwidth, virtualWidth),
                    this.PositionY(index, selectedIndex));

                // translate card...
                cardMover.ToLocalPosition = newPosition;
                cardMover.ToRotation = this.Rotation(index, selectedIndex);
                cardMover.ToScale = this.Scale(index, selectedIndex);
                // Draw order is set at once rather than animated, so stacking changes in the same
                // frame.
                transform.LocalDrawOrder = this.DrawOrder(index, selectedIndex);
                index++;
            }
        }

        /// <summary>
        /// Resets draw orders only, treating the given card as selected so it keeps
        /// SelectedDrawOrder. Positions, rotations and scales are left alone. If the card is no
        /// longer in the hand, every card gets normal stacking.
        /// </summary>
        public void RefreshLastSelected(CardEntity selectedCard)
        {
            // appearance of card...
            var cards = this.cardManagerComponent.Cards.ToList();
            var selectedIndex = int.MinValue;
            if (cards.Contains(selectedCard))
            {
                selectedIndex = cards.IndexOf(selectedCard);
            }

            // for each card...
            var index = 0;
            foreach (CardEntity card in this.cardManagerComponent.Cards)
            {
                card.Transform2D.LocalDrawOrder = this.DrawOrder(index, selectedIndex);
                index++;
            }
        }

        /// <summary>
        /// Calculate the new Position.X or the next (selected) card ...
        /// </summary>
        /// <param name="index">Card index</param>
        /// <param name="selectedIndex">The selected card index or negative if there is no selected card.</param>
        /// <param name="paddingSelected">Padding of selected card</param>
        /// <param name="availableWidth">Available screen width...</param>
        /// <returns></returns>
        private float PositionX(float index, float selectedIndex, float paddingSelected, float availableWidth)
        {
            var x = 0f;
            if (this.cardCount < 1)
            {
                // With one card or none, x stays 0 and skips centering, so a lone card sits at the
                // centre.
                x = 0;
            }
            else
            {
                if (index == 0)
                {
                    x = 0;
                }
                else if (index == this.cardCount)
                {
                    // The first and last cards stay pinned to the edges whatever is selected.
                    x = availableWidth;
                }
                else if (index == selectedIndex || selectedIndex < 0 || this.noMoveWhenNoGaps)
                {
                    x = MathHelper.Lerp(0, availableWidth, index / this.cardCount);
                }
                else
                {
                    var selectedRatio = selectedIndex / this.cardCount;

                    // Case index > selectedIndex
                    if (index > selectedIndex)
                    {
                        var padding = Math.Min(MathHelper.Lerp(0, availableWidth, selectedRatio) + (paddingSelected * 0.8f), availableWidth);
                        var selectedRatioNext = (index - selectedIndex) / (this.cardCount - selectedIndex);
                        x = MathHelper.Lerp(padding, availableWidth, selectedRatioNext);
                    }

                    // Case index < selectedIndex
                    else if (index < selectedIndex)
                    {
                        var availableWidthNext = Math.Max(0, MathHelper.Lerp(0, availableWidth, selectedRatio) - (paddingSelected * 0.8f));
                        var selectedRatioNext = index / selectedIndex;
                        x = MathHelper.Lerp(0, availableWidthNext, selectedRatioNext);
                    }
                }

                //// centered to 0
                x -= availableWidth / 2f;
            }

            return x;
        }

        /// <summary>
        /// Limits the width to one card width per card before the ratio is applied: 3 cards give at
        /// most 750, however wide the screen. The result is also written into the rectangle's
        /// width.
        /// </summary>
        protected override float ApplyRatio(float virtualRationX)
        {
            var count = this.cardManagerComponent.Count;
            var virtualWidth = Math.Min(Game.MAX_SCREEN_WIDTH * this.RelativeWidth - CARD_WIDTH, (count) * CARD_WIDTH) * virtualRationX;

            this.transform2D.Rectangle.Width = virtualWidth;
            return virtualWidth;
        }

        private float PositionY(float index, float selectedIndex)
        {
            var y = 0f;
            // Divides by Count, all cards, not by cardCount as the other layout methods do.
            var count = this.cardManagerComponent.Count;
            if (count > 0)
            {
                if (index == selectedIndex)
                {
                    y = this.SelectedYOffset;
                }
                else
                {
                    // Index 0 sits at 0 and cards toward the middle rise by up to ArcHeight. With
                    // 5 cards, index 2 gets sin(0.4 pi), about 0.95 x ArcHeight. The selected card
                    // takes SelectedYOffset instead.
                    y = (float)Math.Sin(Math.PI * (index / count)) * this.ArcHeight;
                }
            }

            return y;
        }

        private float Rotation(float index, float selectedIndex)
        {
            var rotation = 0f;
            if (this.cardCount > 0)
            {
                // mitad is the integer half of cardCount. The card at exactly that index and the
                // selected card get no rotation. With RotationMax r, the first card gets -r from
                // cos 0 and the last gets +r from 1 - sin pi, so the ends of the fan tilt in
                // opposite directions.
                var mitad = this.cardCount / 2;
                if (index == selectedIndex)
                {
                    rotation = 0;
                }
                else if (index > mitad)
                {
                    rotation = (float)(1 - Math.Sin(index / this.cardCount * Math.PI)) * this.RotationMax;
                }
                else if (index < mitad)
                {
                    rotation = (float)Math.Cos(index / this.cardCount * Math.PI) * -this.RotationMax;
                }
            }

            return rotation;
        }

        private Vector2 Scale(int index, int selectedIndex)
        {
            if (index == selectedIndex)
            {
                // The scale target is animated by CardMoveBehavior.
                return this.SelectedScale;
            }
            else
            {
                return this.NormalScale;
            }
        }

        /// <summary>
        /// With defaults, values start at -1 and drop by 0.00001 per step toward the selected card
        /// from either side. For cardCount 4 with index 1 selected, this gives -1, -3, -1.00002,
        /// -1.00001, -1. With no selection, values simply drop as the index grows.
        /// </summary>
        private float DrawOrder(int index, int selectedIndex)
        {
            float drawOrder;
            if (index == selectedIndex)
            {
                drawOrder = this.SelectedDrawOrder;
            }
            else if (selectedIndex >= 0 && index > selectedIndex)
            {
                drawOrder = this.NormalDrawOrder + (this.DRAWORDER_INC * (this.cardCount - index));
            }
            else
            {
                drawOrder = this.NormalDrawOrder + (this.DRAWORDER_INC * index);
            }
            return drawOrder;
        }

        #endregion Position
    }
}
