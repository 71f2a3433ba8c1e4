// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Common.Graphics;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Components.Cameras
{
    /// <summary>
    /// A camera looking at the virtual screen. Its entity: Transform2D and Camera2D. It keeps the settings
    /// the scenes give it; nothing is rendered.
    /// </summary>
    public class FixedCamera2D : BaseDecorator
    {
        public FixedCamera2D(string name)
        {
            this.entity = new Entity(name)
                .AddComponent(new Transform2D())
                .AddComponent(new Camera2D());
            this.ClearFlags = ClearFlags.All;
            this.BackgroundColor = Color.Black;
        }

        public float FieldOfView { get; set; }

        public float NearPlane { get; set; }

        public float FarPlane { get; set; }

        public ClearFlags ClearFlags { get; set; }

        public Color BackgroundColor { get; set; }
    }
}
