using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Resources;

namespace WaveEngine.Extensions.Components
{
    /// <summary>
    /// A sprite of an atlas named by a resource enum value: the enum type's atlas, the value's name as texture name.
    /// </summary>
    public class SpriteAtlasEnum : SpriteAtlas
    {
        private Enum textureValue;

        public SpriteAtlasEnum(Enum textureValue)
            : base(ResourceManager.GetResourcePath(textureValue), textureValue.ToString())
        {
            this.textureValue = textureValue;
            var attribute = ResourceManager.GetResourceFileEnumMetaInfo(textureValue) as LoadableFilesAttribute;
            // Global only when the enum's meta info is a LoadableFilesAttribute that says so;
            // otherwise local.
            this.IsGlobalAsset = attribute != null && attribute.IsGlobalAsset;
        }

        /// <summary>The colour the sprite is tinted with.</summary>
        public Color TintColor { get; set; }

        /// <summary>The sprite shown; another value of the same atlas enum changes the texture name.</summary>
        public Enum TextureValue
        {
            get
            {
                return this.textureValue;
            }

            set
            {
                this.textureValue = value;
                // Only the texture name changes; the atlas path stays the one chosen at
                // construction.
                this.TextureName = value.ToString();
            }
        }
    }
}
