// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Framework;

namespace WaveEngine.Components.Graphics2D
{
    /// <summary>Draws its entity's ParticleSystem2D: particles are not shown, so nothing is recorded.</summary>
    public class ParticleSystemRenderer2D : Drawable2D
    {
        public override void Draw(TimeSpan gameTime)
        {
        }
    }
}
