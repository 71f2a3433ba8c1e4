/*
 * Clipping layer that keeps the base rectangle's horizontal extent but fixes its vertical band.
 * After each screen-size change the band starts at Y 500 with a height of 453, which covers rows
 * 500 to 952.
 */
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Layers
{
    public class DungeonBottomScissorLayer : VirtualScreenAlphaScissorLayer
    {
        /// <summary>
        /// X holds the band's top Y and Y holds its height.
        /// </summary>
        private Vector2 bottomRectangleHeight = new Vector2(500, 453);

        public DungeonBottomScissorLayer(RenderManager renderManager)
            : base(renderManager)
        { }

        protected override void Platform_OnScreenSizeChanged(object sender, WaveEngine.Common.Helpers.SizeEventArgs e)
        {
            base.Platform_OnScreenSizeChanged(sender, e);
            this.Rectangle = new Rectangle(this.Rectangle.X, (int)bottomRectangleHeight.X, this.Rectangle.Width, (int)bottomRectangleHeight.Y);
        }
    }
}
