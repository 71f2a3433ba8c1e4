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

    /// <summary>
    /// What was drawn, in order. Each entry is described (path, rectangle, opacity) when the frame is first read,
    /// between frames, from the state the frame left: most frames are never read.
    /// </summary>
    public static class ScreenRecord
    {
        private static readonly object Sync = new object();
        private static List<Func<ScreenRecordEntry>> building = new List<Func<ScreenRecordEntry>>();
        private static List<Func<ScreenRecordEntry>> drawn = new List<Func<ScreenRecordEntry>>();
        private static IList<ScreenRecordEntry> lastFrame;

        /// <summary>The entries of the last drawn frame, back to front.</summary>
        public static IList<ScreenRecordEntry> LastFrame
        {
            get
            {
                lock (Sync)
                {
                    if (lastFrame == null)
                    {
                        lastFrame = drawn.ConvertAll(describe => describe()).AsReadOnly();
                    }

                    return lastFrame;
                }
            }
        }

        internal static void BeginFrame()
        {
            building = new List<Func<ScreenRecordEntry>>(building.Count);
        }

        // The frame being drawn is only touched by the game loop; the lock guards the hand-over to readers.
        internal static void Add(Func<ScreenRecordEntry> describe)
        {
            building.Add(describe);
        }

        internal static int Count
        {
            get { return building.Count; }
        }

        internal static void EndFrame()
        {
            lock (Sync)
            {
                drawn = building;
                lastFrame = null;
            }
        }
    }
}
