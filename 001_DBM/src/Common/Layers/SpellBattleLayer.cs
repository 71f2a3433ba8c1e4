/*
 * Layer type for the spell battle, clipped to the limited virtual screen.
 */
using WaveEngine.Framework.Managers;

namespace DBM.Common.Layers
{
    public class SpellBattleLayer : VirtualScreenAlphaScissorLayer
    {
        public SpellBattleLayer(RenderManager renderManager) : base(renderManager) { }
    }
}
