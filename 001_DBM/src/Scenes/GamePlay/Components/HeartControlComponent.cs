/*
 * Drives a heart indicator that shows a number and fades in or out as that number changes. A value
 * equal to the optional hideValue fades the heart out, and any other value fades it in while the
 * text changes. UpdateDamageTask returns a deferred task. When that task runs, it skips any
 * refresh still playing so the newest value wins, and removing the component skips it as well.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Entities;
    using ExitGames.Client.Photon;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.UI;

    public class HeartControlComponent : Component
    {
        [RequiredComponent]
        private Transform2D transform2D;

        [RequiredComponent]
        private FadeBehavior fadeBehavior;
        private UpdatableTextBlock updatableTextBlock;

        private Scene scene;
        /// <summary>
        /// Value at which the heart is hidden; null means no value hides it.
        /// </summary>
        private int? hideValue;

        private ITask refreshTask;

        public bool DoTextFadeAnimation { get; set; }

        public int Value { get; private set; }

        /// <summary>
        /// Value starts at hideValue when one is given and at zero otherwise.
        /// </summary>
        public HeartControlComponent(UpdatableTextBlock utb, int? hideValue)
        {
            this.updatableTextBlock = utb;
            this.hideValue = hideValue;
            if (hideValue.HasValue)
            {
                this.Value = hideValue.Value;
            }

            this.DoTextFadeAnimation = true;
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            this.scene = this.Owner.Scene;
            // Starts fully transparent, so nothing shows until an update fades it in.
            this.transform2D.Opacity = 0f;
        }

        public ITask UpdateDamageTask(int newValue)
        {
            // The work runs only when the returned task runs, so Value and refreshTask change at
            // that point, not when this method is called.
            return TaskFactory.CreateTask(this.scene, () =>
            {
                // Skip current task when new attack arrives
                if (this.refreshTask != null && this.refreshTask.TaskState != WaveEngine.Framework.Services.TaskState.Stopped)
                {
                    this.refreshTask.TrySkip();
                }
                
                ITask newTask = TaskFactory.CreateEmptyTask(this.scene);

                // With hideValue 0, a new value of 0 fades the heart out and leaves the text as it
                // was. A value of 3 fades it in and sets the text to "3", with the fade and the
                // text change running in parallel and finishing together.
                if (this.hideValue.HasValue && this.hideValue == newValue)
                {
                    newTask = newTask.ContinueWith(this.fadeBehavior.CreateFadeOutTask()).AsSkippableTask(); // Hide
                }
                else
                {
                    newTask = newTask.ContinueWith(this.fadeBehavior.CreateFadeInTask())
                                      .AsSkippableTask()
                                     .AndParallely(this.updatableTextBlock.CreateUpdateTask(newValue.ToString(), this.DoTextFadeAnimation)) // Show and change text
                                     .WaitAll()
                                     .AsSkippableTask();
                }

                this.Value = newValue;
                this.refreshTask = newTask;

                return newTask;
            });

            
        }

        protected override void DeleteDependencies()
        {
            // Skips a refresh that is still in progress before the component is detached.
            if (this.refreshTask != null && this.refreshTask.TaskState != WaveEngine.Framework.Services.TaskState.Stopped)
            {
                this.refreshTask.TrySkip();
            }

            base.DeleteDependencies();
        }
        
    }
}
