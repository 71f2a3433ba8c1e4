/*
 * Raises LongTouchDetected once when exactly two touches both lie inside the owner's collider, at
 * least Distance apart, for longer than Duration. Update adds up frame time while all of these
 * conditions hold and resets the total otherwise. OnLongTouchDetected fires the event and sets
 * eventRaised, which clears only when the touch count stops being two.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Components
{
    public class TwoLongTouchBehavior : Behavior
    {
        [RequiredComponent]
        public RectangleCollider2D RectangleCollider2D;

        private TimeSpan currentDuration;
        private bool eventRaised;

        public float Distance { get; set; }

        public TimeSpan Duration { get; set; }

        public TwoLongTouchBehavior()
        {
            // Defaults: the two fingers must be 900 units apart and held for more than 2 seconds.
            this.Distance = 900;
            this.currentDuration = TimeSpan.Zero;
            this.Duration = TimeSpan.FromSeconds(2);
        }

        public EventHandler LongTouchDetected;

        protected override void Update(TimeSpan gameTime)
        {
            var touches = WaveServices.Input.TouchPanelState;
            if (touches.Count == 2)
            {
                var position0 = touches[0].Position;
                var position1 = touches[1].Position;
                // Both touch positions pass through the viewport manager's RecoverPosition before
                // the hit test and the distance check.
                WaveServices.ViewportManager.RecoverPosition(ref position0);
                WaveServices.ViewportManager.RecoverPosition(ref position1);
                var contain0 = this.RectangleCollider2D.Contain(position0);
                var contain1 = this.RectangleCollider2D.Contain(position1);
                var distance = Vector2.Distance(position0, position1);
                if (contain0 && contain1 && distance >= this.Distance)
                {
                    this.currentDuration += gameTime;
                    // The check is strictly greater, so at about 16.7 ms per frame roughly 121
                    // frames are needed for the 2 s default.
                    if (this.currentDuration > this.Duration)
                    {
                        this.OnLongTouchDetected();
                    }
                }
                else
                {
                    // Any broken condition restarts the timer but keeps eventRaised, so the
                    // fingers must be lifted before another detection.
                    this.currentDuration = TimeSpan.Zero;
                }
            }
            else
            {
                this.currentDuration = TimeSpan.Zero;
                this.eventRaised = false;
            }
        }

        private void OnLongTouchDetected()
        {
            if (!this.eventRaised)
            {
                if (this.LongTouchDetected != null)
                {
                    this.LongTouchDetected(this, EventArgs.Empty);
                }
                this.eventRaised = true;
                this.currentDuration = TimeSpan.Zero;
            }
        }
    }
}
