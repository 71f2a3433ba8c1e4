/*
 * Clipping alpha layer for the adventure time bar; the clip is the limited virtual screen.
 */
using WaveEngine.Framework.Managers;

namespace DBM.Common.Layers
{
    public class AdventureTimeBarLayer : VirtualScreenAlphaScissorLayer
    {
        public AdventureTimeBarLayer(RenderManager renderManager) : base(renderManager) { }
    }
}
