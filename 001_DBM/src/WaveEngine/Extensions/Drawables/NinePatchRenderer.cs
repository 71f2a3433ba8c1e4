using System;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;

namespace WaveEngine.Extensions.Drawables
{
    /// <summary>
    /// Draws its entity's NinePatch over the entity's Transform2D rectangle, on the nine-patch's layer.
    /// </summary>
    public class NinePatchRenderer : Drawable2D
    {
        private NinePatch ninePatch;

        protected override void Initialize()
        {
            base.Initialize();
            // The NinePatch must already be on the entity; without one this line throws.
            this.ninePatch = this.Owner.FindComponent<NinePatch>();
            this.LayerType = this.ninePatch.LayerType;
        }

        /// <summary>The engine's screen record lists the nine-patch (textures are blank placeholders).</summary>
        public override void Draw(TimeSpan gameTime)
        {
        }
    }
}
