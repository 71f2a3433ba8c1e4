using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;

namespace WaveEngine.Extensions.Layers
{
    /// <summary>
    /// An alpha-blended layer whose drawing is limited to Rectangle (the scissor rectangle, in screen pixels).
    /// </summary>
    public class ScissorAlphaLayer : AlphaLayer
    {
        public ScissorAlphaLayer(RenderManager renderManager)
            : base(renderManager)
        {
        }

        /// <summary>
        /// Screen-pixel bounds for drawing. The constructor leaves it at the default Rectangle
        /// until it is set.
        /// </summary>
        public Rectangle Rectangle { get; set; }
    }
}
