// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Managers;

namespace WaveEngine.Framework.Graphics
{
    /// <summary>
    /// A drawing layer of a scene's RenderManager, identified by its type. SetDevice runs before the layer's
    /// drawables are drawn; Dispose(bool) when the layer is removed or its scene disposed.
    /// </summary>
    public abstract class Layer
    {
        protected RenderState renderState;
        protected RenderManager renderManager;

        protected Layer(RenderManager renderManager)
        {
            this.renderManager = renderManager;
        }

        protected virtual void SetDevice()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        internal void DoSetDevice()
        {
            this.SetDevice();
        }

        internal void DoDispose()
        {
            this.Dispose(true);
        }
    }

    public class OpaqueLayer : Layer
    {
        public OpaqueLayer(RenderManager renderManager)
            : base(renderManager)
        {
        }
    }

    public class AlphaLayer : Layer
    {
        public AlphaLayer(RenderManager renderManager)
            : base(renderManager)
        {
        }
    }

    public class AdditiveLayer : Layer
    {
        public AdditiveLayer(RenderManager renderManager)
            : base(renderManager)
        {
        }
    }

    public class GUILayer : Layer
    {
        public GUILayer(RenderManager renderManager)
            : base(renderManager)
        {
        }
    }

    public static class DefaultLayers
    {
        public static readonly Type Opaque = typeof(OpaqueLayer);
        public static readonly Type Alpha = typeof(AlphaLayer);
        public static readonly Type Additive = typeof(AdditiveLayer);
        public static readonly Type GUI = typeof(GUILayer);
    }
}
