/*
 * Base for components that show and hide their owner with animation tasks, queuing a new
 * transition behind one still in progress. Show and Hide first check the last task. If it is
 * running or paused, the new transition is chained after it. Otherwise it starts at once, but only
 * when IsVisiblePredicate says the visibility must change. Subclasses supply the disappear
 * animation and the visibility test, and callers pass the appear animation to Show. With
 * IsAutoHideActive, Show arms or restarts a one-minute scene timer that calls Hide, and Hide
 * deletes it.
 */
using System;
using System.Linq;

namespace DBM.Scenes.GamePlay.Components
{
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;

    using ITasks = WaveEngine.Extensions.ITasks;

    public abstract class ShowHideTaskComponent : Component
    {
        [RequiredComponent]
        protected Transform2D transform2D;

        public bool IsAutoHideActive;
        /// <summary>
        /// Set in Initialize; the appear and disappear tasks and the auto-hide timer are created on
        /// this scene, so Show and Hide need Initialize to have run first.
        /// </summary>
        protected BaseScene scene;
        /// <summary>
        /// The most recent transition; its name and state decide whether the next one is queued or
        /// started.
        /// </summary>
        private ITask lastTask;
        private ScopedTimer autoHideTimer;

        public bool IsVisible
        {
            get
            {
                return this.IsVisiblePredicate();
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (!this.isInitialized)
            {
                this.scene = (BaseScene)this.Owner.Scene;
            }
        }

        protected void Show(ITask appearAnimationTask)
        {
            if (lastTask != null && (lastTask.TaskState == TaskState.Paused || lastTask.TaskState == TaskState.Process))
            {
                // An appear is queued only after a task that is not itself an appear and has no
                // child tasks, so repeated Show calls during an appear add nothing.
                if (lastTask.TaskName != "appear" && lastTask.ChildTasks.Count() == 0)
                {
                    // show task, hide is called previously (queuee by task)
                    lastTask = ITasks.TaskFactory.ContinueWith(lastTask, CreateAppearTask(appearAnimationTask));
                }
            }
            else if (!this.IsVisible)
            {
                // show immediate
                lastTask = CreateAppearTask(appearAnimationTask);
                lastTask.Run();
            }

            if (this.IsAutoHideActive)
            {
                if (this.autoHideTimer != null)
                {
                    // Each further Show pushes the auto-hide back by restarting the count.
                    this.autoHideTimer.RestartCount();
                }
                else
                {
                    string timerName = this.Owner.Name + "Disapear";
                    this.autoHideTimer = this.scene.CreateTimer(timerName, TimeSpan.FromMinutes(1), (t) => { this.Hide(); }, false);
                }
            }
        }

        protected void Hide()
        {
            if (lastTask != null && (lastTask.TaskState == TaskState.Paused || lastTask.TaskState == TaskState.Process))
            {
                // A disappear already in progress is not queued a second time.
                if (lastTask.TaskName != "disappear")
                {
                    // If current task is not a disappear task, then queue the task, after current terminates
                    lastTask = ITasks.TaskFactory.ContinueWith(lastTask, CreateDisappearTask());
                }
            }
            else if (this.IsVisible)
            {
                // disappear immediately
                lastTask = CreateDisappearTask();
                lastTask.Run();
            }

            if (this.IsAutoHideActive && autoHideTimer != null)
            {
                // Hiding cancels the pending auto-hide, and the next Show creates a new timer.
                this.autoHideTimer.Delete();
                this.autoHideTimer = null;
            }
        }

        private ITask CreateAppearTask(ITask appearAnimationTask)
        {
            // The "appear" and "disappear" names are what Show and Hide compare against
            // lastTask.TaskName.
            return ITasks.TaskFactory.AsSkippableTask(ITasks.TaskFactory.CreateTask(
                              scene,
                              "appear",
                              appearAnimationTask));
        }

        private ITasks.ITask CreateDisappearTask()
        {
            return ITasks.TaskFactory.AsSkippableTask(ITasks.TaskFactory.CreateTask(
                              scene,
                              "disappear",
                              this.CreateDisappearAnimationTask()));
        }

        protected abstract ITask CreateDisappearAnimationTask();

        protected abstract bool IsVisiblePredicate();
    }
}
