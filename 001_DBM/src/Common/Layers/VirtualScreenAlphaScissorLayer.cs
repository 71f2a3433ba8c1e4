/*
 * Alpha layer whose clip rectangle follows the viewport's limited virtual screen rectangle. The
 * constructor subscribes to screen-size changes and sets the initial rectangle, and Dispose
 * unsubscribes. Subclasses override the handler to reshape the rectangle.
 */
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using WaveEngine.Extensions.Layers;
using DBM.Extensions;

namespace DBM.Common.Layers
{
    public class VirtualScreenAlphaScissorLayer : ScissorAlphaLayer
    {
        public VirtualScreenAlphaScissorLayer(RenderManager render)
            : base(render)
        {
            WaveServices.Platform.OnScreenSizeChanged += Platform_OnScreenSizeChanged;
            // The handler is called once with null arguments so that the clip is set before any
            // resize happens. C# runs a subclass's field initializers before the base constructor,
            // so values such as the dungeon bands are already set here.
            this.Platform_OnScreenSizeChanged(this, null);
        }

        protected override void Dispose(bool disposing)
        {
            WaveServices.Platform.OnScreenSizeChanged -= Platform_OnScreenSizeChanged;
            base.Dispose(disposing);
        }

        protected virtual void Platform_OnScreenSizeChanged(object sender, WaveEngine.Common.Helpers.SizeEventArgs e)
        {
            this.Rectangle = WaveServices.ViewportManager.LimitedVirtualScreenRectangle();
        }
    }
}
