/*
 * Implements the lifecycle shared by tasks. A task starts only from Stopped and ends either
 * through Finish, which raises Completed or Skipped, or through Cancel, which raises Cancelled.
 * HasEnded then blocks any further Run. Subclasses do their work in OnRun and start subtasks with
 * StartChild, so cancelling and skipping propagate down to them. A task that needs frames calls
 * WaitFrames, which registers it with its scene's TaskSceneBehavior; that behavior calls Update
 * each frame until Finish or Cancel unregisters the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace WaveEngine.Extensions.ITasks
{
    /// <summary>
    /// Base of the tasks: a task does nothing until Run, then runs its steps on its scene's frames
    /// and ends once (Completed), when skipped (Skipped, skippable tasks only) or cancelled (Cancelled).
    /// </summary>
    public abstract class TaskBase : ITask
    {
        /// <summary>
        /// Every child started through StartChild, kept even after it ends. Cancel, TrySkip and
        /// Skip cascade over this list.
        /// </summary>
        private readonly List<ITask> childTasks = new List<ITask>();
        /// <summary>
        /// Only ever set to true, so once a skip begins, the rest of the task's life counts as
        /// skipping.
        /// </summary>
        private bool isSkipping;

        protected TaskBase(Scene scene, string taskName)
        {
            this.Scene = scene;
            this.TaskName = taskName;
            this.TaskState = TaskState.Stopped;
        }

        public event Action Completed;
        public event Action Cancelled;
        public event Action Skipped;

        public Scene Scene { get; internal set; }

        public TaskState TaskState { get; private set; }

        public IEnumerable<ITask> ChildTasks
        {
            get { return this.childTasks; }
        }

        public string TaskName { get; private set; }

        /// <summary>Whether TrySkip ends this task at once (set by AsSkippableTask).</summary>
        public bool IsSkippable { get; set; }

        public bool IsRunning
        {
            get { return this.TaskState == TaskState.Running; }
        }

        protected bool IsSkipping
        {
            get { return this.isSkipping; }
        }

        public void Run()
        {
            // Running tasks, finished tasks and cancelled ones (Stopped again but with HasEnded
            // set) all ignore Run.
            if (this.TaskState != TaskState.Stopped || this.HasEnded)
            {
                return;
            }

            this.TaskState = TaskState.Running;
            // The task is only registered when the scene implements ITaskContext.
            var context = this.Scene as ITaskContext;
            if (context != null)
            {
                context.RegisterTask(this);
            }

            this.OnRun();
        }

        public void Cancel()
        {
            if (!this.IsRunning)
            {
                return;
            }

            // Cancel goes back to Stopped rather than Finished. The state is set before the
            // children are cancelled, so their StartChild handlers see the parent no longer
            // running and skip onEnded.
            this.TaskState = TaskState.Stopped;
            this.HasEnded = true;
            TaskSceneBehavior.Unregister(this);
            foreach (var child in this.childTasks.ToArray())
            {
                child.Cancel();
            }

            this.OnCancel();
            Cancelled?.Invoke();
        }

        public bool TrySkip()
        {
            if (!this.IsRunning)
            {
                return false;
            }

            // A skippable task skips itself whole. Otherwise the request goes to each child, and
            // the result is true if any of them skipped.
            if (this.IsSkippable)
            {
                this.Skip();
                return true;
            }

            bool skipped = false;
            foreach (var child in this.childTasks.ToArray())
            {
                skipped |= child.TrySkip();
            }

            return skipped;
        }

        internal bool HasEnded { get; private set; }

        /// <summary>Fast-forwards the task: what is left runs at once (animations jump to their end, waits end).</summary>
        internal void Skip()
        {
            // Returns on re-entry while a skip is in progress.
            if (!this.IsRunning || this.isSkipping)
            {
                return;
            }

            this.isSkipping = true;
            foreach (var child in this.childTasks.ToArray())
            {
                SkipTask(child);
            }

            // Skipping the children can already finish this task through their end handlers, so
            // OnSkip runs only if the task is still running.
            if (this.IsRunning)
            {
                this.OnSkip();
            }
        }

        protected abstract void OnRun();

        /// <summary>Called when skipping a running task whose children are already skipped; must end it.</summary>
        protected virtual void OnSkip()
        {
            // Because isSkipping is set by then, Finish raises Skipped rather than Completed.
            this.Finish();
        }

        protected virtual void OnCancel()
        {
        }

        /// <summary>Called on each frame of the scene while the task waits for frames (see WaitFrames).</summary>
        protected virtual void Update(TimeSpan gameTime)
        {
        }

        /// <summary>
        /// Lets TaskSceneBehavior reach the protected Update.
        /// </summary>
        internal void DoUpdate(TimeSpan gameTime)
        {
            this.Update(gameTime);
        }

        protected void WaitFrames()
        {
            // Only registers the task. The first Update comes from the next scene update, not at
            // once.
            TaskSceneBehavior.Register(this);
        }

        protected void Finish()
        {
            if (!this.IsRunning)
            {
                return;
            }

            this.TaskState = TaskState.Finished;
            this.HasEnded = true;
            TaskSceneBehavior.Unregister(this);
            if (this.isSkipping)
            {
                Skipped?.Invoke();
            }
            else
            {
                Completed?.Invoke();
            }
        }

        /// <summary>Runs a child task (or joins it if it already runs) and calls onEnded once it ends.</summary>
        protected void StartChild(ITask child, Action onEnded)
        {
            this.childTasks.Add(child);
            // For a child that has already ended, onEnded is called synchronously and no handlers
            // are attached.
            if (child.TaskState == TaskState.Finished || (child is TaskBase && ((TaskBase)child).HasEnded))
            {
                onEnded();
                return;
            }

            // The called flag ensures that onEnded runs at most once, and only while the parent
            // still runs.
            bool called = false;
            Action handler = null;
            handler = () =>
            {
                child.Completed -= handler;
                child.Skipped -= handler;
                child.Cancelled -= handler;
                if (!called && this.IsRunning)
                {
                    called = true;
                    onEnded();
                }
            };
            child.Completed += handler;
            child.Skipped += handler;
            child.Cancelled += handler;
            // The handlers are attached before Run, so a child that ends inside Run still reports
            // back.
            child.Run();
            // A child started while the parent is skipping is skipped right after it starts.
            if (this.isSkipping)
            {
                SkipTask(child);
            }
        }

        /// <summary>
        /// A TaskBase child is forced to skip even if it is not skippable. Other ITask
        /// implementations only get TrySkip.
        /// </summary>
        private static void SkipTask(ITask task)
        {
            var taskBase = task as TaskBase;
            if (taskBase != null)
            {
                taskBase.Skip();
            }
            else
            {
                task.TrySkip();
            }
        }
    }

    /// <summary>Gives the running tasks of a scene its frames (it is updated only while the scene is).</summary>
    internal class TaskSceneBehavior : SceneBehavior
    {
        /// <summary>
        /// Holds one behavior per scene. The weak keys let a scene be collected together with its
        /// entry.
        /// </summary>
        private static readonly ConditionalWeakTable<Scene, TaskSceneBehavior> behaviors = new ConditionalWeakTable<Scene, TaskSceneBehavior>();
        /// <summary>
        /// Static, so tasks without a scene are shared across scenes and adopted by whichever
        /// behavior updates first.
        /// </summary>
        private static readonly List<TaskBase> sceneless = new List<TaskBase>();
        private readonly List<TaskBase> tasks = new List<TaskBase>();

        /// <summary>A task with no scene (started on an entity between parents) waits for the next scene that updates its tasks.</summary>
        public static void Register(TaskBase task)
        {
            if (task.Scene == null)
            {
                sceneless.Add(task);
                return;
            }

            TaskSceneBehavior behavior;
            if (!behaviors.TryGetValue(task.Scene, out behavior))
            {
                behavior = new TaskSceneBehavior();
                behaviors.Add(task.Scene, behavior);
                // The behavior is added in PreUpdate order.
                task.Scene.AddSceneBehavior(behavior, SceneBehavior.Order.PreUpdate);
            }

            // Duplicate registrations are ignored.
            if (!behavior.tasks.Contains(task))
            {
                behavior.tasks.Add(task);
            }
        }

        public static void Unregister(TaskBase task)
        {
            sceneless.Remove(task);
            TaskSceneBehavior behavior;
            if (task.Scene != null && behaviors.TryGetValue(task.Scene, out behavior))
            {
                behavior.tasks.Remove(task);
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            foreach (var task in sceneless.ToArray())
            {
                sceneless.Remove(task);
                // The adopted task takes this scene before registering again, so it lands in this
                // behavior's list.
                task.Scene = this.Scene;
                Register(task);
            }

            foreach (var task in this.tasks.ToArray())
            {
                // Skips any task that an earlier task's update in the same pass has unregistered.
                if (this.tasks.Contains(task))
                {
                    task.DoUpdate(gameTime);
                }
            }
        }
    }
}
