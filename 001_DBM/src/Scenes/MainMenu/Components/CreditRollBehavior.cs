/*
 * Scrolls the owner upward by decreasing its Y over time after an optional delay. It raises
 * one-shot events when motion starts and when Y leaves the (MinY, MaxY) band.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Sound;

namespace DBM.Scenes.MainMenu.Components
{
    public class CreditRollBehavior : Behavior
    {
        [RequiredComponent]
        public Transform2D Transform2D
        {
            get;
            set;
        }

        public EventHandler BeginToMove;
        public EventHandler MinReached;
        public EventHandler MaxReached;

        public float Delay
        {
            get;
            set;
        }

        public float MaxY
        {
            get;
            set;
        }

        public float MinY
        {
            get;
            set;
        }

        /// <summary>
        /// None of these flags is ever reset, so each event fires at most once per instance.
        /// </summary>
        private bool beginToMoveFlag = false;
        private bool minReachedFlag = false;
        private bool maxReachedFlag = false;

        public CreditRollBehavior()
        {
            // Because the bounds start at the float extremes, the roll never stops unless a caller
            // narrows the band.
            this.MaxY = float.MaxValue;
            this.MinY = float.MinValue;
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Speed is 0.1 units per millisecond, e.g. 1.6 units for a 16 ms frame.
            float increment = (float)gameTime.TotalMilliseconds * 0.1f;
            this.Move(increment);
        }

        public void Move(float increment)
        {
            // Delay counts down in the same units as movement, so a Delay of 100 waits about one
            // second.
            if (this.Delay > 0)
            {
                this.Delay -= increment;
                return;
            }

            if (!this.beginToMoveFlag)
            {
                this.beginToMoveFlag = true;

                if (this.BeginToMove != null)
                {
                    this.BeginToMove(this, EventArgs.Empty);
                }
            }

            // The bounds are strict. Once a step carries Y to or below MinY, movement stops,
            // possibly past MinY by up to one increment.
            if (this.Transform2D.Y < MaxY && this.Transform2D.Y > MinY)
            {
                this.Transform2D.Y -= increment;
            }
            else if(this.Transform2D.Y >= MaxY)
            {
                if (!this.maxReachedFlag)
                {
                    this.maxReachedFlag = true;

                    if (this.MaxReached != null)
                    {
                        this.MaxReached(this, EventArgs.Empty);
                    }
                }
            }
            else if (this.Transform2D.Y <= MinY)
            {
                if (!this.minReachedFlag)
                {
                    this.minReachedFlag = true;

                    if (this.MinReached != null)
                    {
                        this.MinReached(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
