/*
 * Builds two preset 2D particle systems and returns them unattached and not emitting, so the
 * caller must add them to an entity and set Emit to start them.
 */
using WaveEngine.Common.Math;
using WaveEngine.Components.Particles;

namespace DBM.Factories
{
    public class ParticlesFactory
    {
        /// <summary>
        /// Background sparkle: up to 100 particles, emitted 50 per second, each living 1.5–3
        /// seconds. They drift up and left with random spread and shrink to nothing (EndDeltaScale
        /// 0). The emitter covers entitySize times scale, so scale 0.5 halves the emitting area.
        /// </summary>
        public static ParticleSystem2D CreateBackParticles(Vector3 entitySize, float scale = 1)
        {
            var particleSystem = new ParticleSystem2D
            {
                NumParticles = 100,
                EmitRate = 50,
                MinLife = 1.5f,
                MaxLife = 3f,

                LocalVelocity = new Vector2(-1.2f, -1.2f),
                RandomVelocity = new Vector2(0.5f, 0.5f),

                MinSize = 2,
                MaxSize = 12,
                EndDeltaScale = 0f,

                EmitterSize = entitySize * scale,
                EmitterShape = ParticleSystem2D.Shape.ShapeCuad,
                Emit = false,
                
            };

            return particleSystem;
        }
        /// <summary>
        /// Bubble effect: at most 4 motionless, non-rotating particles of size 100, each living
        /// exactly 4 seconds and growing toward 5 times their size. They come from a unit-sized
        /// emitter whatever size is passed in.
        /// </summary>
        public static ParticleSystem2D CreateBubbleParticles(Vector3 entitySize, float scale = 1)
        {
            var particleSystem = new ParticleSystem2D
            {
                NumParticles = 4,
                EmitRate = 8,
                MinLife = 4,
                MaxLife = 4,

                LocalVelocity = Vector2.Zero,
                RandomVelocity = Vector2.Zero,
				
				MinSize = 100,
                MaxSize = 100,

                EndDeltaScale = 5,

                MaxRotateSpeed = 0, 
                MinRotateSpeed = 0,
                InitialAngle = 0,

                EmitterSize = Vector3.One,
                EmitterShape = ParticleSystem2D.Shape.ShapeCuad,
                Emit = false,

            };

            return particleSystem;
        }
    }
}
