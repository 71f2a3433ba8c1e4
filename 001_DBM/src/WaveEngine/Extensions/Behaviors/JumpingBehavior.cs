using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Makes its entity jump (bounce away from its initial position and back, vertically or, with HorizonantalShake,
    /// horizontally). Each bounce is AmplitudeDecrement lower than the last; with 0 it jumps until stopped.
    /// </summary>
    public class JumpingBehavior : Behavior
    {
        private const int Amplitude = 20;
        private Transform2D transform2D;
        private Vector2 initialPosition;
        private float amplitude;
        private float phase;

        public JumpingBehavior()
        {
            this.AmplitudeDecrement = 4;
            this.VelocityFactor = 0.2f;
            // Stays idle until DoEffect activates it. Update turns it off again when the jump is
            // over.
            this.IsActive = false;
        }

        /// <summary>Height lost at each bounce.</summary>
        public int AmplitudeDecrement { get; set; }

        /// <summary>Phase advanced per 60th of a second (radians).</summary>
        public float VelocityFactor { get; set; }

        public bool HorizonantalShake { get; set; }

        private Transform2D Transform
        {
            get { return this.transform2D ?? (this.transform2D = this.Owner.FindComponent<Transform2D>()); }
        }

        /// <summary>Takes the entity's current local position as the one it jumps from.</summary>
        public void UpdateInitialPosition()
        {
            this.initialPosition = this.Transform.LocalPosition;
        }

        /// <summary>Starts jumping from the initial position, at full amplitude.</summary>
        public void DoEffect()
        {
            if (this.IsActive)
            {
                // A restart mid-jump puts the entity back first, so the jump never starts from a
                // displaced spot.
                this.Transform.LocalPosition = this.initialPosition;
            }
            else
            {
                this.UpdateInitialPosition();
            }

            this.amplitude = Amplitude;
            this.phase = 0;
            this.IsActive = true;
        }

        protected override void Update(TimeSpan gameTime)
        {
            // Independent of the frame rate. At 60 fps each frame advances VelocityFactor radians,
            // so with 0.2 one bounce (π) takes about 16 frames.
            this.phase += this.VelocityFactor * (float)gameTime.TotalSeconds * 60;
            // Each half sine wave is one bounce. With the defaults, 20 / 4 = 5 bounces take the
            // amplitude to 0.
            if (this.phase >= Math.PI)
            {
                this.phase -= (float)Math.PI;
                this.amplitude -= this.AmplitudeDecrement;
            }

            // Ends exactly at the initial position and deactivates. With AmplitudeDecrement 0 this
            // is never reached.
            if (this.amplitude <= 0)
            {
                this.Transform.LocalPosition = this.initialPosition;
                this.IsActive = false;
                return;
            }

            // Negated, so each bounce moves towards smaller Y (or X) first.
            float offset = -this.amplitude * (float)Math.Sin(this.phase);
            this.Transform.LocalPosition = this.HorizonantalShake
                ? new Vector2(this.initialPosition.X + offset, this.initialPosition.Y)
                : new Vector2(this.initialPosition.X, this.initialPosition.Y + offset);
        }
    }
}
