/*
 * Shows a whole-second countdown taken from the shared stopwatch service's TimerId.AnyTimer
 * reading, writing the same text into a main and a shadow text block. Each frame, Update rounds
 * the reading up to whole seconds and acts only when that number changes. UpdateVisibility then
 * fades the owner in or out through the required FadeBehavior. Only while it is visible does the
 * code play a tick sound in the last few seconds and rewrite the text. Visibility needs an
 * optional external predicate to pass, a positive count and a count within minimumTimeVisibility.
 */
using System;
using DBM.Resources;
using DBM.Services;
using DBM.Services.StopWatchService;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class CountDownBehavior : Behavior
    {
        /// <summary>
        /// Counts at or below this value play the timer sound each time the count changes.
        /// </summary>
        private const int SECONDS_WITH_TICK_SOUND = 5;

        [RequiredComponent]
        private FadeBehavior fadeBehavior;

        private TimeSpan minimumTimeVisibility;
        private TextDrawableBlock textControl;
        private TextDrawableBlock textControlShadow;
        /// <summary>
        /// Starts at 0, so the first Update with a nonzero count is treated as a change.
        /// </summary>
        private int lastRemainingSeconds;

        private CommonStopWatchService stopWatchService;
        private AudioService audioService;

        /// <summary>
        /// Optional extra condition for showing the countdown; when it is null it counts as true.
        /// </summary>
        public Func<bool> ExternalVisibilityPredicate;

        public CountDownBehavior(
            TextDrawableBlock textControl,
            TextDrawableBlock textControlShadow,
            TimeSpan minimumTimeVisibility)
        {
            this.textControl = textControl;
            this.textControlShadow = textControlShadow;
            this.minimumTimeVisibility = minimumTimeVisibility;
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            // Both services are fetched here, so Update relies on dependency resolution having run
            // first.
            this.stopWatchService = WaveServices.GetService<CommonStopWatchService>();
            this.audioService = WaveServices.GetService<AudioService>();
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Ceiling turns 4.2 s into 5 and 0.3 s into 1, so the display reaches 0 only once the
            // reading is no longer positive.
            int remainingSeconds = (int)Math.Ceiling(
                this.stopWatchService.CurrentTimeWithSpeed(TimerId.AnyTimer).TotalSeconds);

            if (this.lastRemainingSeconds != remainingSeconds)
            {
                this.lastRemainingSeconds = remainingSeconds;

                // Visibility is checked only when the count changes, so a predicate that flips
                // between changes takes effect at the next change.
                if (this.UpdateVisibility())
                {
                    if (this.lastRemainingSeconds <= SECONDS_WITH_TICK_SOUND)
                    {
                        this.audioService.Play(DBM.Resources.Audio.Sfx.ui_timer, false);
                    }

                    this.UpdateTextControl();
                }
            }
        }

        private void UpdateTextControl()
        {
            string remainingSecondsText = string.Format("{0:0}", this.lastRemainingSeconds);
            this.textControl.Text = remainingSecondsText;
            this.textControlShadow.Text = remainingSecondsText;
        }

        private bool UpdateVisibility()
        {
            // With minimumTimeVisibility of 10 s, counts 10 down to 1 are visible, while 11 and 0
            // are hidden.
            bool isVisible = 
                (this.ExternalVisibilityPredicate == null || this.ExternalVisibilityPredicate())
                && this.lastRemainingSeconds > 0
                && this.lastRemainingSeconds <= this.minimumTimeVisibility.TotalSeconds;

            if (isVisible)
            {
                // A fade starts only when the current fade state differs, so repeated calls do not
                // restart the same fade.
                if (this.fadeBehavior.IsFadeIn == false)
                {
                    this.fadeBehavior.CreateFadeInTask().Run();
                }
            }
            else
            {
                if (this.fadeBehavior.IsFadeIn)
                {
                    this.fadeBehavior.CreateFadeOutTask().Run();
                }
            }

            return isVisible;
        }
    }
}
