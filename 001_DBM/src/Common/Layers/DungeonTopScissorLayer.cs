/*
 * Clipping layer with a fixed vertical band. After each screen-size change it starts at Y 63 with
 * a height of 437, covering rows 63 to 499 and ending where the bottom dungeon layer begins.
 */
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Layers
{
    public class DungeonTopScissorLayer : VirtualScreenAlphaScissorLayer
    {
        private Vector2 topRectangleHeight = new Vector2(63, 437);

        public DungeonTopScissorLayer(RenderManager renderManager)
            : base(renderManager)
        { }

        protected override void Platform_OnScreenSizeChanged(object sender, WaveEngine.Common.Helpers.SizeEventArgs e)
        {
            base.Platform_OnScreenSizeChanged(sender, e);
            this.Rectangle = new Rectangle(this.Rectangle.X, (int)topRectangleHeight.X, this.Rectangle.Width, (int)topRectangleHeight.Y);
        }
    }
}
