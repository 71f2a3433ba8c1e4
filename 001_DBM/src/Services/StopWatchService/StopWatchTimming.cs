/*
 * Holds the state of one countdown for CommonStopWatchService, which reads and writes its public
 * fields directly.
 */
using System;

namespace DBM.Services.StopWatchService
{
    class StopWatchTimming
    {
        TimeSpan initialTime;
        public TimeSpan InitialTime
        {
            get
            {
                return initialTime;
            }
            // Setting the duration also resets CurrentTime to it, so assigning InitialTime
            // restarts the countdown.
            set
            {
                this.initialTime = value;
                CurrentTime = initialTime;
            }
        }
        public TimeSpan CurrentTime;
        public TimerId TimerId;
        public bool IsFrozen;
        public bool AvoidSlowDown;

        public StopWatchTimming(TimerId timerId)
        {
            this.TimerId = timerId;
        }
    }
}
