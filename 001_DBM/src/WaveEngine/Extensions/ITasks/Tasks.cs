using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework;

namespace WaveEngine.Extensions.ITasks
{
    /// <summary>Runs an action (none for an empty task) and completes.</summary>
    internal class ActionTask : TaskBase
    {
        private readonly Action action;

        public ActionTask(Scene scene, Action action, string taskName = "Action")
            : base(scene, taskName)
        {
            this.action = action;
        }

        /// <summary>
        /// Finish follows the action in the same call, so if the action throws, the task does not
        /// finish.
        /// </summary>
        protected override void OnRun()
        {
            if (this.action != null)
            {
                this.action();
            }

            this.Finish();
        }
    }

    /// <summary>Creates its task when it runs (none: completes at once), runs it and completes with it.</summary>
    internal class DeferredTask : TaskBase
    {
        private readonly Func<ITask> createTask;

        public DeferredTask(Scene scene, Func<ITask> createTask, string taskName = "Deferred")
            : base(scene, taskName)
        {
            this.createTask = createTask;
        }

        protected override void OnRun()
        {
            // Called on every run, so each run may build a new task. A null task completes at
            // once.
            ITask task = this.createTask();
            if (task == null)
            {
                this.Finish();
            }
            else
            {
                // The deferred task ends when the task it made ends.
                this.StartChild(task, this.Finish);
            }
        }
    }

    /// <summary>Runs its first task, then the one made by next (none: completes).</summary>
    internal class SequenceTask : TaskBase
    {
        /// <summary>
        /// Internal so LastStepTaskSet can rebuild the chain around its last step.
        /// </summary>
        internal readonly ITask first;
        internal readonly Func<ITask> next;

        public SequenceTask(ITask first, Func<ITask> next)
            : base(first.Scene, "Sequence")
        {
            this.first = first;
            this.next = next;
        }

        protected override void OnRun()
        {
            this.StartChild(this.first, () =>
            {
                // next is called only once first has ended, so it sees the state at that time. A
                // null result ends the chain.
                ITask nextTask = this.next();
                if (nextTask == null)
                {
                    this.Finish();
                }
                else
                {
                    this.StartChild(nextTask, this.Finish);
                }
            });
        }
    }

    /// <summary>Waits a span of game time (the scene's frames).</summary>
    internal class WaitTask : TaskBase
    {
        private readonly TimeSpan duration;
        private TimeSpan elapsed;

        public WaitTask(Scene scene, TimeSpan duration)
            : base(scene, "Wait")
        {
            this.duration = duration;
        }

        protected override void OnRun()
        {
            // A zero or negative duration completes at once, without waiting a frame.
            if (this.duration <= TimeSpan.Zero)
            {
                this.Finish();
            }
            else
            {
                this.WaitFrames();
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Frame times add up, and the task finishes on the first frame that reaches the
            // duration. For example, 1 s at 0.4 s frames ends on the third frame, at 1.2 s.
            this.elapsed += gameTime;
            if (this.elapsed >= this.duration)
            {
                this.Finish();
            }
        }
    }

    /// <summary>Completes once its condition holds, checked when it runs and on each frame.</summary>
    internal class WaitConditionTask : TaskBase
    {
        private readonly Func<bool> condition;

        public WaitConditionTask(Scene scene, Func<bool> condition)
            : base(scene, "WaitCondition")
        {
            this.condition = condition;
        }

        protected override void OnRun()
        {
            // Checked at once, so a condition that already holds completes without waiting a
            // frame.
            if (this.condition())
            {
                this.Finish();
            }
            else
            {
                this.WaitFrames();
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            if (this.condition())
            {
                this.Finish();
            }
        }
    }

    /// <summary>Starts something that calls back when done (behaviour animations, taps).</summary>
    internal class CallbackTask : TaskBase
    {
        private readonly Action<Action> start;
        private readonly Action end;

        /// <param name="start">Starts the work, given the callback that completes the task.</param>
        /// <param name="end">Brings the work to its end at once (on skip) or stops it (on cancel); may be null.</param>
        public CallbackTask(Scene scene, string taskName, Action<Action> start, Action end)
            : base(scene, taskName)
        {
            this.start = start;
            this.end = end;
        }

