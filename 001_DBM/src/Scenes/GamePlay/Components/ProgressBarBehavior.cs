/*
 * Draws a timer bar every frame from a stopwatch-service timer. Update reads the timer's current
 * amount, resizes the bar and moves the clock child to the bar's end. It fades the parent in while
 * the amount is positive and out when it is not. When ShowSlowDownClock is set, it fades the clock
 * in while the service runs at slow-down speed and out when it returns to normal.
 * ResolveDependencies must have found the parent's fade, the "timebar_clock" child and the service
 * before Update runs.
 */
using System;

using DBM.Services;
using StopWatchService = DBM.Services.StopWatchService;

using WaveEngine.Framework;
using WaveEngine.Framework.Services;

using WaveEngine.Framework.Graphics;
using WaveEngine.Extensions.Behaviors;

namespace DBM.Scenes.GamePlay.Components{

	public class ProgressBarBehavior :WaveEngine.Framework.Behavior {

        [RequiredComponent]
        protected Transform2D transform2D;

        protected FadeBehavior parentFadeBehavior;

        protected Transform2D clockTransform2D;

        protected FadeBehavior clockFadeBehavior;

        /// <summary>
        /// Bar width when the amount is 1.
        /// </summary>
        protected float length;

		protected StopWatchService.TimerId timerId;

		private StopWatchService.CommonStopWatchService stopWatchService;

        /// <summary>
        /// Records whether the clock has been faded in, so each fade starts once per speed change
        /// instead of every frame.
        /// </summary>
        private bool slowDownFlag;

        public bool ShowSlowDownClock{ get; set; }
       
        public ProgressBarBehavior (StopWatchService.TimerId timerId, float length){
            this.timerId = timerId;
            this.length = length;
            this.slowDownFlag = false;
            ShowSlowDownClock = true;
        }

        protected override void ResolveDependencies ()
        {
            base.ResolveDependencies ();
			this.stopWatchService = WaveServices.GetService<StopWatchService.CommonStopWatchService>();

            // The parent entity must have a FadeBehavior, and the owner needs a child named
            // "timebar_clock".
            var parent = Owner.Parent;

            this.parentFadeBehavior = parent.FindComponent<FadeBehavior>(true);

            var clockEntity = Owner.FindChild("timebar_clock");

            this.clockTransform2D = clockEntity.FindComponent<Transform2D>(true);
            this.clockFadeBehavior = clockEntity.FindComponent<FadeBehavior>(true);
        }

		protected override void Update (TimeSpan gameTime)
		{
			var ammount = this.stopWatchService.CurrentAnimationTime(this.timerId);

			this.DrawBarProgress(ammount);
			this.UpdateBarOpacity(ammount);

            if(ShowSlowDownClock){
			    this.UpdateClockOpacity();
            }
        }

		private void UpdateClockOpacity()
		{
			// Speeds other than SlowDown and Normal leave the clock as it is.
			if (!this.slowDownFlag && this.stopWatchService.Speed == StopWatchService.TimerSpeedDivisor.SlowDown) {
				this.slowDownFlag = true;
				this.clockFadeBehavior.CreateFadeInTask().Run();
			} else if (this.slowDownFlag && this.stopWatchService.Speed == StopWatchService.TimerSpeedDivisor.Normal) {
				this.slowDownFlag = false;
				this.clockFadeBehavior.CreateFadeOutTask().Run();
			}
		}

        /// <summary>
        /// The IsFadeIn checks keep a fade task from being restarted every frame while the amount
        /// stays on one side of zero.
        /// </summary>
        private void UpdateBarOpacity(float ammount){
            if (ammount > 0) {
                //Si no se esta mostrando la barra
                if (!this.parentFadeBehavior.IsFadeIn) {
                    this.parentFadeBehavior.CreateFadeInTask().Run();
                }
            } else {
                //Si se esta mostrando la barra 
                if (this.parentFadeBehavior.IsFadeIn) {
                    this.parentFadeBehavior.CreateFadeOutTask().Run();
                } 
            }
        }
			

        /// <summary>
        /// Below 4 units, the rectangle stays 4 wide and is shrunk by the X scale. With a length of
        /// 200 and an amount of 0.01 the width would be 2, so the rectangle is 4 and the scale 0.5;
        /// above 4, the width is used as it is with a scale of 1.
        /// </summary>
        protected void DrawBarProgress(float ammount)
        {
            var minBarWidth = 4;

            var scaledWidth = length * ammount;
            
            if (scaledWidth < minBarWidth) { 
                transform2D.Rectangle.Width = minBarWidth;
                transform2D.LocalXScale = scaledWidth / minBarWidth;
            }else {
                transform2D.Rectangle.Width = scaledWidth;
                transform2D.LocalXScale = 1;
            }

            var viewportManager = WaveServices.ViewportManager;

            // The bar width is turned into screen X, cut to a whole pixel, and turned back into
            // virtual units for the clock.
            var clockPositionX = (int)viewportManager.TranslateX(transform2D.Rectangle.Width);
            clockTransform2D.LocalX = viewportManager.RecoverX(clockPositionX);
            // The clock's scale is reset to one on every frame.
            this.clockTransform2D.Scale = WaveEngine.Common.Math.Vector2.One;
        }
    }
}
