/*
 * Layer type for the top cards, with the same limited-screen clip.
 */
using WaveEngine.Framework.Managers;

namespace DBM.Common.Layers
{
    public class TopCardsLayer : VirtualScreenAlphaScissorLayer
    {
        public TopCardsLayer(RenderManager renderManager) : base(renderManager) { }
    }
}
