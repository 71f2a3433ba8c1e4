using System;
using WaveEngine.Framework;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// A drawable that draws nothing: it makes an entity (a touch area, a container) count as drawn without showing anything.
    /// </summary>
    public class DummyRenderer2D : Drawable2D
    {
        /// <summary>
        /// Must stay empty: drawing anything here would make the touch area or container visible.
        /// </summary>
        public override void Draw(TimeSpan gameTime)
        {
        }
    }
}
