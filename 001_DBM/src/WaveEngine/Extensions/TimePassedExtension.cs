/*
 * Wraps an engine timer from WaveServices.TimerFactory and ties it to a scene. The user action is
 * wrapped so it runs only while the scene is not disposed, receives the ScopedTimer itself, and
 * for non-looped timers raises Deleted right after running; BaseScene listens to Deleted to drop
 * the timer from its dictionary. Update and RestartCount replace the engine timer under the same
 * name, and Delete removes it from the factory by that name.
 */
using System;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace WaveEngine.Extensions
{
    public class ScopedTimer
    {
        private Timer internalTimer; 
        private Scene scene;
        private Action<ScopedTimer> internalAction;
        private Action wrapperAction;
        private string name;

        public event EventHandler Deleted;

        public Action<ScopedTimer> Action
        {
            get { return this.internalAction; }
            // Rebuilds the wrapper and hands it to the current engine timer, so the new action is
            // what later ticks run.
            set 
            {
                this.createWrapperAction(value);
                this.internalTimer.Action = this.wrapperAction; 
            }
        }

        private void createWrapperAction(Action<ScopedTimer> value)
        {
            this.internalAction = value;
            this.wrapperAction = () =>
            {
                if (!this.scene.IsDisposed)
                {
                    this.internalAction(this);
                    // Deleted fires after the action returns, so listeners drop the timer only
                    // once its single run is done.
                    if (!this.Looped) this.OnDeleted();
                }
            };
        }

        public TimeSpan InitialInterval 
        { 
            get { return this.internalTimer.InitialInterval; }
            set { this.internalTimer.InitialInterval = value; } 
        }

        /// <summary>
        /// Read-only here; change the interval through Update, which creates a new engine timer.
        /// </summary>
        public TimeSpan Interval 
        { 
            get { return this.internalTimer.Interval; }
        }

        public bool Looped 
        { 
            get { return this.internalTimer.Looped; }
            set { this.internalTimer.Looped = value; }
        }

        public bool PausedWithScene { get; set; }

        public bool MarkedToDelete 
        { 
            get { return this.internalTimer.MarkedToDelete; }
            private set { this.internalTimer.MarkedToDelete = value; } 
        }

        public bool IsPaused 
        { 
            get { return this.internalTimer.IsPaused; }
            set 
            {
                if (value)
                {
                    this.internalTimer.Pause();
                }
                else
                {
                    this.internalTimer.Resume();
                }
            }
        }

        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        
        public ScopedTimer(Scene scene){}

        public ScopedTimer(Scene scopedScene, string name, TimeSpan interval, Action<ScopedTimer> action, bool looped)
        {
            // Scene and Name must be set before Update, because the wrapper checks the scene and
            // the factory registers the timer under Name.
            this.scene = scopedScene;
            this.Name = name;
            this.Update(interval, action, looped);
            // Defaults to pausing with the scene; set false to keep the timer running through
            // BaseScene.Pause.
            this.PausedWithScene = true;
        }

        public void Delete()
        {
            WaveServices.TimerFactory.RemoveTimer(this.Name);
            this.OnDeleted();
        }

        public void RestartCount()
        {
            // Recreates the engine timer with the current InitialInterval and Looped values and
            // the existing wrapper, so counting starts again from the initial interval.
            this.internalTimer = WaveServices.TimerFactory.CreateTimer(this.Name, this.InitialInterval, this.wrapperAction, this.Looped, null); 
            this.internalTimer.InitialInterval = this.InitialInterval;
        }

        public void Update(TimeSpan interval, Action<ScopedTimer> action, bool looped)
        {
            this.createWrapperAction(action);
            this.internalTimer = WaveServices.TimerFactory.CreateTimer(this.Name, interval, this.wrapperAction, looped, null);            
            this.internalTimer.InitialInterval = interval;
        }

        public override bool Equals(object obj)
        {
            // Two wrappers are equal when they hold the same engine timer instance.
            return obj is ScopedTimer && ((ScopedTimer)obj).internalTimer == this.internalTimer;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private void OnDeleted()
        {
            if (this.Deleted != null)
            {
                this.Deleted(this, new EventArgs());
            }
        }
    }
}
