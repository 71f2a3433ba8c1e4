/*
 * Scene base class that creates a fixed 2D camera and keeps its own registries of named timers,
 * tasks and scene behaviors. Timers are ScopedTimer objects stored by name; each leaves the
 * dictionary through its Deleted event, and the scene pauses, resumes and deletes them along with
 * its own lifecycle. Tasks drop out of the list once completed, cancelled or skipped. Behavior
 * methods forward to Scene and mirror a list that can be searched by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Input;
using WaveEngine.Components.Cameras;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.UI;

namespace WaveEngine.Extensions
{
    /// <summary>
    /// Scene that adds utility methods for timers, tasks and scene behaviors, and a custom camera.
    /// </summary>
    public class BaseScene : Scene, ITasks.ITaskContext
    {
        private List<ITasks.ITask> tasks;
        /// <summary>
        /// Keyed by timer name; entries are removed by each timer's Deleted handler, not directly.
        /// </summary>
        private Dictionary<string, ScopedTimer> timers;
        private List<SceneBehavior> sceneBehaviors;        
        private WaveEngine.Framework.Services.TouchPanel touchManager;                
        /// <summary>
        /// Null until CreateScene runs, so ClearFlags and BackgroundColor throw if used earlier.
        /// </summary>
        protected FixedCamera2D camera2D;

        public ClearFlags ClearFlags
        {
            get { return camera2D.ClearFlags; }
            set { camera2D.ClearFlags = value; }
        }

        public Color BackgroundColor
        {
            get { return camera2D.BackgroundColor; }
            set { camera2D.BackgroundColor = value; }
        }

        public IEnumerable<ITask> Tasks
        {
            get { return tasks; }
        }

        /// <summary>
        /// Lazy filter evaluated on each enumeration, so it reflects task states at that moment.
        /// </summary>
        public IEnumerable<ITask> RunningTasks
        {
            get { return tasks.Where(task => task.TaskState == WaveEngine.Framework.Services.TaskState.Running); }
        }

        public IEnumerable<SceneBehavior> SceneBehaviors
        {
            get { return sceneBehaviors; }
        }
        
        public BaseScene()
        {
            this.timers = new Dictionary<string, ScopedTimer>();
            this.sceneBehaviors = new List<SceneBehavior>();   
            this.touchManager = WaveEngine.Framework.Services.WaveServices.GetService<WaveEngine.Framework.Services.TouchPanel>();
            this.tasks = new List<ITask>();
        }
        
        protected override void CreateScene()
        {
            this.camera2D = new FixedCamera2D("MainCamera")
            {
                NearPlane = -100.0f,
                FarPlane = 100.0f
            };
            // Subclasses overriding CreateScene must call base so the camera exists before
            // ClearFlags or BackgroundColor is touched.
            EntityManager.Add(this.camera2D);
        }

        /// <summary>
        /// Builds a bottom-right, 1024-wide white label from fixed version text and adds it to the
        /// scene.
        /// </summary>
        private void CreateVersionLabel()
        {
            string appVersion = "RTM 1.6";
            string versionDate = "21/11/2014";
            string finalAppVersion = string.Format("{0} {1}", appVersion, versionDate);

            TextBlock versionLabel = new TextBlock
            {
                Width = 1024,
                Height = 20,
                Text = finalAppVersion,
                Foreground = Color.White,
                TextAlignment = WaveEngine.Components.UI.TextAlignment.Center,
                HorizontalAlignment = WaveEngine.Framework.UI.HorizontalAlignment.Right,
                VerticalAlignment = WaveEngine.Framework.UI.VerticalAlignment.Bottom,
                DrawOrder = 0,
            };

            EntityManager.Add(versionLabel);
        }

        protected override void Dispose(bool disposing)
        {
            // Timers go first, each removed from the engine TimerFactory and from this dictionary,
            // before the scene itself is disposed.
            this.RemoveSceneTimers();
            base.Dispose(disposing);
        }

        public override void Pause()
        {
            base.Pause();
            // Only timers flagged PausedWithScene stop; the others keep counting while the scene
            // is paused.
            foreach (var timer in this.timers.Values)
            {
                if (timer.PausedWithScene)
                {
                    timer.IsPaused = true;
                }
            }
        }

        public override void Resume()
        {
            base.Resume();
            // Every timer is resumed, including ones that Pause skipped or that other code paused.
            foreach (var timer in this.timers.Values)
            {
                timer.IsPaused = false;
            }
        }

        /// <summary>
        /// Pairs with UnsubscribeTouchables; only entities present at call time are covered, so
        /// entities added later need their own subscription.
        /// </summary>
        public void SubscribeTouchables()
        {
            foreach (var entity in EntityManager.AllEntities)
            {
                foreach (var component in entity.Components)
                {
                    if (component is ITouchable)
                    {
                        WaveEngine.Framework.Services.WaveServices.TouchPanel.Subscribe(component as ITouchable);
                    }
                }
            }
        }

        public void UnsubscribeTouchables()
        {
            foreach (var entity in EntityManager.AllEntities)
            {
                foreach (var component in entity.Components)
                {
                    if (component is ITouchable)
                    {
                        WaveEngine.Framework.Services.WaveServices.TouchPanel.Unsubscribe(component as ITouchable);
                    }
                }
            }
        }

        public void RemoveSceneTimers()
        {
            // Counts down because each Delete raises Deleted, whose handler removes that entry
            // from the dictionary; walking backwards keeps the remaining lower positions valid.
            for (int i = this.timers.Count - 1; i >= 0; i--)
            {
                this.timers.Values.ElementAt(i).Delete();
            }
        }

        /// <summary>
        /// Create a timer to execute an action.
        /// </summary>
        /// <param name="name">Timer's name</param>
        /// <param name="interval">Interval of time to execute the Action</param>
        /// <param name="action">Action to execute</param>
        /// <param name="looped">If true, the Action will execute continuously</param>
        public ScopedTimer CreateTimer(string name, TimeSpan interval, Action<ScopedTimer> action, bool looped = false)
        {
            ScopedTimer timer;

            //If exist a timer with same name updates it
            if (!this.timers.ContainsKey(name))
            {
                timer = new ScopedTimer(this, name, interval, action, looped);
                this.timers.Add(name, timer);
                // Ties the dictionary entry to the timer's lifetime; one-shot timers raise Deleted
                // after firing, so they drop out on their own.
                timer.Deleted += (t, o) => this.timers.Remove(((ScopedTimer)t).Name);
            }
            else
            {
                timer = this.timers[name];
                // An existing timer keeps its Deleted subscription; Update only swaps interval,
                // action and looping.
                timer.Update(interval, action, looped);
            }

            return timer;
        }

        /// <summary>
        /// Create a timer to execute an action.
        /// </summary>
        /// <param name="interval">Interval of time to execute the Action</param>
        /// <param name="action">Action to execute</param>
        /// <param name="looped">If true, the Action will execute continuously</param>
        public ScopedTimer CreateTimer(TimeSpan interval, Action<ScopedTimer> action, bool looped = false)
        {
            // A fresh GUID name means this overload never reuses an existing timer.
            return this.CreateTimer(Guid.NewGuid().ToString(), interval, action, looped);
        }

        public void RegisterTask(ITasks.ITask task)
        {
            // Registering the same task twice is ignored, so it is never listed or hooked twice.
            if (!tasks.Contains(task))
            {
                tasks.Add(task);

                // Assigned null first so the lambda can refer to itself and unhook from all three
                // events once any one fires, leaving no handler behind.
                Action removeTask = null;
                removeTask = () =>
                {
                    task.Completed -= removeTask;
                    task.Cancelled -= removeTask;
                    task.Skipped -= removeTask;
                    tasks.Remove(task);
                };

                task.Completed += removeTask;
                task.Cancelled += removeTask;
                task.Skipped += removeTask;
            }
        }
        
        public void AddSceneBehavior(SceneBehavior sceneBehavior, SceneBehavior.Order order)
        {
            // This hides the base method: only calls made through a BaseScene reference also
            // record the behavior, so ones added through a Scene reference are invisible to
            // FindSceneBehavior.
            base.AddSceneBehavior(sceneBehavior, order);
            this.sceneBehaviors.Add(sceneBehavior);
        }

        public void RemoveSceneBehavior(SceneBehavior sceneBehavior)
        {
            base.RemoveSceneBehavior(sceneBehavior);
            this.sceneBehaviors.Remove(sceneBehavior);
        }
                                 
        public T FindSceneBehavior<T>() where T : SceneBehavior
        {
            // Returns the first match in insertion order, or null when none is of type T.
            return this.sceneBehaviors.FirstOrDefault(behavior => behavior is T) as T;
        }

        public IEnumerable<T> FindSceneBehaviors<T>() where T : SceneBehavior
        {
            // Lazy, so the result reflects the list when enumerated, not when called.
            return this.sceneBehaviors.Where(behavior => behavior is T).Select(behavior => behavior as T).Cast<T>();
        }
    }
}
