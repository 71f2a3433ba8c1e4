/*
 * Opaque layer that DBMBaseScene registers first. Its SetDevice turns off depth testing, so
 * background sprites ignore the depth buffer.
 */
using WaveEngine.Framework.Graphics;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Managers;

namespace DBM.Common.Layers
{
    public class BackgroundLayer : OpaqueLayer
    {
        public BackgroundLayer(RenderManager renderManager)
            : base(renderManager)
        { }

        protected override void SetDevice()
        {
            base.SetDevice();
            this.renderState.DepthMode = DepthMode.None;
        }
    }
}
