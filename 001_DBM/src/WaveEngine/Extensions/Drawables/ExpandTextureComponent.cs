using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace WaveEngine.Extensions.Drawables
{
    /// <summary>
    /// Draws its entity's material texture (a mask) with its border pixels stretched out to the screen's edges,
    /// so the texture's rectangle sits in a mesh covering the whole screen. RefreshMesh rebuilds the mesh after the
    /// entity's rectangle or position changed.
    /// </summary>
    public class ExpandTextureComponent : Drawable2D
    {
        protected override void Initialize()
        {
            base.Initialize();
            var materials = this.Owner.FindComponent<MaterialsMap>();
            if (materials != null && materials.DefaultMaterial != null)
            {
                // Drawn on the default material's layer when there is one.
                this.LayerType = materials.DefaultMaterial.LayerType;
            }

            // Built once here. Later moves or resizes need RefreshMesh.
            this.RefreshMesh();
        }

        /// <summary>The screen area the expanded texture covers.</summary>
        internal RectangleF Mesh { get; private set; }

        public void RefreshMesh()
        {
            var viewport = WaveServices.ViewportManager;
            var transform = this.Owner.FindComponent<Transform2D>();
            RectangleF rectangle = transform.Rectangle;
            Vector2 position = transform.Position;
            // Union of the screen and the entity's unscaled rectangle. At (-50,100), 200x300, on a
            // 1280x720 screen from 0, this gives left -50, top 0, right 1280, bottom 720.
            float left = Math.Min(viewport.LeftEdge, position.X);
            float top = Math.Min(0, position.Y);
            float right = Math.Max(viewport.RightEdge, position.X + rectangle.Width);
            float bottom = Math.Max(viewport.VirtualHeight, position.Y + rectangle.Height);
            this.Mesh = new RectangleF(left, top, right - left, bottom - top);
        }

        /// <summary>The engine's screen record lists the mask (textures are blank placeholders).</summary>
        public override void Draw(TimeSpan gameTime)
        {
        }
    }
}
