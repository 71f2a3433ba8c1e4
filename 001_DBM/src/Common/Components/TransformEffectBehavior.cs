using System;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Components
{
    public class TransformEffectBehavior : Behavior
    {
        /// <summary>
        /// Represent the time to transform from fromOpacity to toOpacity
        /// </summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// Starting value for position X and Y.
        /// </summary>
        public Vector2 fromPosition { get; set; }

        /// <summary>
        /// Final value for position X and Y.
        /// </summary>
        public Vector2 toPosition { get; set; }

        /// <summary>
        /// Starting value for Scale X and Y.
        /// </summary>
        float fromScale { get; set; }

        /// <summary>
        /// Final value for Scale X and Y
        /// </summary>
        float toScale { get; set; }

        /// <summary>
        /// Starting Opacity value
        /// </summary>
        float fromOpacity { get; set; }

        /// <summary>
        /// Final Opacity value
        /// </summary>
        float toOpacity { get; set; }

        /// <summary>
        /// Staring rotation value
        /// </summary>
        float fromRotation { get; set; }

        /// <summary>
        /// Final rotation value
        /// </summary>
        float toRotation { get; set; }

        /// <summary>
        /// The function that sets how fromValue transitions to toValue over time
        /// </summary>
        public IEasingFunction EasingFunction { get; set; }

        /// <summary>
        /// Transform2D registered
        /// </summary>
        [RequiredComponent]
        private Transform2D transform;

        private TimeSpan currentTime;

        public TransformEffectBehavior(TimeSpan duration)
        {
            this.Duration = duration;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Starting at MaxValue makes the first Update see an elapsed run, switch the behavior
            // off and reset the time to zero. The behavior therefore stays idle until ApplyEffect
            // activates it.
            if (!isInitialized)
            {
                this.currentTime = TimeSpan.MaxValue;
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // A zero Duration stops here at once, so the division below never runs with a zero
            // divisor.
            if (this.currentTime >= this.Duration)
            {
                this.IsActive = false;
                this.currentTime = TimeSpan.Zero;
                return;
            }

            // Fraction of the run elapsed, from 0 up to just under 1. For example, 0.25 s into a
            // 0.5 s run gives t = 0.5.
            float t = (float)(this.currentTime.TotalSeconds / this.Duration.TotalSeconds);

            if (EasingFunction != null)
            {
                t = (float)this.EasingFunction.Ease(t);
            }

            //Transition Position
            if (Math.Abs((this.fromPosition - this.toPosition).Length()) > 0)
            {
                var newLocalPosition = Vector2.Lerp(this.fromPosition, this.toPosition, t);
                this.transform.X = newLocalPosition.X;
                this.transform.Y = newLocalPosition.Y;
            }

            //Transition Opacity
            if (Math.Abs(this.fromOpacity - this.toOpacity) > 0)
            {
                var newOpacityValue = MathHelper.Lerp(this.fromOpacity, this.toOpacity, t);
                this.transform.Opacity = newOpacityValue;
            }

            //Transition Scale
            if (Math.Abs(this.fromScale - this.toScale) > 0)
            {
                var newScalelValue = MathHelper.Lerp(this.fromScale, this.toScale, t);
                this.transform.XScale = newScalelValue;
                this.transform.YScale = newScalelValue;
            }

            //Transition Rotation
            if (Math.Abs(this.fromRotation - this.toRotation) > 0)
            {
                var newRotationValue = MathHelper.Lerp(this.fromRotation, this.toRotation, t);
                this.transform.LocalRotation = newRotationValue;
            }

            // Time advances after the values are applied, so the first active frame uses t = 0.
            currentTime = currentTime + gameTime;
        }

        public ITask ApplyEffect(Vector2? toPosition = null, float fromOpacity = 0, float toOpacity = 0, float fromScale = 0, float toScale = 0, float fromRotation = 0, float toRotation = 0)
        {
            if (toPosition.HasValue)
            {
                // The move starts from wherever the transform is now, not from a stored value.
                this.fromPosition = new Vector2(this.transform.X, this.transform.Y);
                this.toPosition = toPosition.Value;
            }
            else
            {
                // Equal start and end points keep Update from moving the entity.
                this.fromPosition = Vector2.Zero;
                this.toPosition = Vector2.Zero;
            }

            this.fromRotation = fromRotation;
            this.fromScale = fromScale;
            this.fromOpacity = fromOpacity;
            this.toRotation = toRotation;
            this.toScale = toScale;
            this.toOpacity = toOpacity;

            // The task activates the behavior, then completes once Update switches it off at the
            // end of the run.
            return TaskFactory.AndWaitConditionActively(
                  TaskFactory.CreateActionTask(this.Owner.Scene, () =>
                  {
                      this.IsActive = true;
                  }),
                  () => !this.IsActive);

        }
    }
}
