/*
 * Animates the entity's Transform2D local scale through a Tween that only advances in this
 * behavior's Update. Each task reads the current local scale when it starts, then interpolates
 * from it to MaxScale (scale-in) or MinScale (scale-out), using the optional easing. The Tween
 * holds a single animation, so starting one task ends the previous one at its end value.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Scales its entity: the scale-in task takes its Transform2D local scale to MaxScale, the scale-out task to MinScale, over the duration.
    /// </summary>
    public class ScaleEffectBehavior : Behavior
    {
        private readonly Tween tween = new Tween();
        private readonly TimeSpan duration;

        /// <summary>
        /// Both directions use the same duration. Both limits default to one, so an unconfigured
        /// task leaves the scale unchanged.
        /// </summary>
        public ScaleEffectBehavior(TimeSpan duration)
        {
            this.duration = duration;
            this.MinScale = Vector2.One;
            this.MaxScale = Vector2.One;
        }

        public Vector2 MinScale { get; set; }

        public Vector2 MaxScale { get; set; }

        public IEasingFunction EasingFunction { get; set; }

        /// <summary>Whether the last scale task asked was a scale-in.</summary>
        public bool IsScaleIn { get; private set; }

        public ITask CreateScaleInTask()
        {
            return this.CreateScaleTask(true);
        }

        public ITask CreateScaleOutTask()
        {
            return this.CreateScaleTask(false);
        }

        protected override void Update(TimeSpan gameTime)
        {
            this.tween.Update(gameTime);
        }

        private ITask CreateScaleTask(bool scaleIn)
        {
            // The begin function runs when the task starts, not when it is created. So the start
            // value is the scale at that moment, and IsScaleIn follows the most recently started
            // task.
            return this.tween.CreateTask(this, scaleIn ? "ScaleIn" : "ScaleOut", this.duration, this.EasingFunction, () =>
            {
                this.IsScaleIn = scaleIn;
                // The result is used without a check, so the entity needs a Transform2D by the
                // time the task starts.
                Transform2D transform = this.Owner.FindComponent<Transform2D>();
                Vector2 from = transform.LocalScale;
                Vector2 to = scaleIn ? this.MaxScale : this.MinScale;
                // Example: from (1, 1) to MaxScale (1.5, 1.5), progress 0.4 gives (1.2, 1.2).
                // Tween.End applies progress 1, which lands exactly on the target.
                return t => transform.LocalScale = from + ((to - from) * t);
            });
        }
    }
}
