// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Components.Graphics3D
{
    /// <summary>Turns its entity around Z by IncreaseZ radians a second.</summary>
    public class Spinner : Behavior
    {
        public float IncreaseZ { get; set; }

        protected override void Update(TimeSpan gameTime)
        {
            var transform = this.Owner.FindComponent<Transform2D>(false);
            if (transform != null)
            {
                transform.Rotation += this.IncreaseZ * (float)gameTime.TotalSeconds;
            }
        }
    }
}
