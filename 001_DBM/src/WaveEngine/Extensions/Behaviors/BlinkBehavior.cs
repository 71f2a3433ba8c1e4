using System;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Makes its entity blink: its Transform2D opacity goes from 1 down to MinOpacity and back up, once per period.
    /// </summary>
    public class BlinkBehavior : Behavior
    {
        private readonly TimeSpan period;
        private TimeSpan elapsed;
        private Transform2D transform2D;

        public BlinkBehavior(TimeSpan period)
        {
            this.period = period;
        }

        public float MinOpacity { get; set; }

        protected override void Update(TimeSpan gameTime)
        {
            // Transform2D is looked up once, on the first update.
            if (this.transform2D == null)
            {
                this.transform2D = this.Owner.FindComponent<Transform2D>();
            }

            this.elapsed += gameTime;
            // cycle is the fraction of the current period. Example: period 2s, elapsed 1.5s gives
            // cycle 0.75 and down 0.5; with MinOpacity 0.2 the opacity is 1 - 0.8 * 0.5 = 0.6.
            double cycle = (this.elapsed.TotalSeconds / this.period.TotalSeconds) % 1;
            float down = (float)(cycle < 0.5 ? cycle * 2 : (1 - cycle) * 2);
            this.transform2D.Opacity = 1 - ((1 - this.MinOpacity) * down);
        }
    }
}
