/*
 * Separate layer type for the spell-battle time bar, clipped to the limited virtual screen like
 * its base.
 */
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace DBM.Common.Layers
{
    public class SpellBattlerTimeBarLayer : VirtualScreenAlphaScissorLayer
    {
        public SpellBattlerTimeBarLayer(RenderManager renderManager) : base(renderManager) { }
    }
}
