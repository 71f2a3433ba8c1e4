// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework;

namespace WaveEngine.Components.Graphics2D
{
    /// <summary>Draws its entity's SpriteAtlas: records the sprite's name over the entity's rectangle.</summary>
    public class SpriteAtlasRenderer : Drawable2D
    {
        public SpriteAtlasRenderer(Type layerType, AddressMode addressMode = AddressMode.LinearClamp)
            : base(layerType)
        {
        }

        public override void Draw(TimeSpan gameTime)
        {
            var atlas = this.Owner.FindComponent<SpriteAtlas>(false);
            if (atlas != null)
            {
                this.RecordDrawn(atlas.TextureName);
            }
        }
    }
}
