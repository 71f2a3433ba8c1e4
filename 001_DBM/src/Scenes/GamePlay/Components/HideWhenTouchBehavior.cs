/*
 * Shows and hides an entity with an eased opacity and scale transition, and hides it when a new
 * touch lands outside its rectangle collider. The behavior starts inactive and hidden. Show or
 * Hide resets the timer and activates it, and Update then advances the transition until Duration
 * has passed. Each press is checked once, on its first frame, and only after the current
 * transition has finished. A hide caused this way deactivates the behavior once it completes.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;
    using WaveEngine.Framework;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Framework.Services;
    using WaveEngine.Framework.Animation;
    using WaveEngine.Framework.Physics2D;

    [Obsolete]
    public class HideWhenTouchBehavior : Behavior
    {
        [RequiredComponent]
        private Transform2D transform2D;

        [RequiredComponent]
        private RectangleCollider2D rectangleCollider;

        /// <summary>
        /// True while showing and false while hiding; it sets the direction of the transition.
        /// </summary>
        private bool incrementAmount;

        private TimeSpan timerAccum;

        /// <summary>
        /// Whether a touch was down on the previous frame, so each press is checked only once.
        /// </summary>
        private bool touchDetected;

        private CubicEase ease;

        private bool deactivateWhenFinished;

        public bool IsHidden { get; private set; }

        public float OpacityMin;

        public float OpacityMax;

        public Vector2 ScaleMax;

        public Vector2 ScaleMin;

        public TimeSpan Duration;

        public HideWhenTouchBehavior()
        {
            this.IsActive = false;
            this.IsHidden = true;
            this.OpacityMin = 0.5f;
            this.OpacityMax = 1f;
            this.ScaleMax = Vector2.One;
            this.ScaleMin = Vector2.One * 0.7f;
            this.Duration = TimeSpan.FromSeconds(0.5);
            this.ease = new CubicEase() { EasingMode = EasingMode.EaseInOut };
        }

        protected override void Update(TimeSpan gameTime)
        {
            if (this.Duration > this.timerAccum)
            {
                // Time is added before the transition is applied, so the last step can pass
                // Duration; the clamps in AplyTransition keep the values in range.
                this.timerAccum += gameTime;
                this.AplyTransition();
            }
            else
            {
                this.EndTransition();
            }

            this.ZoomOutWhenTouchOutside();
        }

        protected virtual void EndTransition()
        {
            // Deactivate component when some time elapse
            if (this.deactivateWhenFinished)
            {
                this.IsActive = false;
            }
        }

        protected virtual void AplyTransition()
        {
            // With Duration 0.5 s and 250 ms elapsed, the ratio is 0.5 and the eased value is 0.5,
            // so a showing entity's opacity is Lerp(0.5, 1, 0.5) = 0.75.
            float amount = (float)this.ease.Ease(this.timerAccum.TotalMilliseconds / this.Duration.TotalMilliseconds);

            // Use as transitionProgress if increment amount
            if (!this.incrementAmount)
            {
                // When hiding, the eased value is inverted so opacity runs from OpacityMax down to
                // OpacityMin; scale is left as it is.
                amount = 1f - amount;
            }

            float opacity = MathHelper.Lerp(this.OpacityMin, this.OpacityMax, amount);
            this.transform2D.Opacity = MathHelper.Clamp(opacity, 0f, 1f);

            if (this.incrementAmount)
            {
                Vector2 scale = Vector2.Lerp(this.ScaleMin, this.ScaleMax, amount);
                this.transform2D.Scale = Vector2.Clamp(scale, this.ScaleMin, this.ScaleMax);
            }
        }

        protected void ZoomOutWhenTouchOutside()
        {
            if (WaveServices.Input.TouchPanelState.Count > 0)
            {
                if (!this.touchDetected && this.timerAccum >= this.Duration)
                {
                    Vector2 position = WaveServices.Input.TouchPanelState[0].Position;
                    // Maps the screen touch position to virtual coordinates before it is tested
                    // against the collider.
                    WaveServices.ViewportManager.RecoverPosition(ref position);

                    // If touch outside hand, then zoom
                    if (!this.rectangleCollider.Contain(position))
                    {
                        this.Hide();

                        this.deactivateWhenFinished = true;
                    }
                }

                this.touchDetected = true;
            }
            else
            {
                this.touchDetected = false;
            }
        }

        public virtual void Show(Vector2 position, Vector2 maxScale)
        {
            this.Show();

            this.ScaleMax = maxScale;
            // The entity grows from 80% to 100% of maxScale; for a maxScale of (1, 1) it starts at
            // 0.8.
            this.ScaleMin = maxScale * 0.8f;
            this.transform2D.Position = position;
            this.transform2D.Scale = this.ScaleMin;
        }

        public virtual void Show()
        {
            this.incrementAmount = true;
            this.timerAccum = TimeSpan.Zero;
            this.transform2D.Opacity = this.OpacityMin;
            // Clearing this flag keeps the behavior active after a show completes; only a hide
            // caused by an outside touch deactivates it.
            this.deactivateWhenFinished = false;
            this.IsActive = true;
            this.IsHidden = false;
        }

        public virtual void Hide()
        {
            this.incrementAmount = false;
            this.timerAccum = TimeSpan.Zero;
            this.IsActive = true;
            // Setting OpacityMin to 0 makes the hide fade to fully transparent, and later Show
            // calls then also start from opacity 0.
            this.OpacityMin = 0f;
            this.IsHidden = true;
        }
    }
}
