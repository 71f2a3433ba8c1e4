// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework;

namespace WaveEngine.Components.Graphics2D
{
    /// <summary>Draws its entity's Sprite: records the texture's name over the entity's rectangle.</summary>
    public class SpriteRenderer : Drawable2D
    {
        public SpriteRenderer(Type layerType, AddressMode addressMode = AddressMode.LinearClamp)
            : base(layerType)
        {
        }

        public override void Draw(TimeSpan gameTime)
        {
            var sprite = this.Owner.FindComponent<Sprite>(false);
            if (sprite != null && sprite.Texture != null)
            {
                this.RecordDrawn(sprite.Texture.Name ?? "texture");
            }
        }
    }
}
