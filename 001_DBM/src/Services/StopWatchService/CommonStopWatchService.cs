/*
 * Runs game countdown timers as a stack in which only the top timer counts down on each update.
 * Timers are pushed by id with a fixed duration from predefinedTimers. The stack is kept ordered
 * by TimerId, so the id decides which timer is on top, not the push order. Update subtracts the
 * frame time, slowed tenfold in slow-down mode for timers that allow it. When the top timer
 * reaches zero it is restarted if IsLooped is set or popped otherwise, and Elapsed is raised with
 * its id. Queries find timers by id, or take the top one for TimerId.AnyTimer.
 */
using System;
using WaveEngine.Common;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework.Services;

namespace DBM.Services.StopWatchService
{
    public class CommonStopWatchService : UpdatableService
    {
        /// <summary>
        /// Raised after the top timer reaches zero, once per cycle when looped, with that timer's
        /// id.
        /// </summary>
        public event EventHandler<TimerId> Elapsed;

        /// <summary>
        /// Duration for each timer id that PushTimer accepts. It is filled once in Initialize.
        /// </summary>
        Dictionary<TimerId, TimeSpan> predefinedTimers;
        /// <summary>
        /// Ordered so that Peek returns the timer with the smallest TimerId value. The stack is
        /// rebuilt on each push rather than modified in place.
        /// </summary>
        Stack<StopWatchTimming> timerStack;

        /// <summary>
        /// With SlowDown, timers that do not set AvoidSlowDown run at a tenth of real speed.
        /// </summary>
        public TimerSpeedDivisor Speed { get; set; }
        public bool IsFastSpeedActive { get; set; }
        public bool IsLooped { get; set; }
        /// <summary>
        /// While true, Update leaves every timer untouched.
        /// </summary>
        public bool IsLocked { get; set; }
        /// <summary>
        /// When true, the top timer stops counting whenever Speed is not its enum default value,
        /// instead of only slowing down.
        /// </summary>
        public bool IsPausedWhenSlowDown { get; set; }

        /// <summary>
        /// TimerId.None when the stack is empty.
        /// </summary>
        public TimerId TopTimerId
        {
            get
            {
                TimerId topTimer = TimerId.None;

                if (timerStack.Any())
                {
                    topTimer = timerStack.Peek().TimerId;
                }

                return topTimer;
            }
        }

        /// <summary>
        /// Pushing an id already on the stack restarts that timer instead of adding a second one.
        /// Either way the timer is set to its predefined duration. The id must be a key of
        /// predefinedTimers, or the indexer throws KeyNotFoundException.
        /// </summary>
        public void PushTimer(TimerId timerId)
        {
            var timer = timerStack.FirstOrDefault(t => t.TimerId == timerId);
            if (timer == null)
            {
                timer = new StopWatchTimming(timerId);
                PushTimer(timer);
            }
            timer.InitialTime = predefinedTimers[timerId];
        }

        /// <summary>
        /// Sets a timer's remaining time directly and then checks the top timer at once, so a zero
        /// value on the top timer fires Elapsed now rather than on the next update. Unknown ids are
        /// ignored.
        /// </summary>
        public void ForceTimerUpdate(TimerId timerId, TimeSpan newRemainingTime)
        {
            var timer = FindTimer(timerId);
            if (timer != null)
            {
                timer.CurrentTime = newRemainingTime;
                CheckTopTimmingHasFinished();
            }
        }

        /// <summary>
        /// Removes the timer only if it is on top. An id further down the stack is left in place.
        /// </summary>
        public void PopTimer(TimerId timerId)
        {
            if (timerStack.Count > 0 && timerStack.Peek().TimerId == timerId)
            {
                timerStack.Pop();
            }
        }

        /// <summary>
        /// Clears all timers and resets the mode flags, but keeps IsPausedWhenSlowDown.
        /// </summary>
        public void ResetAll()
        {
            if (timerStack.Count > 0)
            {
                timerStack.Clear();
            }
            IsLocked = false;
            IsLooped = false;
            IsFastSpeedActive = false;
            Speed = TimerSpeedDivisor.Normal;
        }

        /// <summary>
        /// Remaining time in real seconds at the current speed. For example, 2 s left at the
        /// slow-down factor 0.1 gives 20 s. Returns zero for an unknown id.
        /// </summary>
        public TimeSpan CurrentTimeWithSpeed(TimerId timerId)
        {
            var t = TimeSpan.Zero;

            var timer = FindTimer(timerId);
            if (timer != null)
            {
                var speedFactor = GetSpeedFactor(timer.AvoidSlowDown);

                t = TimeSpan.FromSeconds(timer.CurrentTime.TotalSeconds / speedFactor);
            }


            return t;
        }

        public TimeSpan CurrentTime(TimerId timerId)
        {
            var t = TimeSpan.Zero;

            var timer = FindTimer(timerId);
            if (timer != null)
            {
                t = timer.CurrentTime;
            }
            return t;
        }

        /// <summary>
        /// Fraction of the timer still left, falling from 1 at the start to 0. For example, 15 s
        /// remaining of 30 gives 0.5.
        /// </summary>
        public float CurrentAnimationTime(TimerId timerId)
        {
            var t = 0f;

            var timer = FindTimer(timerId);
            if (timer != null)
            {
                t = (float)timer.CurrentTime.Ticks / (float)timer.InitialTime.Ticks;
            }

            return t;
        }

