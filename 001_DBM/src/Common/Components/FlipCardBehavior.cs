/*
 * Turns a card between face up and face down by rotating its 3D transform about the Y axis over
 * Duration, and plays a slide sound when each turn starts. Face up is a Y rotation of 0 and face
 * down is pi. Turning down animates from 0 to pi, and turning up animates from pi to 2 pi, which
 * looks the same as 0. CreateFaceUpTask and CreateFaceDownTask set the start and end angles and
 * switch the behavior on. Update then advances the angle each frame until the timer reaches
 * Duration, which switches the behavior off and ends the waiting task.
 */
using System;
using static DBM.Resources.Audio;
using DBM.Services;
using DBMGameProject.Storage;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Common.Components
{
    /// <summary>
    /// This component performs the front/back effect on the card.
    /// </summary>
    public class FlipCardBehavior : Behavior
    {
        private const float RADIANS_MIN = 0.0f;
        private const float RADIANS_MID = MathHelper.Pi;
        private const float RADIANS_MAX = 2 * MathHelper.Pi;
        private AudioService audioService;
        [RequiredComponent(false)]
        private Transform3D transform3D;
        private TimeSpan timer;
        /// <summary>
        /// Start and end angle of the current turn; the tasks set both before they switch the
        /// behavior on.
        /// </summary>
        private float fromRadians = float.MaxValue;
        private float toRadians = float.MinValue;
        private bool isFacedUp;

        /// <summary>
        /// Gets or sets the easing function.
        /// </summary>
        public IEasingFunction EasingFunction { get; set; }

        /// <summary>
        /// Gets or sets the duration of the animation.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets the start value of the animation.
        /// </summary>
        public bool IsFaceUp
        {
            get { return isFacedUp; }
            set
            {
                this.isFacedUp = value;
                // Before initialization the stored value is not applied here, because Initialize
                // applies it through ResetFaceUpState.
                if (this.isInitialized)
                {
                    this.ResetFaceUpState();
                }
            }
        }

        public FlipCardBehavior(TimeSpan duration, bool isFacedUp = true)
        {
            this.isFacedUp = isFacedUp;
            // Stays inactive until a turn task switches it on.
            this.IsActive = false;
            this.timer = TimeSpan.Zero;
            this.Duration = duration;
            this.audioService = WaveServices.GetService<AudioService>();
        }

        protected override void Initialize()
        {
            base.Initialize();
            this.ResetFaceUpState();
        }
        
        protected override void Update(TimeSpan gameTime)
        {
            // When the timer reaches Duration, the angle is snapped to the exact end angle, the
            // timer is reset for the next turn, and the behavior switches off, which lets the
            // waiting task complete.
            if (this.timer >= this.Duration)
            {
                this.timer = TimeSpan.Zero;
                this.UpdateLocalPitch(this.toRadians);
                this.IsActive = false;
                return;
            }
            
            float t = (float)(this.timer.TotalSeconds / this.Duration.TotalSeconds);

            if (this.EasingFunction != null)
            {
                t = (float)this.EasingFunction.Ease(t);
            }

            // Each turn covers half a revolution. Starting from 0 with a Duration of 0.4 s and a
            // timer of 0.1 s, and with no easing, t is 0.25 and the pitch is pi/4.
            float pitch = this.fromRadians + (t * RADIANS_MID);
            this.UpdateLocalPitch(pitch);
            this.timer = this.timer.Add(gameTime);
        }

        public ITask CreateFaceUpTask()
        {
            // CreateTask delays the face check until the task runs, so it reads the state left by
            // earlier tasks rather than the state at creation. A card that is already face up gets
            // an empty task.
            return Owner.Scene.CreateTask(() =>
            {
                ITask retValue;
                if (!isFacedUp)
                {
                    retValue = Owner.Scene.CreateActionTask(() =>
                    {
                        fromRadians = RADIANS_MID;
                        toRadians = RADIANS_MAX;
                    isFacedUp = true;
                    timer = TimeSpan.Zero;
                    IsActive = true;
                    audioService.Play(Sfx.ui_card_slide_up, false);
                   }).AndWaitConditionActively(() => !IsActive);
                }
                else
                {
                    retValue = Owner.Scene.CreateEmptyTask();
                }
                return retValue;
            });
        }

        public ITask CreateFaceDownTask()
        {
            return Owner.Scene.CreateTask(() =>
            {
                ITask retValue;
                if (isFacedUp)
                {
                    retValue = Owner.Scene.CreateActionTask(() =>
                    {
                        fromRadians = RADIANS_MIN;
                        toRadians = RADIANS_MID;
                        isFacedUp = false;
                        timer = TimeSpan.Zero;
                        IsActive = true;
                        audioService.Play(Sfx.ui_card_slide_down, false);
                    }).AndWaitConditionActively(() => !IsActive);
                }
                else
                {
                    retValue = Owner.Scene.CreateEmptyTask();
                }
              
                return retValue;
            });
        }
        private void ResetFaceUpState()
        {
            // Snaps the card without animation: 0 for face up and pi for face down.
            var pitch = isFacedUp ? RADIANS_MIN : RADIANS_MID;
            this.UpdateLocalPitch(pitch);
        }

        private void UpdateLocalPitch(float pitch)
        {
            // Only the Y component is replaced, so the X and Z rotation are kept.
            Vector3 localRotation = this.transform3D.LocalRotation;
            localRotation.Y = pitch;
            this.transform3D.LocalRotation = localRotation;
        }
    }
}
