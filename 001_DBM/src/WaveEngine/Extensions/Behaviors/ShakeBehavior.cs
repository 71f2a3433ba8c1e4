/*
 * Moves the entity back and forth along X around a stored base position, with an oscillation that
 * fades out. The base is taken by UpdateInitialPosition or, if that was never called, when the
 * first shake task starts; it is then kept for later shakes. A Tween advanced in Update drives the
 * progress. At progress 1 the offset is zero, so the entity ends at the base.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Shakes its entity around its initial local position; the shake task ends with the entity back there.
    /// </summary>
    public class ShakeBehavior : Behavior
    {
        private const float Amplitude = 10;
        /// <summary>
        /// The number of full sine cycles within Duration.
        /// </summary>
        private const int Shakes = 6;
        private static readonly TimeSpan Duration = TimeSpan.FromSeconds(0.4);
        private readonly Tween tween = new Tween();
        private Transform2D transform2D;
        private Vector2 initialPosition;
        private bool hasInitialPosition;

        private Transform2D Transform
        {
            // Looks up the Transform2D once and caches it for later calls.
            get { return this.transform2D ?? (this.transform2D = this.Owner.FindComponent<Transform2D>()); }
        }

        public void UpdateInitialPosition()
        {
            this.initialPosition = this.Transform.LocalPosition;
            this.hasInitialPosition = true;
        }

        public ITask CreateShakeTask()
        {
            return this.tween.CreateTask(this, "Shake", Duration, null, () =>
            {
                if (!this.hasInitialPosition)
                {
                    this.UpdateInitialPosition();
                }

                return t =>
                {
                    // Example: at t = 0.125, sin(0.125 × 6 × 2π) = sin(1.5π) = -1, so offset = 10
                    // × 0.875 × -1 = -8.75.
                    float offset = Amplitude * (1 - t) * (float)Math.Sin(t * Shakes * 2 * Math.PI);
                    // Only X moves; Y is held at the base.
                    this.Transform.LocalPosition = new Vector2(this.initialPosition.X + offset, this.initialPosition.Y);
                };
            });
        }

        protected override void Update(TimeSpan gameTime)
        {
            this.tween.Update(gameTime);
        }
    }
}
