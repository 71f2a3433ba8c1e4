using System;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// One animated value of a behaviour: takes its progress (eased, 0 to 1) to the end over a duration of game time.
    /// Starting it again ends the previous animation's task where it stands.
    /// </summary>
    internal class Tween
    {
        private TimeSpan duration;
        private TimeSpan elapsed;
        private IEasingFunction easing;
        private Action<float> apply;
        private Action done;

        public bool IsRunning
        {
            // Running while it holds a setter; End and Start clear it.
            get { return this.apply != null; }
        }

        /// <summary>A task that, when run, starts the animation made by begin (it returns the setter of the progress).</summary>
        public ITask CreateTask(Component owner, string taskName, TimeSpan duration, IEasingFunction easing, Func<Action<float>> begin)
        {
            // The scene is taken from the entity when the task is created, and is null if the
            // component has no entity yet. begin runs only when the task runs.
            return new CallbackTask(
                owner.Owner != null ? owner.Owner.Scene : null,
                taskName,
                done => this.Start(duration, easing, begin(), done),
                this.End);
        }

        public void Start(TimeSpan duration, IEasingFunction easing, Action<float> apply, Action done)
        {
            // The old setter is dropped before the old done is called, so the previous animation
            // stops where it stands instead of jumping to its end.
            Action previousDone = this.done;
            this.apply = null;
            this.done = null;
            if (previousDone != null)
            {
                previousDone();
            }

            this.duration = duration;
            this.elapsed = TimeSpan.Zero;
            this.easing = easing;
            this.apply = apply;
            this.done = done;
            // A zero or negative duration ends at once on the end value, so Update never divides
            // by zero.
            if (duration <= TimeSpan.Zero)
            {
                this.End();
            }
        }

        public void Update(TimeSpan gameTime)
        {
            if (this.apply == null)
            {
                return;
            }

            this.elapsed += gameTime;
            // Half a second into a 2-second tween gives t = 0.25. Easing is applied only before
            // the end, and the end always sets exactly 1.
            float t = Math.Min(1f, (float)(this.elapsed.TotalSeconds / this.duration.TotalSeconds));
            if (t >= 1)
            {
                this.End();
            }
            else
            {
                this.apply(this.easing != null ? this.easing.Ease(t) : t);
            }
        }

        /// <summary>Sets the end value and completes the animation's task.</summary>
        public void End()
        {
            // Fields are cleared before the callbacks, so End acts once per animation and a done
            // that starts a new animation here is not undone.
            Action<float> endApply = this.apply;
            Action endDone = this.done;
            this.apply = null;
            this.done = null;
            if (endApply != null)
            {
                endApply(1);
            }

            if (endDone != null)
            {
                endDone();
            }
        }
    }
}
