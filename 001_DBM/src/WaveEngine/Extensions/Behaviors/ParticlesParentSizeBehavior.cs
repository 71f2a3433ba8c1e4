/*
 * Each frame, sets the particle emitter of the entity to the size of its parent's Transform2D
 * rectangle, multiplied by the parent's scale and then by Scale. Nothing happens while either
 * component is missing.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Components.Particles;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Sizes its entity's particle emitter to the parent entity's rectangle (with its scale), times Scale, each frame.
    /// </summary>
    public class ParticlesParentSizeBehavior : Behavior
    {
        public ParticlesParentSizeBehavior()
        {
            // A default Scale of one makes the emitter match the parent's scaled rectangle
            // exactly.
            this.Scale = Vector2.One;
        }

        public Vector2 Scale { get; set; }

        protected override void Update(TimeSpan gameTime)
        {
            var particles = this.Owner.FindComponent<ParticleSystem2D>();
            // An entity with no parent, or a parent without a Transform2D, skips the update
            // instead of throwing.
            var parent = this.Owner.Parent != null ? this.Owner.Parent.FindComponent<Transform2D>() : null;
            if (particles != null && parent != null)
            {
                Vector2 parentScale = parent.Scale;
                // Example: a 200 by 100 parent rectangle with scale (0.5, 2) and Scale (1, 1)
                // gives a 100 by 200 emitter. Depth stays 0.
                particles.EmitterSize = new Vector3(
                    parent.Rectangle.Width * parentScale.X * this.Scale.X,
                    parent.Rectangle.Height * parentScale.Y * this.Scale.Y,
                    0);
            }
        }
    }
}
