// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace WaveEngine.Materials
{
    /// <summary>
    /// The plain textured material. Its diffuse texture is given, or loaded from DiffusePath (a blank
    /// placeholder) when the material is initialized. Nothing is rendered.
    /// </summary>
    public class StandardMaterial : Material
    {
        public StandardMaterial()
            : base(DefaultLayers.Alpha)
        {
            this.LightingEnabled = true;
        }

        public Texture2D Diffuse { get; set; }

        public string DiffusePath { get; set; }

        public bool LightingEnabled { get; set; }

        public override void Initialize(AssetsContainer assets)
        {
            base.Initialize(assets);
            if (this.Diffuse == null && !string.IsNullOrEmpty(this.DiffusePath) && assets != null)
            {
                this.Diffuse = assets.LoadAsset<Texture2D>(this.DiffusePath);
            }
        }
    }
}
