using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace WaveEngine.Extensions.ITasks
{
    /// <summary>
    /// Creates the tasks of a scene and chains them. A chained task starts its parts when it runs;
    /// continuing a task that already runs starts the continuation at once.
    /// </summary>
    public static class TaskFactory
    {
        #region Scene tasks
        /// <summary>
        /// The function is called only when the task runs, so it sees the scene as it is then, not
        /// at creation.
        /// </summary>
        public static ITask CreateTask(this Scene scene, Func<ITask> createTask)
        {
            return new DeferredTask(scene, createTask);
        }

        /// <summary>
        /// Wraps an existing task so it runs under the given name.
        /// </summary>
        public static ITask CreateTask(this Scene scene, string taskName, ITask task)
        {
            return new DeferredTask(scene, () => task, taskName);
        }

        public static ITask CreateActionTask(this Scene scene, Action action)
        {
            return new ActionTask(scene, action);
        }

        public static ITask CreateEmptyTask(this Scene scene)
        {
            // With no action, the task completes as soon as it runs.
            return new ActionTask(scene, null, "Empty");
        }

        public static ITask CreateWaitTask(this Scene scene, TimeSpan duration)
        {
            return new WaitTask(scene, duration);
        }

        public static ITask CreateWaitConditionTask(this Scene scene, Func<bool> condition)
        {
            return new WaitConditionTask(scene, condition);
        }

        /// <summary>Runs the task if the condition holds when it starts; else completes.</summary>
        public static ITask CreateConditionTask(this Scene scene, Func<bool> condition, ITask task)
        {
            return new DeferredTask(scene, () => condition() ? task : null, "Condition");
        }

        /// <summary>Completes on the next tap on the gestures.</summary>
        public static ITask CreateWaitTapTask(this Scene scene, TouchGestures touchGestures)
        {
            // Declared outside the lambda so the Then step removes the same delegate that was
            // added.
            EventHandler<GestureEventArgs> handler = null;
            return new CallbackTask(
                scene,
                "WaitTap",
                done =>
                {
                    // The tap handler is added only when the task runs, not when it is created.
                    handler = (s, e) => done();
                    touchGestures.TouchTap += handler;
                },
                null)
                .Then(() => touchGestures.TouchTap -= handler);
        }

        public static ITaskSet CreateParallelTasks(this Scene scene, IEnumerable<ITask> tasks)
        {
            return new ParallelTaskSet(scene, tasks);
        }

        public static ITaskSet CreateParallelTasks(this Scene scene, params ITask[] tasks)
        {
            return new ParallelTaskSet(scene, tasks);
        }

        /// <summary>The tasks made by the given functions run together.</summary>
        public static ITaskSet CreateParallelTasks(this Scene scene, params Func<ITask>[] createTasks)
        {
            // Each function is deferred, so every task is made only when the set starts it.
            return new ParallelTaskSet(scene, createTasks.Select(create => scene.CreateTask(create)));
        }
        #endregion

        #region Chaining
        public static ITask ContinueWith(this ITask task, ITask nextTask)
        {
            return Chain(task, () => nextTask);
        }

        public static ITask ContinueWith(this ITask task, Func<ITask> createNextTask)
        {
            return Chain(task, createNextTask);
        }

        public static ITask ContinueWith(this ITask task, Action action)
        {
            return Chain(task, () =>
            {
                action();
                return null;
            });
        }

        /// <summary>After the task, the given tasks run together.</summary>
        public static ITaskSet ContinueWith(this ITask task, params ITask[] nextTasks)
        {
            return task.ContinueWith((IEnumerable<ITask>)nextTasks);
        }

        public static ITaskSet ContinueWith(this ITask task, IEnumerable<ITask> nextTasks)
        {
            // Each task becomes a function that returns it, so one overload does the work.
            return task.ContinueWith(nextTasks.Select(next => (Func<ITask>)(() => next)).ToArray());
        }

        /// <summary>After the task, the tasks made by the given functions run together.</summary>
        public static ITaskSet ContinueWith(this ITask task, params Func<ITask>[] createNextTasks)
        {
            // Every continuation is its own chain after the same task. With no next tasks, the set
            // holds the task itself, so waiting on the set still waits for the task.
            var continuations = createNextTasks.Select(create => task.ContinueWith(create)).ToArray();
            return new ParallelTaskSet(task.Scene, continuations.Length > 0 ? continuations : new[] { task });
        }

        /// <summary>After the task, waits the given game time.</summary>
        public static ITask Delay(this ITask task, TimeSpan delay)
        {
            return Chain(task, () => new WaitTask(task.Scene, delay));
        }

        /// <summary>After the task, waits (checking each frame) until the condition holds.</summary>
        public static ITask AndWaitConditionActively(this ITask task, Func<bool> condition)
        {
            return Chain(task, () => new WaitConditionTask(task.Scene, condition));
        }

        /// <summary>After the task, runs the next one if the condition then holds.</summary>
        public static ITask ContinueIfCondition(this ITask task, Func<bool> condition, ITask nextTask)
        {
            // The condition is checked once the task has ended, not when the chain is built.
            return Chain(task, () => condition() ? nextTask : null);
        }

        /// <summary>Runs the other task together with the task; with a chain (ContinueWith, Delay...), together with its last step, after the earlier ones.</summary>
        public static ITaskSet AndParallely(this ITask task, ITask otherTask)
        {
            var sequence = task as SequenceTask;
            // A chain hands its last step to LastStepTaskSet, so the other task starts only after
            // the earlier steps.
            return sequence != null ? new LastStepTaskSet(sequence, otherTask) : (ITaskSet)new ParallelTaskSet(task.Scene, new[] { task, otherTask });
        }

        /// <summary>As AndParallely, if the condition holds when the other task starts.</summary>
        public static ITaskSet AndParallelyIfCondition(this ITask task, Func<bool> condition, ITask otherTask)
        {
            return task.AndParallely(task.Scene.CreateConditionTask(condition, otherTask));
        }

        /// <summary>Lets TrySkip end the task at once: the rest of its steps run without waiting.</summary>
        public static ITask AsSkippableTask(this ITask task)
        {
            var taskBase = task as TaskBase;
            // A TaskBase is flagged in place and returned, so the flag holds wherever that
            // instance is used. Other tasks get a skippable wrapper.
            if (taskBase != null)
            {
                taskBase.IsSkippable = true;
                return task;
            }

            return new DeferredTask(task.Scene, () => task, task.TaskName) { IsSkippable = true };
        }
        #endregion

        /// <summary>
        /// Runs the action once, whichever of completion, skip or cancel comes first, because the
        /// handler detaches itself from all three events.
        /// </summary>
        private static ITask Then(this ITask task, Action whenEnded)
        {
            Action handler = null;
            handler = () =>
            {
                task.Completed -= handler;
                task.Skipped -= handler;
                task.Cancelled -= handler;
                whenEnded();
            };
            task.Completed += handler;
            task.Skipped += handler;
            task.Cancelled += handler;
            return task;
        }

        private static ITask Chain(ITask task, Func<ITask> next)
        {
            var sequence = new SequenceTask(task, next);
            // If the task is already running, the chain is started at once rather than waiting for
            // a later Run.
            if (task.TaskState == TaskState.Running)
            {
                sequence.Run();
            }

            return sequence;
        }
    }
}
