// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;

namespace WaveEngine.Framework.Physics2D
{
    /// <summary>The touchable area of an entity; Contain tests a virtual-screen point.</summary>
    public abstract class Collider2D : Component
    {
        public float UpdateOrder { get; set; }

        public Color DebugLineColor { get; set; }

        public abstract bool Contain(Vector2 point);
    }

    /// <summary>
    /// The entity's Transform2D rectangle (rotated and scaled with it), or a rectangle of Size around the
    /// same pivot when Size is set.
    /// </summary>
    public class RectangleCollider2D : Collider2D
    {
        public Vector2 Size { get; set; }

        public override bool Contain(Vector2 point)
        {
            Transform2D transform = this.Owner != null ? this.Owner.FindComponent<Transform2D>(false) : null;
            if (transform == null)
            {
                return false;
            }

            RectangleF bounds = transform.LocalBounds;
            if (this.Size != Vector2.Zero)
            {
                bounds = new RectangleF(-transform.Origin.X * this.Size.X, -transform.Origin.Y * this.Size.Y, this.Size.X, this.Size.Y);
            }

            Vector2 local = transform.ToLocal(point);
            return local.X >= bounds.X && local.X <= bounds.X + bounds.Width && local.Y >= bounds.Y && local.Y <= bounds.Y + bounds.Height;
        }
    }
}
