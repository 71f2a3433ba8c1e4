/*
 * A runnable unit bound to a Scene, with a state, child tasks and a name. It declares Completed,
 * Cancelled and Skipped events, and TrySkip reports whether a skip happened.
 */
using System;
using System.Collections.Generic;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace WaveEngine.Extensions.ITasks
{
    public interface ITask
    {
        Scene Scene { get; }

        TaskState TaskState { get; }

        IEnumerable<ITask> ChildTasks { get; }

        string TaskName { get; }

        event Action Completed;
        event Action Cancelled;
        event Action Skipped;

        void Run();

        void Cancel();

        bool TrySkip();
    }
}
