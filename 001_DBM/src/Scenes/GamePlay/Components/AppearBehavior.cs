/*
 * Plays a short appear animation on the entity's Transform2D and lets callers await it as a task.
 * AppearIn switches the behavior on and resets the clock. Update then eases opacity and scale each
 * frame for 0.2 s and switches itself off, which completes the task AppearIn returned. AppearOut
 * skips the animation and hides the entity at once. Initialize leaves the entity invisible and the
 * behavior off until AppearIn is called.
 */
using System;
using DBM.Extensions;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.GamePlay.Components
{
    public class AppearBehavior : Behavior
    {
        [RequiredComponent]
        private Transform2D transform2D;
        private TimeSpan timerAccum;

        private readonly CubicEase ease = new CubicEase { EasingMode = EasingMode.EaseInOut };
        private readonly float opacityMin = 1f;
        private readonly float opacityMax = 0.5f;

        private readonly Vector2 scaleMax = new Vector2(1.3f);
        private readonly Vector2 scaleMin = new Vector2(0.8f);

        private readonly TimeSpan duration = TimeSpan.FromSeconds(0.2f);

        public bool ZoomIn { get; private set; }

        protected override void Update(TimeSpan gameTime)
        {
            // The step is applied before the frame time is added, so the first frame uses factor 0
            // and the last applied frame is the last one whose elapsed time was still under
            // duration.
            if (timerAccum < duration)
            {
                ApplyTransition();
                timerAccum += gameTime;
            }
            else
            {
                IsActive = false;
            }
        }

        private void ApplyTransition()
        {
            // At 100 ms of 200 ms the ratio is 0.5, which the symmetric in-out cubic keeps at 0.5,
            // giving opacity 0.75 and scale 1.05.
            var factor = (float)ease.Ease(timerAccum.TotalMilliseconds / duration.TotalMilliseconds);
            if (!ZoomIn) factor = 1f - factor;

            var opacity = MathHelper.Lerp(opacityMax, opacityMin, factor);
            transform2D.Opacity = MathHelper.Clamp(opacity, 0, 1);

            if (ZoomIn)
            {
                var scale = Vector2.Lerp(scaleMin, scaleMax, factor);
                transform2D.Scale = scale;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (!isInitialized)
            {
                transform2D.Opacity = 0;

                IsActive=false;
                timerAccum = TimeSpan.Zero;
            }
        }

        public ITask AppearIn()
        {
            // The returned task finishes only once Update has run the full duration and cleared
            // IsActive.
            return TaskFactory.AndWaitConditionActively(TaskFactory.CreateActionTask(Owner.Scene, () =>
            {
                IsActive = true;

                timerAccum = TimeSpan.Zero;
                ZoomIn = true;
            }), () => !IsActive);
        }

        public ITask AppearOut()
        {
            return TaskFactory.CreateActionTask(Owner.Scene, () =>
            {
                transform2D.Opacity = 0;
                IsActive=false;
            });
        }
    }
}
