// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;

namespace WaveEngine.Components.UI
{
    /// <summary>What a UI control tells its TextDrawable.</summary>
    internal interface ITextControl
    {
        /// <summary>The text shown (null: nothing is recorded).</summary>
        string ShownText { get; }

        bool Wraps { get; }

        /// <summary>Placed on the virtual screen by Margin and alignments (when its entity has no parent).</summary>
        bool Arranged { get; }
    }

    /// <summary>
    /// Draws a UI control's text with the blank placeholder font (every character CharWidth wide, lines
    /// LineHeight high): sizes the entity's Transform2D.Rectangle to the control's Width/Height (or to its
    /// text when they are not set), places arranged controls, and records the text over that rectangle.
    /// </summary>
    internal class TextDrawable : Drawable2D
    {
        internal const float CharWidth = 16;
        internal const float LineHeight = 32;

        private readonly UIBase control;

        internal TextDrawable(UIBase control, Type layerType)
            : base(layerType)
        {
            this.control = control;
        }

        public override void Draw(TimeSpan gameTime)
        {
            this.Arrange();
            var text = ((ITextControl)this.control).ShownText;
            if (text != null)
            {
                this.RecordDrawn(text);
            }
        }

        /// <summary>Sets the rectangle (and the place of an arranged control) from the control's settings.</summary>
        internal void Arrange()
        {
            var transform = this.Owner.FindComponent<Transform2D>(false);
            if (transform == null)
            {
                return;
            }

            var settings = (ITextControl)this.control;
            var size = Measure(settings.ShownText ?? string.Empty, this.control.Width, settings.Wraps);
            float width = Given(this.control.Width) ? this.control.Width : size.X;
            float height = Given(this.control.Height) ? this.control.Height : size.Y;

            if (settings.Arranged && this.Owner.Parent == null)
            {
                var margin = this.control.Margin;
                float screenWidth = WaveServices.ViewportManager.VirtualWidth;
                float screenHeight = WaveServices.ViewportManager.VirtualHeight;
                if (this.control.HorizontalAlignment == HorizontalAlignment.Stretch && !Given(this.control.Width))
                {
                    width = screenWidth - margin.Left - margin.Right;
                }

                if (this.control.VerticalAlignment == VerticalAlignment.Stretch && !Given(this.control.Height))
                {
                    height = screenHeight - margin.Top - margin.Bottom;
                }

                float x = Place(this.control.HorizontalAlignment == HorizontalAlignment.Center, this.control.HorizontalAlignment == HorizontalAlignment.Right, screenWidth, width, margin.Left, margin.Right);
                float y = Place(this.control.VerticalAlignment == VerticalAlignment.Center, this.control.VerticalAlignment == VerticalAlignment.Bottom, screenHeight, height, margin.Top, margin.Bottom);
                transform.LocalPosition = new Vector2(x, y);
            }

            transform.Rectangle = new RectangleF(0, 0, width, height);
        }

        /// <summary>Size of a text in the placeholder font, wrapped at the given width when asked.</summary>
        internal static Vector2 Measure(string text, float width, bool wrap)
        {
            int perLine = wrap && Given(width) ? Math.Max(1, (int)(width / CharWidth)) : int.MaxValue;
            int lines = 0;
            int longest = 0;
            foreach (var paragraph in text.Split('\n'))
            {
                int length = paragraph.TrimEnd('\r').Length;
                lines += Math.Max(1, (length + perLine - 1) / perLine);
                longest = Math.Max(longest, Math.Min(length, perLine));
            }

            return new Vector2(longest * CharWidth, lines * LineHeight);
        }

        private static bool Given(float value)
        {
            return !float.IsNaN(value) && value > 0;
        }

        private static float Place(bool center, bool end, float screen, float size, float before, float after)
        {
            if (center)
            {
                return ((screen - size) / 2) + before - after;
            }

            return end ? screen - size - after : before;
        }
    }
}
