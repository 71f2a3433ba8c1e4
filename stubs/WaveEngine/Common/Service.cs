// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;

namespace WaveEngine.Common
{
    /// <summary>
    /// A service kept by WaveServices: Initialize when registered, Terminate when unregistered.
    /// </summary>
    public abstract class Service
    {
        protected internal virtual void Initialize()
        {
        }

        protected internal virtual void Terminate()
        {
        }
    }

    /// <summary>
    /// A service updated once a frame while registered.
    /// </summary>
    public abstract class UpdatableService : Service
    {
        public abstract void Update(TimeSpan gameTime);
    }

    /// <summary>
    /// The host that runs the game (the Adapter's Application).
    /// </summary>
    public interface IApplication
    {
    }
}
