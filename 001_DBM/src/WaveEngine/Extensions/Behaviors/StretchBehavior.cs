/*
 * Each frame, puts its entity at the viewport's left edge and top, and scales its Transform2D. The
 * scale makes its rectangle span from the left edge to the right edge and cover the full virtual
 * height.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace WaveEngine.Extensions.Behaviors
{
    /// <summary>
    /// Stretches its entity (a panel of Transform2D.Rectangle size) over the whole screen, edge to edge, each frame.
    /// </summary>
    public class StretchBehavior : Behavior
    {
        private Transform2D transform2D;

        protected override void Update(TimeSpan gameTime)
        {
            if (this.transform2D == null)
            {
                this.transform2D = this.Owner.FindComponent<Transform2D>();
            }

            var viewport = WaveServices.ViewportManager;
            // A zero or negative size counts as 1, which avoids dividing by zero.
            float width = this.transform2D.Rectangle.Width > 0 ? this.transform2D.Rectangle.Width : 1;
            float height = this.transform2D.Rectangle.Height > 0 ? this.transform2D.Rectangle.Height : 1;
            this.transform2D.Position = new Vector2(viewport.LeftEdge, 0);
            // Example: edges at -100 and 1380 with a 740-wide rectangle give an X scale of 2. A
            // virtual height of 720 over a 360-high rectangle gives a Y scale of 2.
            this.transform2D.Scale = new Vector2((viewport.RightEdge - viewport.LeftEdge) / width, viewport.VirtualHeight / height);
        }
    }
}
