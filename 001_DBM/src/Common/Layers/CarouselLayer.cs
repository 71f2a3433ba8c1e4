/*
 * Separate layer type for carousel content, clipped to the limited virtual screen like its base.
 */
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Layers
{
    public class CarouselLayer : VirtualScreenAlphaScissorLayer
    {
        public CarouselLayer(RenderManager renderManager) : base(renderManager) { }
    }
}
