/*
 * Lets the user drag a child entity named Container sideways; content placed under it scrolls as
 * one. TouchMoved shifts the container by the drag delta with a bounded overshoot. It either
 * records the delta as inertia or, when the position is past the resting range [maxLeft, 0], sets
 * clampActive. TouchReleased ends the drag, and only after that does Update run: it eases an
 * out-of-range container back to the nearer bound, or keeps moving it by a decaying inertia.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using System;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Gestures;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;

    public class HorizontalScrollBheavior : Behavior
    {
        /// <summary>
        /// Gates all drag handling; when false, touches do not move the container.
        /// </summary>
        private bool enableMove = true;
        private Vector2 minScale = new Vector2(2.0f, 2.0f);
        private Vector2 maxScale = new Vector2(2.2f, 2.2f);
        
        [RequiredComponent]
        protected TouchGestures TouchGestures;
        public Entity Container;
        private Transform2D containerPanelTransform2D;
        private Vector2 inertia;
        private bool isDragging = false;

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            // The container is created here, so content to scroll must be added under it after
            // dependencies resolve.
            Container = new Entity("Container").AddComponent(new Transform2D());
            this.containerPanelTransform2D = this.Container.FindComponent<Transform2D>();
            this.Owner.AddChild(Container);
            this.TouchGestures.TouchReleased += this.TouchGestures_TouchReleased;
            this.TouchGestures.TouchMoved += this.TouchGestures_TouchMoved;
        }

       
        protected override void DeleteDependencies()
        {
            base.DeleteDependencies();
            // Unsubscribes the same handlers that ResolveDependencies added.
            this.TouchGestures.TouchReleased -= this.TouchGestures_TouchReleased;
            this.TouchGestures.TouchMoved -= this.TouchGestures_TouchMoved;
        }

        /// <summary>
        /// True while the container is past a bound and must ease back once the drag ends.
        /// </summary>
        private bool clampActive = false;
        /// <summary>
        /// Left bound of the resting range; rest positions lie between this value and 0.
        /// </summary>
        private float maxLeft;
        
        private void TouchGestures_TouchMoved(object sender, GestureEventArgs e)
        {
            if (!this.enableMove)
            {
                return;
            }

            float x = this.containerPanelTransform2D.LocalX + e.GestureSample.DeltaTranslation.X;

            // Past a bound, inertia is dropped, so a release eases the container back instead of
            // flicking it further out.
            if (x < maxLeft || x > 0)
            {
                this.clampActive = true;
                this.inertia = Vector2.Zero;
            }
            else
            {
                this.clampActive = false;
                this.inertia = e.GestureSample.DeltaTranslation;
            }

            float clampValue = 200;
            // Allows up to 200 units of overshoot past either bound during a drag. Example: with
            // maxLeft -1000 the allowed range is [-1200, 200].
            this.containerPanelTransform2D.LocalX = MathHelper.Clamp(x, this.maxLeft - clampValue, clampValue);
            this.isDragging = true;
        }

        /// <summary>
        /// Handles TouchGestures.TouchReleased event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void TouchGestures_TouchReleased(object sender, GestureEventArgs e)
        {
            this.isDragging = false;
        }

        protected override void Update(TimeSpan gameTime)
        {
            if (!this.isDragging)
            {
                if (this.clampActive)
                {
                    float currentPositionX = this.containerPanelTransform2D.LocalX;
                    if (currentPositionX > 0)
                    {
                        // Each frame closes 40 % of the remaining gap: 100, 60, 36 and so on.
                        // Easing ends once the gap measured before the step is under 0.8.
                        this.containerPanelTransform2D.LocalX = MathHelper.Lerp(currentPositionX, 0, 0.4f);
                        if (MathHelper.Distance(currentPositionX, 0) < 0.8f)
                        {
                            this.clampActive = false;
                        }
                    }
                    else if (currentPositionX < this.maxLeft)
                    {
                        this.containerPanelTransform2D.LocalX = MathHelper.Lerp(this.containerPanelTransform2D.LocalX, this.maxLeft, 0.4f);
                        if (MathHelper.Distance(currentPositionX, this.maxLeft) < 0.8f)
                        {
                            this.clampActive = false;
                        }
                    }
                    else
                    {
                        // Already back inside the range, so no easing is needed.
                        this.clampActive = false;
                    }
                }
                else if (this.inertia.Length() > 0.01f)
                {
                    float nextX = this.containerPanelTransform2D.LocalX + this.inertia.X;

                    // Inertia stops at a bound rather than carrying the container past it.
                    if (nextX > 0 || nextX < this.maxLeft)
                    {
                        this.inertia = Vector2.Zero;
                    }
                    else
                    {
                        this.containerPanelTransform2D.LocalX = nextX;
                        // Inertia loses 10 % per frame and stops once its length is 0.01 or less.
                        this.inertia = Vector2.Lerp(this.inertia, Vector2.Zero, 0.1f);
                    }
                }
            }
        }
    }
}
