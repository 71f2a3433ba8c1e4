// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Hook for animating code: AnimationUI.Animate(from, to, duration, easing, apply) calls apply each frame with the
// eased value and, at the end, with exactly `to`, then raises the returned UIAnimation's Completed.
using System;
using System.Collections.Generic;

namespace WaveEngine.Framework.Animation
{
    /// <summary>Animates values of its entity on game time.</summary>
    public class AnimationUI : Behavior
    {
        private readonly List<UIAnimation> running = new List<UIAnimation>();

        public UIAnimation Animate(float from, float to, TimeSpan duration, IEasingFunction easing, Action<float> apply)
        {
            var animation = new UIAnimation(from, to, duration, easing, apply);
            this.running.Add(animation);
            return animation;
        }

        protected override void Update(TimeSpan gameTime)
        {
            foreach (UIAnimation animation in this.running.ToArray())
            {
                if (animation.Advance(gameTime))
                {
                    this.running.Remove(animation);
                    animation.OnCompleted();
                }
            }

            this.running.RemoveAll(a => a.IsStopped);
        }
    }

    /// <summary>One running value animation of an AnimationUI.</summary>
    public class UIAnimation
    {
        private readonly float from;
        private readonly float to;
        private readonly TimeSpan duration;
        private readonly IEasingFunction easing;
        private readonly Action<float> apply;
        private TimeSpan elapsed;

        internal UIAnimation(float from, float to, TimeSpan duration, IEasingFunction easing, Action<float> apply)
        {
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.easing = easing;
            this.apply = apply;
        }

        public event EventHandler Completed;

        public bool IsCompleted { get; private set; }

        public bool IsStopped { get; private set; }

        /// <summary>Stops it where it is (Completed is not raised).</summary>
        public void Stop()
        {
            this.IsStopped = true;
        }

        internal bool Advance(TimeSpan gameTime)
        {
            if (this.IsStopped)
            {
                return false;
            }

            this.elapsed += gameTime;
            double t = this.duration > TimeSpan.Zero ? this.elapsed.TotalSeconds / this.duration.TotalSeconds : 1;
            if (t >= 1)
            {
                this.apply(this.to);
                return true;
            }

            float progress = this.easing != null ? this.easing.Ease((float)t) : (float)t;
            this.apply(this.from + ((this.to - this.from) * progress));
            return false;
        }

        internal void OnCompleted()
        {
            this.IsCompleted = true;
            var handler = this.Completed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
