// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Framework;

namespace WaveEngine.Framework.Services
{
    /// <summary>
    /// A timer on game time: Action runs when Interval (the time left) reaches zero; a looped timer then starts
    /// again from InitialInterval, another one is removed. A timer given a scene does not run while the scene
    /// is paused and is removed once the scene is disposed.
    /// </summary>
    public class Timer
    {
        internal Timer(string name, TimeSpan interval, Action action, bool looped, Scene scene)
        {
            this.Name = name;
            this.InitialInterval = interval;
            this.Interval = interval;
            this.Action = action;
            this.Looped = looped;
            this.Scene = scene;
        }

        public string Name { get; private set; }

        public TimeSpan InitialInterval { get; set; }

        public TimeSpan Interval { get; private set; }

        public Action Action { get; set; }

        public bool Looped { get; set; }

        public bool MarkedToDelete { get; set; }

        public bool IsPaused { get; private set; }

        internal Scene Scene { get; private set; }

        public void Pause()
        {
            this.IsPaused = true;
        }

        public void Resume()
        {
            this.IsPaused = false;
        }

        /// <summary>Advances the timer; true when it is done and must be removed.</summary>
        internal bool Advance(TimeSpan gameTime)
        {
            if (this.MarkedToDelete || (this.Scene != null && this.Scene.IsDisposed))
            {
                return true;
            }

            if (this.IsPaused || (this.Scene != null && this.Scene.IsPaused))
            {
                return false;
            }

            this.Interval -= gameTime;
            if (this.Interval > TimeSpan.Zero)
            {
                return false;
            }

            this.Interval = this.InitialInterval;
            if (!this.Looped)
            {
                this.MarkedToDelete = true;
            }

            if (this.Action != null)
            {
                this.Action();
            }

            return this.MarkedToDelete;
        }
    }

    /// <summary>Creates the timers (by name: a new timer replaces one of the same name) and runs them each frame.</summary>
    public class TimerFactory : Service
    {
        private readonly List<Timer> timers = new List<Timer>();

        public Timer CreateTimer(string name, TimeSpan interval, Action action, bool looped = false, Scene scene = null)
        {
            this.RemoveTimer(name);
            var timer = new Timer(name, interval, action, looped, scene);
            this.timers.Add(timer);
            return timer;
        }

        public Timer CreateTimer(TimeSpan interval, Action action, bool looped = false, Scene scene = null)
        {
            return this.CreateTimer(Guid.NewGuid().ToString(), interval, action, looped, scene);
        }

        public void RemoveTimer(string name)
        {
            foreach (Timer timer in this.timers.Where(t => t.Name == name).ToArray())
            {
                timer.MarkedToDelete = true;
                this.timers.Remove(timer);
            }
        }

        /// <summary>Runs the timers (once a frame, by Game.UpdateFrame).</summary>
        internal void Update(TimeSpan gameTime)
        {
            foreach (Timer timer in this.timers.ToArray())
            {
                if (this.timers.Contains(timer) && timer.Advance(gameTime))
                {
                    this.timers.Remove(timer);
                }
            }
        }
    }
}
