// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Hook for other stand-ins: Transform2D.ScreenRectangle (internal) is the entity's Rectangle, placed by its
// Origin and world transform, as an axis-aligned rectangle on the virtual screen; ToLocal (internal) maps a
// virtual-screen point into the transform's local space (used by the colliders' hit test).
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;

namespace WaveEngine.Framework.Graphics
{
    /// <summary>
    /// 3D view of an entity's transform: Position (X, Y, DrawOrder) and rotations around X, Y (card flips) and Z
    /// (the 2D rotation). Every Transform3D of this game is a Transform2D.
    /// </summary>
    public abstract class Transform3D : Component
    {
        internal Vector2 localPosition;
        internal float localDrawOrder;
        internal Vector3 localRotation;
        internal Vector2 localScale = Vector2.One;

        public Vector3 Position
        {
            get
            {
                Transform2D self = (Transform2D)this;
                return new Vector3(self.X, self.Y, self.DrawOrder);
            }

            set
            {
                Transform2D self = (Transform2D)this;
                self.Position = new Vector2(value.X, value.Y);
                self.DrawOrder = value.Z;
            }
        }

        public Vector3 LocalRotation
        {
            get { return this.localRotation; }
            set { this.localRotation = value; }
        }

        public Vector3 Rotation
        {
            get
            {
                Transform2D parent = ((Transform2D)this).ParentTransform;
                return parent == null ? this.localRotation : parent.Transform3D.Rotation + this.localRotation;
            }
        }
    }

    /// <summary>
    /// Position, rotation, scale, opacity and draw order of an entity, relative to the parent entity's
    /// Transform2D (Local*) or on the virtual screen. Lower DrawOrder is in front. Rectangle is the local size
    /// of what the entity shows; Origin the pivot inside it (0..1).
    /// </summary>
    public class Transform2D : Transform3D
    {
        private float opacity = 1;

        public Transform2D()
        {
            this.Rectangle = new RectangleF(0, 0, 0, 0);
        }

        public Transform3D Transform3D
        {
            get { return this; }
        }

        public Vector2 Origin { get; set; }

        /// <summary>A field, as the game changes its Width/Height in place.</summary>
        public RectangleF Rectangle;

        public SpriteEffects Effect { get; set; }

        public Vector2 LocalPosition
        {
            get { return this.localPosition; }
            set { this.localPosition = value; }
        }

        public float LocalX
        {
            get { return this.localPosition.X; }
            set { this.localPosition.X = value; }
        }

        public float LocalY
        {
            get { return this.localPosition.Y; }
            set { this.localPosition.Y = value; }
        }

        public new Vector2 Position
        {
            get
            {
                Matrix world = this.WorldTransform;
                return new Vector2(world.M41, world.M42);
            }

            set
            {
                Transform2D parent = this.ParentTransform;
                this.localPosition = parent == null ? value : parent.ToLocal(value);
            }
        }

        public float X
        {
            get { return this.Position.X; }
            set { this.Position = new Vector2(value, this.Position.Y); }
        }

        public float Y
        {
            get { return this.Position.Y; }
            set { this.Position = new Vector2(this.Position.X, value); }
        }

        public float LocalRotation
        {
            get { return this.localRotation.Z; }
            set { this.localRotation.Z = value; }
        }

        public new float Rotation
        {
            get
            {
                Transform2D parent = this.ParentTransform;
                return (parent == null ? 0 : parent.Rotation) + this.localRotation.Z;
            }

            set
            {
                Transform2D parent = this.ParentTransform;
                this.localRotation.Z = value - (parent == null ? 0 : parent.Rotation);
            }
        }

        public Vector2 LocalScale
        {
            get { return this.localScale; }
            set { this.localScale = value; }
        }

        public float LocalXScale
        {
            get { return this.localScale.X; }
            set { this.localScale.X = value; }
        }

        public float LocalYScale
        {
            get { return this.localScale.Y; }
            set { this.localScale.Y = value; }
        }

