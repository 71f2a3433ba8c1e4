/*
 * Slides the entity between its starting local position and a point 300 units below it, or above
 * it when DirectionUp is set. A BackEase with amplitude 0.4 gives a slight overshoot. ammount runs
 * from 1 (at the start position) to 0 (fully displaced). Changing IsVisible reactivates the
 * behavior, Update moves ammount toward the target end at 1/Duration per second, and the behavior
 * deactivates itself at either end. JumpTask wraps this so a task completes when the slide
 * finishes.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.GamePlay.Components
{
    public class JumpBehavior : Behavior
    {
        [RequiredComponent] protected Transform2D transform2D;

        //Properties
        public bool DirectionUp { get; set; }

        public bool InitHide { get; set; }

        private bool isVisible;
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    // Reactivating restarts Update, which moves from the current ammount toward
                    // the new end.
                    this.IsActive = true;
                }
            }
        }

        public TimeSpan Duration { get; set; }

        //Members
        private readonly int DISPLACEMENT_DISTANCE = 300;
        private Vector2 initialPosition;
        private Vector2 relativePosition;
        private float ammount;
        private BackEase ease;

        protected override void Initialize()
        {
            base.Initialize();

            if (!this.isInitialized)
            {
                this.isVisible = !this.InitHide;
                this.initialPosition = this.transform2D.LocalPosition;
                this.ammount = 1f;
                // Overwrites any Duration set before the first initialization with 0.5 seconds.
                this.Duration = TimeSpan.FromSeconds(0.5f);
                this.ease = new BackEase() { Amplitude = 0.4f };
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            float direction = this.isVisible ? 1f : -1f;
            // The displacement distance cancels out, leaving frame seconds divided by Duration: a
            // 0.016 s frame with a 0.5 s Duration advances ammount by 0.032.
            var velocity = gameTime.TotalSeconds * (DISPLACEMENT_DISTANCE / this.Duration.TotalSeconds) / DISPLACEMENT_DISTANCE;
            this.ammount += direction * (float)velocity;

            if (this.ammount < 0 || this.ammount > 1)
            {
                this.ammount = MathHelper.Clamp(this.ammount, 0, 1);
                // The behavior stops only after overshooting an end and being clamped, so the
                // final frame lands exactly on 0 or 1.
                this.IsActive = false;
            }

            // An eased ammount of 1 gives an offset of 0 (the start position), and 0 gives the
            // full 300.
            this.relativePosition.Y = MathHelper.Lerp((float)DISPLACEMENT_DISTANCE, 0f, (float)this.ease.Ease(this.ammount));
            var resultPosition = this.initialPosition + this.relativePosition;
            if (this.DirectionUp)
            {
                resultPosition = this.initialPosition - this.relativePosition;
            }

            this.transform2D.LocalPosition = resultPosition;
        }

        public ITask JumpTask(bool nextVisibilityValue)
        {
            // Sets the visibility, then waits actively until Update has deactivated the behavior.
            return TaskFactory.AndWaitConditionActively(TaskFactory.CreateActionTask(this.Owner.Scene, () =>
            {
                this.IsVisible = nextVisibilityValue;
            }), () =>
            {
                return !this.IsActive;
            });
        }
    }
}
