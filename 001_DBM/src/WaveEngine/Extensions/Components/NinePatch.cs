using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Components
{
    /// <summary>
    /// A nine-patch image (corners kept, edges and centre stretched) named by a resource enum value, drawn by a
    /// NinePatchRenderer on LayerType over its entity's Transform2D rectangle (the image's size when none is set).
    /// </summary>
    public class NinePatch : Component
    {
        private Enum textureValue;

        public NinePatch(Enum textureValue, Type layerType)
        {
            this.textureValue = textureValue;
            this.LayerType = layerType;
        }

        public Type LayerType { get; private set; }

        public Texture2D Texture { get; private set; }

        public Enum TextureValue
        {
            get
            {
                return this.textureValue;
            }

            set
            {
                this.textureValue = value;
                // Before initialization only the value is stored; Initialize loads it.
                if (this.isInitialized)
                {
                    this.LoadTexture();
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            this.LoadTexture();
            var transform = this.Owner.FindComponent<Transform2D>();
            // Only an empty rectangle is replaced, so a size set earlier is kept. A later texture
            // change never resizes.
            if (transform != null && (transform.Rectangle.Width == 0 || transform.Rectangle.Height == 0))
            {
                // Needs LoadTexture to have run for the image's size.
                transform.Rectangle = new RectangleF(0, 0, this.Texture.Width, this.Texture.Height);
            }
        }

        private void LoadTexture()
        {
            this.Texture = this.Assets.LoadAsset<Texture2D>(ResourceManager.GetResourcePath(this.textureValue));
        }
    }
}
