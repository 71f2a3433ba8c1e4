// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// What the visible drawables drew in the last frame (filled by Game.DrawFrame through
// Drawable2D.RecordDrawn), for a device stand-in to print.
using System;
using System.Collections.Generic;
using System.Globalization;
using WaveEngine.Common.Math;

namespace WaveEngine.Framework.Graphics
{
    public sealed class ScreenRecordEntry
    {
        public ScreenRecordEntry(string entityPath, string drawableType, string content, RectangleF rectangle, float opacity)
        {
            this.EntityPath = entityPath;
            this.DrawableType = drawableType;
            this.Content = content;
            this.Rectangle = rectangle;
            this.Opacity = opacity;
        }

        /// <summary>Entity names from the root, joined by '.'.</summary>
        public string EntityPath { get; private set; }

        /// <summary>The type name of the drawable component.</summary>
        public string DrawableType { get; private set; }

        /// <summary>The text shown, or the sprite/texture name (null when the drawable did not say).</summary>
        public string Content { get; private set; }

        /// <summary>Bounds on the virtual screen (1440x1080).</summary>
        public RectangleF Rectangle { get; private set; }

        /// <summary>Opacity including the parents'.</summary>
        public float Opacity { get; private set; }

        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0} {1}{2} [{3:0},{4:0} {5:0}x{6:0}]{7}",
                this.EntityPath,
                this.DrawableType,
                this.Content == null ? string.Empty : " \"" + this.Content + "\"",
                this.Rectangle.X,
                this.Rectangle.Y,
                this.Rectangle.Width,
                this.Rectangle.Height,
                this.Opacity < 1 ? string.Format(CultureInfo.InvariantCulture, " opacity {0:0.##}", this.Opacity) : string.Empty);
        }
    }

    public static class ScreenRecord
    {
        private static readonly object Sync = new object();
        private static List<ScreenRecordEntry> building = new List<ScreenRecordEntry>();
        private static List<ScreenRecordEntry> lastFrame = new List<ScreenRecordEntry>();

        /// <summary>The entries of the last drawn frame, back to front.</summary>
        public static IList<ScreenRecordEntry> LastFrame
        {
            get
            {
                lock (Sync)
                {
                    return lastFrame.AsReadOnly();
                }
            }
        }

        internal static void BeginFrame()
        {
            lock (Sync)
            {
                building = new List<ScreenRecordEntry>();
            }
        }

        internal static void Add(ScreenRecordEntry entry)
        {
            lock (Sync)
            {
                building.Add(entry);
            }
        }

        internal static int Count
        {
            get
            {
                lock (Sync)
                {
                    return building.Count;
                }
            }
        }

        internal static void EndFrame()
        {
            lock (Sync)
            {
                lastFrame = building;
            }
        }
    }
}
