/*
 * Counts time while active and raises TimeIsUp once the count passes Duration. It then stops or,
 * with looping on, starts again from zero. Run and Stop raise TimeStart and TimeStoped only when
 * the timer changes between started and stopped, so repeated calls do not repeat the events.
 */
using System;
using WaveEngine.Framework;

namespace DBM.Common.Components
{
    public class SimpleTimerBehavior : Behavior
    {
        private TimeSpan currentTimer;

        public TimeSpan Duration { get; set; }
        public EventHandler TimeIsUp;
        public EventHandler TimeStoped;
        public EventHandler TimeStart;
        public bool TimeIsUpRaised = false;

        private bool isLoopEnable;
        public bool IsLoopEnable
        {
            get { return this.isLoopEnable; }
            set { this.isLoopEnable = value; }
        }

        private bool timeHasStarted = false;

        public SimpleTimerBehavior(TimeSpan duration) 
        {
            this.Duration = duration;
            // Stop leaves the timer inactive, and no event fires because it has not started.
            this.Stop();
        }

        protected override void Update(TimeSpan gameTime)
        {
            this.currentTimer += gameTime;

            if (this.currentTimer > this.Duration) 
            {
                this.TimeIsUpRaised = true;
                
                if (!this.isLoopEnable)
                {
                    this.IsActive = false;
                }

                // The count restarts from zero instead of keeping the overshoot, so with a
                // Duration of 1 s a frame landing at 1.02 s starts the next cycle at 0.
                this.currentTimer = TimeSpan.Zero;
                if (this.TimeIsUp != null)
                {
                    this.TimeIsUp(this, EventArgs.Empty);
                }
            }
        }

        public void Stop()
        {
            this.IsActive = false;
            if (this.timeHasStarted && TimeStoped != null)
            {
                TimeStoped(this, EventArgs.Empty);
            }

            this.currentTimer = TimeSpan.Zero;
            this.timeHasStarted = false;
        }

        public void Run()
        {
            this.IsActive = true;
            if (!this.timeHasStarted && TimeStart != null)
            {
                TimeStart(this, EventArgs.Empty);
            }

            // TimeIsUpRaised is cleared on each Run, so it only reports an expiry since the last
            // Run.
            this.TimeIsUpRaised = false;            
            this.timeHasStarted = true;
        }
    }
}