        /// <summary>
        /// A frozen timer keeps its time while on top, but Update still checks it for completion.
        /// </summary>
        public void FreezeTimer(TimerId timerId)
        {
            var timer = FindTimer(timerId);
            if (timer != null)
            {
                timer.IsFrozen = true;
            }
        }

        public void UnFreezeTimer(TimerId timerId)
        {
            var timer = FindTimer(timerId);
            if (timer != null)
            {
                timer.IsFrozen = false;
            }
        }

        /// <summary>
        /// Only the top timer advances. Timers beneath it keep their remaining time until they
        /// reach the top.
        /// </summary>
        public override void Update(TimeSpan gameTime)
        {
            if (timerStack.Any() && !this.IsLocked)
            {
                var timming = timerStack.Peek();
                if (!timming.IsFrozen)
                {
                    if (!IsPausedWhenSlowDown || Speed == default(TimerSpeedDivisor))
                    {
                        var timmingSpeed = GetSpeedFactor(timming.AvoidSlowDown);
                        // At the 0.1 factor, a 16 ms frame takes 1.6 ms off the timer.
                        timming.CurrentTime -= TimeSpan.FromTicks((long)(gameTime.Ticks * timmingSpeed));
                        // Clamping keeps CurrentTime from going below zero, however long the frame
                        // was.
                        if (timming.CurrentTime < TimeSpan.Zero)
                        {
                            timming.CurrentTime = TimeSpan.Zero;
                        }
                    }
                }

                CheckTopTimmingHasFinished();
            }
        }

        /// <summary>
        /// Peek throws on an empty stack, so this must only be called when the stack has timers,
        /// and both callers ensure that. Looping restores InitialTime. Otherwise the finished timer
        /// is popped before Elapsed runs, so handlers already see the next timer on top.
        /// </summary>
        private void CheckTopTimmingHasFinished()
        {
            var timming = timerStack.Peek();
            if (timming.CurrentTime <= TimeSpan.Zero)
            {
                if (IsLooped)
                {
                    timming.CurrentTime = timming.InitialTime;
                }
                else
                {
                    timerStack.Pop();
                }

                if (Elapsed != null)
                {
                    Elapsed(this, timming.TimerId);
                }
            }
        }

        protected override void Initialize()
        {
            timerStack = new Stack<StopWatchTimming>();
            predefinedTimers = new Dictionary<TimerId, TimeSpan>();
            // Durations per id; BuildPhaseTimer, for example, counts down from 45 s.
            predefinedTimers.Add(TimerId.DiscardResolveTimer, TimeSpan.FromSeconds(30));
            predefinedTimers.Add(TimerId.TriggerResolveTimer, TimeSpan.FromSeconds(20));
            predefinedTimers.Add(TimerId.BuildPhaseTimer, TimeSpan.FromSeconds(45));
            predefinedTimers.Add(TimerId.AdventurePhaseTimer, TimeSpan.FromSeconds(3));
            predefinedTimers.Add(TimerId.SpellBattleTimerSP, TimeSpan.FromSeconds(4));
            predefinedTimers.Add(TimerId.SpellBattleTimerMO, TimeSpan.FromSeconds(12));
            predefinedTimers.Add(TimerId.WaitingJoinRoom, TimeSpan.FromSeconds(45));

            Speed = TimerSpeedDivisor.Normal;
        }

        protected override void Terminate()
        {
        }

        /// <summary>
        /// Sorting by descending TimerId and rebuilding the stack leaves the smallest id on top,
        /// because the Stack constructor pushes items in the order given. The listed ids always run
        /// at full speed in slow-down mode.
        /// </summary>
        void PushTimer(StopWatchTimming timming)
        {
            timerStack.Push(timming);
            timerStack = new Stack<StopWatchTimming>(timerStack.OrderByDescending(t => t.TimerId));

            switch (timming.TimerId)
            {
                case TimerId.BuildPhaseTimer:
                case TimerId.TriggerResolveTimer:
                case TimerId.DiscardResolveTimer:
                case TimerId.WaitingJoinRoom:
                    timming.AvoidSlowDown = true;
                    break;
            }
        }

        /// <summary>
        /// TimerId.AnyTimer means the top timer, and any other id is searched for through the whole
        /// stack. Returns null when the id is not found or the stack is empty.
        /// </summary>
        StopWatchTimming FindTimer(TimerId timerId)
        {
            StopWatchTimming timer = null;

            if (timerStack.Any())
            {
                if (timerId == TimerId.AnyTimer)
                {
                    // Peek timer
                    timer = timerStack.Peek();
                }
                else
                {
                    // Find by id
                    timer = timerStack.FirstOrDefault(t => t.TimerId == timerId);
                }
            }
            return timer;
        }

        /// <summary>
        /// Returns 1 normally, and 0.1 only in SlowDown for timers without AvoidSlowDown.
        /// </summary>
        double GetSpeedFactor(bool avoidSlowDown)
        {
            double speedFactor = 1;

            if (!avoidSlowDown && Speed == TimerSpeedDivisor.SlowDown)
            {
                speedFactor = 0.1;
            }
            return speedFactor;
        }
    }
}
