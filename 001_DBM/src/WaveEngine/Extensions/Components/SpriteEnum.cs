using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Resources;

namespace WaveEngine.Extensions.Components
{
    /// <summary>
    /// A sprite whose texture is the file named by a resource enum value.
    /// </summary>
    public class SpriteEnum : Sprite
    {
        private readonly Enum textureValue;

        public SpriteEnum(Enum textureValue)
            : base((Texture2D)null)
        {
            this.textureValue = textureValue;
        }

        protected override void Initialize()
        {
            // Loaded before base.Initialize, so the sprite initializes with this texture rather
            // than the null given to the base constructor.
            this.Texture = this.Assets.LoadAsset<Texture2D>(ResourceManager.GetResourcePath(this.textureValue));
            base.Initialize();
        }
    }
}
