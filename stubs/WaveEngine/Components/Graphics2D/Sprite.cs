// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Components.Graphics2D
{
    /// <summary>A whole texture shown by a SpriteRenderer; it gives its entity's Transform2D the texture's size.</summary>
    public class Sprite : Component
    {
        private Texture2D texture;

        public Sprite(Texture2D texture)
        {
            this.texture = texture;
            this.TintColor = Color.White;
        }

        public Texture2D Texture
        {
            get
            {
                return this.texture;
            }

            set
            {
                this.texture = value;
                this.ApplySize();
            }
        }

        public Color TintColor { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            this.ApplySize();
        }

        private void ApplySize()
        {
            var transform = this.Owner != null ? this.Owner.FindComponent<Transform2D>(false) : null;
            if (transform != null && this.texture != null)
            {
                transform.Rectangle = new RectangleF(0, 0, this.texture.Width, this.texture.Height);
            }
        }
    }
}
