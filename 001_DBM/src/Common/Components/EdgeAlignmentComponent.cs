/*
 * Pins an entity's Transform2D to an edge, corner or centre of the viewport and repositions it
 * whenever the screen size changes. Alignment and Margin either come from properties or are
 * derived in the position constructor by comparing a point with the virtual screen's midlines.
 * Resize combines the viewport edge, the scaled texture size weighted by the origin, the margin,
 * and an offset that grows with how far LimitedVirtualWidth exceeds the game's viewport width. It
 * writes the result to world or local coordinates according to IsGlobalPosition. Initialize
 * subscribes to screen size changes once, and Dispose unsubscribes.
 */
namespace DBM.Common.Components
{
    using System;
    using DBM.Extensions;
    using WaveEngine.Common.Helpers;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Components.UI;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;
    using WaveEngine.Framework.UI;
    using Template = Resources.Atlas;

    public class EdgeAlignmentComponent : Component, IDisposable
    {
        [RequiredComponent]
        private Transform2D transform2D;

        private GridControl gridControl;

        private float proportionalMarginOffset;
        private Thickness margin;

        /// <summary>
        /// Initializes a new EdgeAlignmentBehavior instance.
        /// By default the UseTextureSize property is true.
        /// </summary>
        public EdgeAlignmentComponent() : base("EdgeAligmentBehavior")
        {
            // Default values
            this.UseTextureSize = true;
            // Resize has no Stretch branch, so with these defaults the position is left unchanged
            // until an alignment is set.
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Initializes a new Edge Alignment Behaviro instance using a position
        /// The alignment is automatically calculated using the position (Verticaly, Horizontaly and Magins)
        /// The UseTextureSize property is false
        /// </summary>
        /// <param name="position">The position which will place the instance</param>
        public EdgeAlignmentComponent(Vector2 position)
            : this()
        {
            // Example on a 1280×720 virtual screen: position (1000, 100) gives Top alignment with
            // a top margin of 100 and Right alignment with a right margin of 280.
            float virtualHeight = WaveServices.ViewportManager.VirtualHeight;
            float virtualWidth = WaveServices.ViewportManager.VirtualWidth;

            float margin_x = 0;
            float margin_y = 0;
            float margin_right = 0;
            float margin_bottom = 0;

            // VERTICAL
            if (position.Y > virtualHeight * 0.5f)      // BOTTOM
            {
                this.VerticalAlignment = VerticalAlignment.Bottom;
                margin_bottom = virtualHeight - position.Y;
            }
            else if (position.Y < virtualHeight * 0.5f) // TOP
            {
                this.VerticalAlignment = VerticalAlignment.Top;
                margin_y = position.Y;
            }
            else                                       // MIDDLE
            {
                // A point exactly on the midline is centred with zero margin on that axis.
                this.VerticalAlignment = VerticalAlignment.Center;
            }

            // HORIZONTAL
            if (position.X > virtualWidth * 0.5f)       // RIGHT
            {
                this.HorizontalAlignment = HorizontalAlignment.Right;
                margin_right = virtualWidth - position.X;
            }
            else if (position.X < virtualWidth * 0.5f)  // LEFT
            {
                this.HorizontalAlignment = HorizontalAlignment.Left;
                margin_x = position.X;
            }
            else                                       // CENTER
            {
                this.HorizontalAlignment = HorizontalAlignment.Center;
            }

            // The Thickness arguments are ordered left, top, right, bottom.
            this.Margin = new Thickness(margin_x, margin_y, margin_right, margin_bottom);
        }

        public bool IsGlobalPosition { get; set; }

        public Thickness Margin 
        {
            get
            {
                return this.margin;
            }
            set
            {
                this.margin = value;

                // Before initialization the value is only stored, and Initialize applies it
                // through Resize.
                if (this.isInitialized)
                {
                    this.Resize();
                }
            }
        }

        public float ProportionalMarginOffset
        {
            get
            {
                return this.proportionalMarginOffset;
            }
            set
            {
                this.proportionalMarginOffset = value;

                if (this.isInitialized)
                {
                    this.Resize();
                }
            }
        }

        public bool UseTextureSize { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();
            this.gridControl = this.Owner.FindComponent<GridControl>();
        }

        #region Initialize
        protected override void Initialize()
        {
            base.Initialize();
            this.Resize();

            // The guard subscribes to screen size changes only on the first Initialize.
            if (!isInitialized)
            {
                WaveServices.Platform.OnScreenSizeChanged += this.OnScreenSizeChanged;
            }
        }

        public void Dispose()
        {
            WaveServices.Platform.OnScreenSizeChanged -= this.OnScreenSizeChanged;
        }

        private void OnScreenSizeChanged(object sender, SizeEventArgs e)
        {
            this.Resize();
        }
        #endregion

        public void Resize()
        {
            float textureWidth = 0;
            float textureHeight = 0;

            // The proportion is the width ratio minus 1. A ratio of 1.25 gives 0.25, so
            // ProportionalMarginOffset 40 adds 10. Because Max applies before the subtraction, a
            // ratio below 1 makes the proportion negative, down to -1.
            float proportion = WaveEngine.Common.Math.MathHelper.Max(0, WaveServices.ViewportManager.LimitedVirtualWidth() / DBM.Game.VIEWPORT_WIDTH) - 1;

            float offsetX = this.proportionalMarginOffset * proportion;
            float offsetY = this.proportionalMarginOffset * proportion;

            // Without the texture size, both texture terms stay 0 and margins are measured to the
            // origin point.
            if (this.UseTextureSize)
            {
                textureWidth = this.transform2D.Rectangle.Width * this.transform2D.XScale;
                textureHeight = this.transform2D.Rectangle.Height * this.transform2D.YScale;
            }

            if (this.HorizontalAlignment == HorizontalAlignment.Left)
            {
                // With origin X 0.5 and a scaled width of 100, x = left edge + 50 + margin, which
                // puts the sprite's left side margin units from the edge.
                this.SetXPosition(WaveServices.ViewportManager.LimitedLeftEdge() + (textureWidth * this.transform2D.Origin.X) +
                                  this.margin.Left + offsetX);
            }
            else if (this.HorizontalAlignment == HorizontalAlignment.Right)
            {
                // The distance from the origin to the sprite's right side, width × (1 - origin),
                // keeps the right side margin units from the edge.
                this.SetXPosition(WaveServices.ViewportManager.LimitedRightEdge() - (textureWidth * (1 - this.transform2D.Origin.X)) -
                    this.margin.Right - offsetX);
            }
            else if (this.HorizontalAlignment == HorizontalAlignment.Center)
            {
                // Centre alignment treats Left and Right together as one shift added to the
                // screen's horizontal middle.
                this.SetXPosition((WaveServices.ViewportManager.VirtualWidth * 0.5f) -
                                   (textureWidth * (0.5f - this.transform2D.Origin.X)) +
                                   this.margin.Left + this.margin.Right + offsetX);
            }

            if (this.VerticalAlignment == VerticalAlignment.Top)
            {
                // The top case mirrors the left case, using the height and origin Y.
                this.SetYPosition(WaveServices.ViewportManager.LimitedTopEdge() + (textureHeight * this.transform2D.Origin.Y) +
                    this.margin.Top + offsetY);
            }
            else if (this.VerticalAlignment == VerticalAlignment.Bottom)
            {
                // The bottom case mirrors the right case, keeping the sprite's bottom side Bottom
                // units above the limited bottom edge.
                this.SetYPosition(WaveServices.ViewportManager.LimitedBottomEdge() - (textureHeight * (1 - this.transform2D.Origin.Y)) -
                    this.margin.Bottom - offsetY);
            }
            else if (this.VerticalAlignment == VerticalAlignment.Center)
            {
                // Centre alignment adds Top and Bottom together as one vertical shift from the
                // screen's middle.
                this.SetYPosition((WaveServices.ViewportManager.VirtualHeight * 0.5f) -
                                  (textureHeight * (0.5f - this.transform2D.Origin.Y)) +
                                  this.margin.Top + this.margin.Bottom + offsetY);
            }
        }

        private void SetXPosition(float x)
        {
            // IsGlobalPosition chooses between world coordinates and coordinates relative to the
            // parent.
            if (this.IsGlobalPosition)
            {
                this.transform2D.X = x;
            }
            else
            {
                this.transform2D.LocalX = x;
            }
        }

        private void SetYPosition(float y)
        {
            if (this.IsGlobalPosition)
            {
                this.transform2D.Y = y;
            }
            else
            {
                this.transform2D.LocalY = y;
            }
        }
    }
}