        protected override void OnRun()
        {
            // Finish is the callback the work calls when it is done.
            this.start(this.Finish);
        }

        /// <summary>
        /// A skip ends the work and completes the task. A cancel only ends the work.
        /// </summary>
        protected override void OnSkip()
        {
            if (this.end != null)
            {
                this.end();
            }

            this.Finish();
        }

        protected override void OnCancel()
        {
            if (this.end != null)
            {
                this.end();
            }
        }
    }

    /// <summary>Tasks run together; WaitAll/WaitAny/WaitPredicate give the task that runs them.</summary>
    internal class ParallelTaskSet : ITaskSet
    {
        private readonly Scene scene;
        private readonly ITask[] tasks;

        public ParallelTaskSet(Scene scene, IEnumerable<ITask> tasks)
        {
            this.scene = scene;
            // Null tasks are dropped, so they are neither run nor awaited.
            this.tasks = tasks.Where(t => t != null).ToArray();
        }

        public ITask WaitAll()
        {
            return new WaitTasksTask(this.scene, this.tasks, this.tasks, false);
        }

        public ITask WaitAny()
        {
            return new WaitTasksTask(this.scene, this.tasks, this.tasks, true);
        }

        /// <summary>Runs all the tasks and completes when those the predicate picks (given true) have ended.</summary>
        public ITask WaitPredicate(Func<bool, ITask[]> waitingTaskPredicate)
        {
            // The predicate is called once, with true. A null result awaits nothing, so the task
            // completes once all tasks have been started.
            return new WaitTasksTask(this.scene, this.tasks, waitingTaskPredicate(true) ?? new ITask[0], false);
        }
    }

    /// <summary>A chain's earlier steps, then its last step and another task together (AndParallely on a chain).</summary>
    internal class LastStepTaskSet : ITaskSet
    {
        private readonly SequenceTask sequence;
        private readonly ITask otherTask;

        public LastStepTaskSet(SequenceTask sequence, ITask otherTask)
        {
            this.sequence = sequence;
            this.otherTask = otherTask;
        }

        public ITask WaitAll()
        {
            return this.Wait(set => set.WaitAll());
        }

        public ITask WaitAny()
        {
            return this.Wait(set => set.WaitAny());
        }

        public ITask WaitPredicate(Func<bool, ITask[]> waitingTaskPredicate)
        {
            return this.Wait(set => set.WaitPredicate(waitingTaskPredicate));
        }

        private ITask Wait(Func<ITaskSet, ITask> wait)
        {
            // next is called only after the chain's earlier steps have ended, so the last step and
            // the other task are made and started together at that point.
            return new SequenceTask(this.sequence.first, () => wait(new ParallelTaskSet(this.sequence.Scene, new[] { this.sequence.next(), this.otherTask })));
        }
    }

    /// <summary>Runs tasks together; completes when all (or any) of the awaited ones have ended.</summary>
    internal class WaitTasksTask : TaskBase
    {
        private readonly ITask[] tasks;
        private readonly ITask[] awaited;
        private readonly bool any;

        public WaitTasksTask(Scene scene, ITask[] tasks, ITask[] awaited, bool any)
            : base(scene, any ? "WaitAny" : "WaitAll")
        {
            this.tasks = tasks;
            this.awaited = awaited;
            this.any = any;
        }

        protected override void OnRun()
        {
            // Shared by all child callbacks, it counts the awaited tasks that have ended.
            int ended = 0;
            foreach (var task in this.tasks)
            {
                bool isAwaited = this.awaited.Contains(task);
                this.StartChild(task, () =>
                {
                    // With any, the first awaited task to end finishes the set. An awaited task
                    // that is not among the tasks is never counted.
                    if (isAwaited && (++ended == this.awaited.Length || this.any))
                    {
                        this.Finish();
                    }
                });
            }

            // When nothing is awaited, the task finishes after all tasks have been started.
            if (this.awaited.Length == 0)
            {
                this.Finish();
            }
        }
    }
}
