/*
 * Opens and closes a dark band behind the carousel. The band is a translucent black panel as wide
 * as the maximum screen, with one horizontal line at its top edge and one at its bottom edge.
 * Toggling IsHidden restarts a 0.5 second CubicEase. Update maps the eased value onto the panel's
 * vertical scale, onto line offsets of up to 200 units each way, and onto the owner's rectangle.
 * The lines move to the carousel layer when opening starts and back to BackAlphaLayer only when
 * closing finishes.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.UI;

namespace DBM.Scenes.GamePlay.Components
{
    public class MiddleCarouselAnimationBehavior : Behavior
    {
        // members
        [RequiredComponent] Transform2D transform2D;
        /// <summary>
        /// Full height of the band. The lines end up 200 units above and below the owner's origin.
        /// </summary>
        private readonly float heigth;
        private readonly CubicEase ease;
        /// <summary>
        /// Captured once from the owner's rectangle and used as the fully open size.
        /// </summary>
        private RectangleF maxRectangleSize;
        private Entity backBlackPanel;
        private Entity horizontalUp;
        private Entity horizontalDown;

        public TimeSpan Duration;

        private TimeSpan elapsed;

        // properties
        private bool isHidden;
        public bool IsHidden
        {
            get
            {
                return this.isHidden;
            }
            set
            {
                if (value != this.isHidden)
                {
                    // The animation restarts from zero, so a reversal mid-animation begins from
                    // the fully open or fully closed end, not from the current size.
                    this.elapsed = TimeSpan.Zero;
                    this.isHidden = value;

                    if (!this.isHidden)
                    {
                        this.horizontalUp.ChangeLayer(CustomLayers.CarouselLayer);
                        this.horizontalDown.ChangeLayer(CustomLayers.CarouselLayer);
                    }

                    this.IsActive = true;
                }
            }
        }

        public MiddleCarouselAnimationBehavior() : base()
        {
            this.heigth = 400f;
            this.ease = new CubicEase() { EasingMode = EasingMode.EaseInOut };

            this.isHidden = true;
            this.Duration = TimeSpan.FromSeconds(0.5);

            // Stays idle until IsHidden is first changed.
            this.IsActive = false;
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (!this.isInitialized)
            {
                this.CreateBackPanel();
                this.maxRectangleSize = this.transform2D.Rectangle;
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
            // update elapsed
            this.elapsed += gameTime;

            // calculate ease
            float ammount = (float)this.ease.Ease(this.elapsed.TotalSeconds / this.Duration.TotalSeconds);

            // extra checks when finished
            if (this.elapsed >= this.Duration)
            {
                // Past Duration the ratio exceeds 1, so the eased value is capped. This frame is
                // the last one before the behavior deactivates.
                ammount = Math.Min(ammount, 1f);
                this.IsActive = false;

                if (this.isHidden)
                {
                    this.horizontalUp.ChangeLayer(CustomLayers.BackAlphaLayer);
                    this.horizontalDown.ChangeLayer(CustomLayers.BackAlphaLayer);
                }
            }

            // normalize when hiding
            if (this.isHidden)
            {
                // Closing plays the same curve backwards: at 0.25 s of 0.5 s the ease-in-out gives
                // 0.5, which is mirrored to 0.5, and near the end it tends to 0.
                ammount = 1f - ammount;
            }

            // map back black panel
            var backPanelTransform = this.backBlackPanel.FindComponent<Transform2D>();
            backPanelTransform.YScale = ammount;
            // The panel's origin is its top edge at -200, so at ammount 0.5 it is 200 units tall
            // and moved to -100, which keeps it centered.
            backPanelTransform.LocalY = -ammount * this.heigth / 2f;

            // map horizontal lines
            this.horizontalUp.FindComponent<Transform2D>().LocalY = -ammount * this.heigth / 2f;
            this.horizontalDown.FindComponent<Transform2D>().LocalY = ammount * this.heigth / 2f;

            // The owner's rectangle grows from the origin in proportion to ammount, so at 0 it has
            // no area.
            this.transform2D.Rectangle = new RectangleF(0, 0, ammount * this.maxRectangleSize.Width, ammount * this.maxRectangleSize.Height);
        }

        private void CreateBackPanel()
        {
            var panelProportions = new Vector2(Game.MAX_SCREEN_WIDTH, this.heigth);

            #region Create back panel
            // Placed so that its center lies on the owner's origin.
            this.backBlackPanel = ControlsFactory.CreateColorPanel(panelProportions.X * -0.5f, panelProportions.Y * -0.5f,
                panelProportions.X, panelProportions.Y, Color.Black, CustomLayers.CarouselLayer, 0.8f, 0.009f);
            // not visible initially
            this.backBlackPanel.AddComponent(new RectangleCollider2D()).AddComponent(new TouchGestures()); // we don't want to receive the click
            // Starts collapsed, matching the initial isHidden value of true.
            this.backBlackPanel.FindComponent<Transform2D>().YScale = 0;

            // add to scene
            this.Owner.AddChild(this.backBlackPanel);
            #endregion

            #region Create horizontal lines
            // Both lines start on BackAlphaLayer and switch to the carousel layer only while
            // shown.
            this.horizontalUp = ControlsFactory.CreateInGameHorizontalLine(VerticalAlignment.Stretch, CustomLayers.BackAlphaLayer, 0f, 0.008f, 1f);
            this.horizontalUp.FindComponent<Transform2D>().LocalX = panelProportions.X * -0.5f;
            this.Owner.AddChild(this.horizontalUp);

            this.horizontalDown = ControlsFactory.CreateInGameHorizontalLine(VerticalAlignment.Stretch, CustomLayers.BackAlphaLayer, 0f, 0.008f, 1f);
            this.horizontalDown.FindComponent<Transform2D>().LocalX = panelProportions.X * -0.5f;
            this.Owner.AddChild(this.horizontalDown);
            #endregion
        }
    }
}
