/*
 * Lays out a list of card entities in one of two fixed arrangements, a closed one and an open one,
 * and animates the cards between them. A subclass fills the position, rotation, draw order and
 * scale lists through InitializeValues. Refesh or SetPositions snaps the cards to one arrangement,
 * and ExpandTask or CollapseTask then switches the behavior on so Update interpolates every placed
 * card each frame until the timer reaches its end. The timer and IsExpanded are shared by the
 * snapping and animating paths, so a snap also sets where the next animation starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Common.Entities;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Animation;

namespace DBM.Common.Components
{
    public abstract class ExpandBaseBehavior : Behavior
    {
        /// <summary>
        /// Index i of each of these lists belongs to the card at index i of itemList. Every list
        /// needs at least as many entries as close, because close.Count caps how many cards are
        /// laid out.
        /// </summary>
        protected List<Vector2> open;
        protected List<float> openRotations;
        protected List<Vector2> close;
        protected List<float> closeRotations;
        protected List<float> drawOrders;
        protected List<float> scales;
        protected List<Entity> itemList;
        protected int maxCardNumber;
        protected float separation = 50;
        /// <summary>
        /// Elapsed animation time, clamped to the range zero to Duration when an animation ends.
        /// Zero means fully closed and Duration means fully open.
        /// </summary>
        private TimeSpan timer;
        private bool toOpenAnimation;

        public bool IsExpanded { get; private set; }
        public TimeSpan Duration { get; set; }
        public IEasingFunction EasingFunction { get; set; }

        protected abstract void InitializeValues();

        public ExpandBaseBehavior()
        {
            this.itemList = new List<Entity>();
            this.Duration = TimeSpan.FromSeconds(0.5f);
            this.IsExpanded = false;
            this.timer = TimeSpan.Zero;
            // Starts inactive, so Update does nothing until ExpandTask or CollapseTask switches it
            // on.
            IsActive = false;
            InitializeValues();
        }

        public ITask Refesh(List<CardEntity> items, bool expand)
        {
            // The values are rebuilt when the task is created, but the item list is only replaced
            // when the task runs, and entities that are already disposed are dropped first.
            InitializeValues();
            return Owner.Scene.CreateActionTask(() =>
            {
                this.itemList = items.FindAll(i => !i.Entity.IsDisposed)
                                     .Select(i => i.Entity)
                                     .ToList();
                this.SetPositions(expand);
            });
        }

        protected void SetPositions(bool expand)
        {
            this.timer = expand ? this.Duration : TimeSpan.Zero;
            this.IsExpanded = expand;
            // Only as many cards as the layout has positions are placed. For example, with 5 close
            // positions and 7 cards, cards 0 to 4 are placed and cards 5 and 6 are hidden by the
            // loop below.
            this.maxCardNumber = Math.Min(close.Count, itemList.Count);
            for (var i = 0; i < maxCardNumber; i++)
            {
                this.itemList[i].IsVisible = true;
                Transform2D cardTransform = this.itemList[i].FindComponent<Transform2D>(true);
                
                if (expand)
                {
                    cardTransform.LocalX = open[i].X;
                    cardTransform.LocalY = open[i].Y;
                    cardTransform.LocalRotation = openRotations[i];
                }
                else
                {
                    cardTransform.LocalX = close[i].X;
                    cardTransform.LocalY = close[i].Y;
                    cardTransform.LocalRotation = closeRotations[i];
                }

                // Draw order and scale are set only here and not in Update, so they stay fixed
                // during an animation.
                cardTransform.LocalDrawOrder = drawOrders[i];
                cardTransform.LocalXScale = scales[i];
                cardTransform.LocalYScale = scales[i];
            }
            for (var i = maxCardNumber; i < itemList.Count; i++)
            {
                this.itemList[i].IsVisible = false;
            }
        }
        
        public ITask ExpandTask()
        {
            return Owner.Scene.CreateActionTask(() =>
            {
                IsActive = true;
                toOpenAnimation = true;
            }).AndWaitConditionActively(() => !IsActive);
        }

        public ITask CollapseTask()
        {
            return Owner.Scene.CreateActionTask(() =>
            {
                IsActive = true;
                toOpenAnimation = false;
            }).AndWaitConditionActively(() => !IsActive);
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Adjust animation timing
            if (toOpenAnimation && this.timer > this.Duration)
            {
                // Once the timer passes its end, the behavior switches off and the timer is
                // clamped, so t below is exactly 1 when opening or 0 when closing on this last
                // frame, and the waiting task then completes.
                this.IsActive = false;
                this.timer = this.Duration;
                this.IsExpanded = true;
            }
            else if (!toOpenAnimation && this.timer <= TimeSpan.Zero)
            {
                this.IsActive = false;
                this.timer = TimeSpan.Zero;
                this.IsExpanded = false;
            }

            // Calculate t factor
            float t = (float)(this.timer.TotalSeconds / this.Duration.TotalSeconds);

            // t is the fraction of Duration that has elapsed; with a Duration of 0.5 s and a timer
            // of 0.25 s it is 0.5.
            if (this.EasingFunction != null)
            {
                if (toOpenAnimation)
                {
                    t = (float)this.EasingFunction.Ease(t);
                }
                else
                {
                    // Closing eases 1 - t and flips the result back, so a collapse follows the
                    // opening curve in reverse.
                    t = 1.0f - (float)this.EasingFunction.Ease(1.0f - t);
                }
            }

            // Calculate card positions
            for (int i = 0; i < maxCardNumber; i++)
            {
                Transform2D cardTransform = this.itemList[i].FindComponent<Transform2D>(true);
                // A t of 0 gives the close position and rotation, and a t of 1 gives the open
                // ones.
                Vector2 pos = Vector2.Lerp(close[i], open[i], t);
                cardTransform.LocalX = pos.X;
                cardTransform.LocalY = pos.Y;
                float rotation = MathHelper.Lerp(closeRotations[i], openRotations[i], t);
                cardTransform.LocalRotation = rotation;
            }

            if (toOpenAnimation)
            {
                // The timer moves after the positions are set, so the end check at the top of the
                // next Update sees any overshoot and clamps it before t is computed.
                this.timer += gameTime;
            }
            else
            {
                this.timer -= gameTime;
            }
        }
    }
}