        public Vector2 Scale
        {
            get
            {
                Transform2D parent = this.ParentTransform;
                return parent == null ? this.localScale : parent.Scale * this.localScale;
            }

            set
            {
                Transform2D parent = this.ParentTransform;
                Vector2 parentScale = parent == null ? Vector2.One : parent.Scale;
                this.localScale = new Vector2(Divide(value.X, parentScale.X), Divide(value.Y, parentScale.Y));
            }
        }

        public float XScale
        {
            get { return this.Scale.X; }
            set { this.Scale = new Vector2(value, this.Scale.Y); }
        }

        public float YScale
        {
            get { return this.Scale.Y; }
            set { this.Scale = new Vector2(this.Scale.X, value); }
        }

        public float LocalDrawOrder
        {
            get { return this.localDrawOrder; }
            set { this.localDrawOrder = value; }
        }

        public float DrawOrder
        {
            get
            {
                Transform2D parent = this.ParentTransform;
                return (parent == null ? 0 : parent.DrawOrder) + this.localDrawOrder;
            }

            set
            {
                Transform2D parent = this.ParentTransform;
                this.localDrawOrder = value - (parent == null ? 0 : parent.DrawOrder);
            }
        }

        /// <summary>This entity's own opacity (0..1).</summary>
        public float Opacity
        {
            get { return this.opacity; }
            set { this.opacity = value; }
        }

        /// <summary>Opacity multiplied by the parents' opacities.</summary>
        public float GlobalOpacity
        {
            get
            {
                Transform2D parent = this.ParentTransform;
                return parent == null ? this.opacity : parent.GlobalOpacity * this.opacity;
            }
        }

        /// <summary>Local scale, rotation and position composed with the parents' (row vectors).</summary>
        public Matrix WorldTransform
        {
            get
            {
                Matrix local = Matrix.Create2D(this.localScale.X, this.localScale.Y, this.localRotation.Z, this.localPosition.X, this.localPosition.Y);
                Transform2D parent = this.ParentTransform;
                return parent == null ? local : local * parent.WorldTransform;
            }
        }

        /// <summary>The Transform2D of the owner's parent entity, if any.</summary>
        internal Transform2D ParentTransform
        {
            get
            {
                Entity parent = this.Owner != null ? this.Owner.Parent : null;
                return parent != null ? parent.FindComponent<Transform2D>(false) : null;
            }
        }

        /// <summary>The local rectangle placed by Origin (pivot at 0,0).</summary>
        internal RectangleF LocalBounds
        {
            get
            {
                RectangleF r = this.Rectangle;
                return new RectangleF(r.X - (this.Origin.X * r.Width), r.Y - (this.Origin.Y * r.Height), r.Width, r.Height);
            }
        }

        /// <summary>Axis-aligned bounds of LocalBounds on the virtual screen.</summary>
        internal RectangleF ScreenRectangle
        {
            get { return BoundsOf(this.LocalBounds, this.WorldTransform); }
        }

        /// <summary>Maps a virtual-screen point into this transform's local space.</summary>
        internal Vector2 ToLocal(Vector2 point)
        {
            Matrix m = this.WorldTransform;
            float det = (m.M11 * m.M22) - (m.M21 * m.M12);
            if (det == 0)
            {
                return new Vector2(float.NaN, float.NaN);
            }

            float qx = point.X - m.M41;
            float qy = point.Y - m.M42;
            return new Vector2(((m.M22 * qx) - (m.M21 * qy)) / det, ((-m.M12 * qx) + (m.M11 * qy)) / det);
        }

        internal static RectangleF BoundsOf(RectangleF local, Matrix world)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector2 corner = new Vector2(local.X + ((i & 1) == 0 ? 0 : local.Width), local.Y + ((i & 2) == 0 ? 0 : local.Height));
                Vector2 p = Vector2.Transform(corner, world);
                minX = System.Math.Min(minX, p.X);
                minY = System.Math.Min(minY, p.Y);
                maxX = System.Math.Max(maxX, p.X);
                maxY = System.Math.Max(maxY, p.Y);
            }

            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }

        private static float Divide(float value, float by)
        {
            return by == 0 ? value : value / by;
        }
    }
}
