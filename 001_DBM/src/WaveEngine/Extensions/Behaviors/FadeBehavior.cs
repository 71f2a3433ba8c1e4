/*
 * Animates the owner's Transform2D opacity through one tween that Update advances. Each fade task
 * reads the starting opacity when its setup callback runs and records whether it is a fade-in,
 * which IsFadeIn then reports.
 */
using System;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Fades its entity: the fade-in task takes the Transform2D opacity to 1, the fade-out task to MinOpacity, over Duration.
    /// </summary>
    public class FadeBehavior : Behavior
    {
        private readonly Tween tween = new Tween();
        private Transform2D transform2D;
        private bool? isFadeIn;

        public FadeBehavior(TimeSpan duration)
        {
            this.Duration = duration;
        }

        public TimeSpan Duration { get; set; }

        public float MinOpacity { get; set; }

        public IEasingFunction EasingFunction { get; set; }

        /// <summary>Whether the last fade asked was a fade-in (before any: whether the entity is shown).</summary>
        public bool IsFadeIn
        {
            // Until a fade task has started, isFadeIn is null and the answer comes from the
            // current opacity, so an entity at MinOpacity counts as faded out.
            get { return this.isFadeIn ?? this.Transform.Opacity > this.MinOpacity; }
        }

        private Transform2D Transform
        {
            get { return this.transform2D ?? (this.transform2D = this.Owner.FindComponent<Transform2D>()); }
        }

        public ITask CreateFadeInTask()
        {
            return this.CreateFadeTask(true, this.Duration);
        }

        public ITask CreateFadeOutTask()
        {
            return this.CreateFadeTask(false, this.Duration);
        }

        /// <summary>
        /// Uses the given duration for this fade only; Duration stays unchanged.
        /// </summary>
        public ITask CreateFadeOutTask(TimeSpan duration)
        {
            return this.CreateFadeTask(false, duration);
        }

        protected override void Update(TimeSpan gameTime)
        {
            this.tween.Update(gameTime);
        }

        private ITask CreateFadeTask(bool fadeIn, TimeSpan duration)
        {
            return this.tween.CreateTask(this, fadeIn ? "FadeIn" : "FadeOut", duration, this.EasingFunction, () =>
            {
                // Set in the setup callback, not when the task is created, so IsFadeIn follows the
                // fade that has actually begun.
                this.isFadeIn = fadeIn;
                Transform2D transform = this.Transform;
                float from = transform.Opacity;
                float to = fadeIn ? 1 : this.MinOpacity;
                // With MinOpacity 0.2 and opacity 0.6, a fade-in at t = 0.5 gives 0.8.
                return t => transform.Opacity = from + ((to - from) * t);
            });
        }
    }
}
