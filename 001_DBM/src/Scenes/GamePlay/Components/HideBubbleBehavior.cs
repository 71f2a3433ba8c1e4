/*
 * Shows and hides a text bubble on top of a rich-text component. ShowTextTask and HideTextTask
 * build their sequence only when the returned task runs. Each first skips any transition still in
 * progress, then stores the new sequence in currentTransition so the next call can cut it short.
 * Showing hides the bubble, sets the text, then fades and scales it in together, while hiding
 * fades out and then clears the text. Separately, Update fades the bubble out when a new touch
 * begins outside its collider.
 */
using System;

namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Components;

    using WaveEngine.Extensions;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;

    using ITasks = WaveEngine.Extensions.ITasks;

    public class HideBubbleBehavior : Behavior
    {
        [RequiredComponent]
        private Transform2D Transform2D;

        [RequiredComponent]
        private RectangleCollider2D rectangleCollider;

        [RequiredComponent]
        private ScaleEffectBehavior scaleComponent;

        [RequiredComponent]
        private FadeBehavior fadeComponent;

        [RequiredComponent]
        private RitchTextComponent ritchTextComponent;

        private bool touchDetected = false;
        public TimeSpan Duration;
        private ITask currentTransition;

        /// <summary>
        /// The text is set while opacity is 0, so the new content is not seen before the fade and
        /// scale in start.
        /// </summary>
        public ITask ShowTextTask(string text)
        {

            return ITasks.TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                // Only a transition in the Process state is skipped; one that is finished or not
                // started is simply replaced.
                if (this.currentTransition != null && this.currentTransition.TaskState == TaskState.Process)
                {
                    this.currentTransition.TrySkip();
                }

                this.currentTransition = ITasks.TaskFactory.ContinueWith(
                ITasks.TaskFactory.ContinueWith(
                    ITasks.TaskFactory.CreateActionTask(this.Owner.Scene, () => { this.Transform2D.Opacity = 0; }),
                                () => { return this.ritchTextComponent.SetText(text); }),
                () => { return ShowTask(); });

                // Wrapping the chain as skippable lets an outer caller skip this whole sequence at
                // once.
                return ITasks.TaskFactory.AsSkippableTask(currentTransition);
            });
        }

        public ITask HideTextTask()
        {
            return ITasks.TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                if (this.currentTransition != null && this.currentTransition.TaskState == TaskState.Process)
                {
                    this.currentTransition.TrySkip();
                }

                this.currentTransition = ITasks.TaskFactory.ContinueWith(
                                HideTask(),
                                () => { return this.ritchTextComponent.CleanText(); });

                return ITasks.TaskFactory.AsSkippableTask(currentTransition);
            });
        }

        protected override void Update(TimeSpan gameTime)
        {
            // touchDetected makes this an edge check: only the first frame of a touch is tested,
            // so holding a finger outside the bubble does not restart the fade-out every frame.
            if (WaveServices.Input.TouchPanelState.Count > 0)
            {
                if (!this.touchDetected)
                {
                    var touch = WaveServices.Input.TouchPanelState[0].Position;
                    // The raw touch position is converted by the viewport manager before it is
                    // tested against the collider.
                    WaveServices.ViewportManager.RecoverPosition(ref touch);
                    if (!this.rectangleCollider.Contain(touch))
                    {
                        // This fade-out is not stored in currentTransition, so a later show or
                        // hide call does not skip it.
                        this.HideTask().Run();
                    }
                }

                this.touchDetected = true;
            }
            else
            {
                this.touchDetected = false;
            }
        }

        private ITask ShowTask()
        {
            // WaitAll makes the returned task finish only after both the fade and the scale have
            // completed.
            return ITasks.TaskFactory.CreateParallelTasks(
            this.Owner.Scene,
            () => { return this.fadeComponent.CreateFadeInTask(); },
            () => { return this.scaleComponent.CreateScaleInTask(); }).WaitAll();

        }

        private ITask HideTask()
        {
            return this.fadeComponent.CreateFadeOutTask();
        }
    }
}
