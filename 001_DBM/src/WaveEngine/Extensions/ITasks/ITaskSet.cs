/*
 * Produces a task that waits for all tasks, for any task, or for a predicate.
 */
using System;

namespace WaveEngine.Extensions.ITasks
{
    public interface ITaskSet
    {
        ITask WaitAll();

        ITask WaitAny();

        ITask WaitPredicate(Func<bool, ITask[]> waitingTaskPredicate);
    }
}
