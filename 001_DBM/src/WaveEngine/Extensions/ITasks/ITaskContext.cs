/*
 * Internal registry where tasks are registered and can be listed back.
 */
using System.Collections.Generic;

namespace WaveEngine.Extensions.ITasks
{
    internal interface ITaskContext
    {
        void RegisterTask(ITask task);

        IEnumerable<ITask> Tasks { get; }
    }
}
