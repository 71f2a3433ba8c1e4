// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Components.Graphics2D
{
    /// <summary>
    /// One named sprite of a texture atlas, shown by a SpriteAtlasRenderer. Atlases are blank placeholders:
    /// every sprite is PlaceholderSize square; it gives its entity's Transform2D that size.
    /// </summary>
    public class SpriteAtlas : Component
    {
        internal const float PlaceholderSize = 100;

        private string textureName;

        public SpriteAtlas(string atlasPath, string textureName)
        {
            this.textureName = textureName;
        }

        public string TextureName
        {
            get
            {
                return this.textureName;
            }

            set
            {
                this.textureName = value;
                this.ApplySize();
            }
        }

        /// <summary>The part of the sprite drawn; a field, as the game crops its Width in place.</summary>
        public RectangleF SourceRectangle = new RectangleF(0, 0, PlaceholderSize, PlaceholderSize);

        public bool IsGlobalAsset { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            this.ApplySize();
        }

        private void ApplySize()
        {
            var transform = this.Owner != null ? this.Owner.FindComponent<Transform2D>(false) : null;
            if (transform != null)
            {
                var source = this.SourceRectangle;
                transform.Rectangle = new RectangleF(0, 0, source.Width, source.Height);
            }
        }
    }
}
