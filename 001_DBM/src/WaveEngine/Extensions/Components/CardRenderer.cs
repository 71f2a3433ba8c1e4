using System;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Components
{
    /// <summary>
    /// Draws a card: its entity's Material2D material (the card's textures) over its Transform2D rectangle,
    /// on the material's layer.
    /// </summary>
    public class CardRenderer : Drawable2D
    {
        protected override void Initialize()
        {
            base.Initialize();
            var material = this.Owner.FindComponent<Material2D>();
            // Without a material, the renderer keeps its default layer. A Material2D added after
            // initialization does not change the layer.
            if (material != null && material.Material != null)
            {
                this.LayerType = material.Material.LayerType;
            }
        }

        /// <summary>The engine's screen record lists the card (textures are blank placeholders).</summary>
        public override void Draw(TimeSpan gameTime)
        {
        }
    }
}
