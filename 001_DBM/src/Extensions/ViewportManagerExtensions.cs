/*
 * Limits the viewport's visible edges to a maximum screen size centred on the virtual screen. The
 * margin allowed on each side is half the difference between Game.MAX_SCREEN_WIDTH or
 * MAX_SCREEN_HEIGHT and the virtual size. The limited width, height and rectangle all come from
 * those clamped edges, and VirtualScreenAlphaScissorLayer uses the rectangle as its clip.
 */
using System;
using System.Linq;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Math;

namespace DBM.Extensions
{
    public static class ViewportManagerExtensions
    {
        /// <summary>
        /// These margins are computed once, when the class is first used, so the ViewportManager
        /// must be ready by then. For example, a maximum width 200 units above the virtual width
        /// gives a margin of 100, so the left edge is never below -100 and the right edge never
        /// above the virtual width plus 100.
        /// </summary>
        static readonly float widthDiff = (Game.MAX_SCREEN_WIDTH - WaveServices.ViewportManager.VirtualWidth) * .5f;
        static readonly float heightDiff = (Game.MAX_SCREEN_HEIGHT - WaveServices.ViewportManager.VirtualHeight) * .5f;

        public static float LimitedLeftEdge(this ViewportManager viewport)
        {
            return Math.Max(-widthDiff, viewport.LeftEdge);
        }
        public static float LimitedRightEdge(this ViewportManager viewport)
        {
            return Math.Min(viewport.VirtualWidth + widthDiff, viewport.RightEdge);
        }
        public static float LimitedTopEdge(this ViewportManager viewport)
        {
            return Math.Max(-heightDiff, viewport.TopEdge);
        }
        public static float LimitedBottomEdge(this ViewportManager viewport)
        {
            return Math.Min(viewport.VirtualHeight + heightDiff, viewport.BottomEdge);
        }
        public static float LimitedVirtualWidth(this ViewportManager viewport)
        {
            return viewport.LimitedRightEdge() - viewport.LimitedLeftEdge();
        }
        public static float LimitedVirtualHeight(this ViewportManager viewport)
        {
            return viewport.LimitedBottomEdge() - viewport.LimitedTopEdge();
        }
        public static Rectangle LimitedVirtualScreenRectangle(this ViewportManager viewport)
        {
            // The edges are truncated to int, and the width is one unit wider than the truncated
            // limited width, while the height gets no such extra unit.
            return new Rectangle(
                    (int)viewport.LimitedLeftEdge(),
                    (int)viewport.LimitedTopEdge(),
                    (int)viewport.LimitedVirtualWidth() + 1,
                    (int)viewport.LimitedVirtualHeight());
        }
    }
}
