/*
 * Detects a long press on its entity. A touch press starts a timer, and any move or release stops
 * and clears it. If the press is held past Duration, the TimeIsUp event is raised with the gesture
 * arguments stored from the press. The timer only counts while the behavior is active, so Start
 * and Reset turn the count on and off. HasLaunch tells callers whether the last press ended as a
 * long press, and each new press clears it.
 */
using System;
using DBM.Common.Entities;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;

namespace DBM.Common.Components
{
    /// <summary>
    /// Class LongTouchBehavior. 
    /// This behavior class manage the long touch
    /// </summary>
    public class LongTouchBehavior : Behavior
    {
        [RequiredComponent]
        protected TouchGestures TouchGestures;

        private TimeSpan currentTimer;        
        private CardCarrouselEntity carrusel;
        public bool HasLaunch = false;
        private GestureEventArgs gestureEventArgs;

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The duration.</value>
        public TimeSpan Duration { get; set; }

        public event EventHandler TimeIsUp;

        /// <summary>
        /// Initializes a new instance of the <see cref="LongTouchBehavior" /> class.
        /// </summary>
        /// <param name="duration">The duration.</param>
        public LongTouchBehavior(CardCarrouselEntity carrusel, TimeSpan duration)
        {
            this.carrusel = carrusel;
            this.Duration = duration;
            // Reset leaves the behavior inactive, so nothing counts until the first press.
            this.Reset();
        }

        /// <summary>
        /// Resolves the dependencies.
        /// </summary>
        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            // The handlers added here are removed in DeleteDependencies.
            this.TouchGestures.TouchPressed += this.TouchGestures_TouchPressed;
            this.TouchGestures.TouchReleased += this.TouchGestures_TouchReleased;
            this.TouchGestures.TouchMoved += TouchGestures_TouchMoved;
        }

        void TouchGestures_TouchMoved(object sender, GestureEventArgs e)
        {
            // Any movement cancels the press, so a drag never becomes a long touch.
            Reset();
        }

        void TouchGestures_TouchReleased(object sender, GestureEventArgs e)
        {
            gestureEventArgs = e;
            Reset();
        }

        void TouchGestures_TouchPressed(object sender, GestureEventArgs e)
        {
            HasLaunch = false;
            gestureEventArgs = e;
            Start();
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        protected override void Update(TimeSpan gameTime)
        {            
            this.currentTimer += gameTime;

            if (this.currentTimer > this.Duration)
            {
                // The timer resets before the event, so one press fires at most once. The event is
                // skipped, and HasLaunch stays false, when nothing listens or the carousel has
                // selection switched off.
                this.Reset();

                if (this.TimeIsUp != null && carrusel.EnableSelect)
                {
                    HasLaunch = true;                    
                    this.TimeIsUp(this.Owner, gestureEventArgs);                    
                }
            }
        }

        /// <summary>
        /// Resets the timer.
        /// </summary>
        public void Reset()
        {
            this.IsActive = false;
            this.currentTimer = TimeSpan.Zero;
        }

        /// <summary>
        /// Unlike Reset, this zeroes the count but leaves the behavior active, so timing restarts
        /// for the same press.
        /// </summary>
        public void ResetTimer()
        {
            currentTimer = TimeSpan.Zero;
        }


        /// <summary>
        /// Start
        /// </summary>
        public void Start()
        {
            this.IsActive = true;
        }

        protected override void DeleteDependencies()
        {
            base.DeleteDependencies();

            this.TouchGestures.TouchPressed -= this.TouchGestures_TouchPressed;
            this.TouchGestures.TouchReleased -= this.TouchGestures_TouchReleased;
            this.TouchGestures.TouchMoved -= TouchGestures_TouchMoved;
        }
    }
}
