// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Math;

namespace WaveEngine.Framework.Graphics
{
    /// <summary>A 2D camera over the virtual screen (nothing is rendered: its projection is the identity).</summary>
    public class Camera2D : Component
    {
        public Matrix ViewProjection
        {
            get { return Matrix.Identity; }
        }
    }
}
