// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Common.Math;
using WaveEngine.Framework;

namespace WaveEngine.Components.Particles
{
    /// <summary>The settings of a 2D particle emitter. It keeps them; no particle is drawn.</summary>
    public class ParticleSystem2D : Component
    {
        public enum Shape
        {
            ShapeCuad,
        }

        public bool Emit { get; set; }

        public int NumParticles { get; set; }

        public int EmitRate { get; set; }

        public float MinLife { get; set; }

        public float MaxLife { get; set; }

        public Vector2 LocalVelocity { get; set; }

        public Vector2 RandomVelocity { get; set; }

        public float MinSize { get; set; }

        public float MaxSize { get; set; }

        public float EndDeltaScale { get; set; }

        public Vector3 EmitterSize { get; set; }

        public Shape EmitterShape { get; set; }

        public float MaxRotateSpeed { get; set; }

        public float MinRotateSpeed { get; set; }

        public float InitialAngle { get; set; }
    }
}
