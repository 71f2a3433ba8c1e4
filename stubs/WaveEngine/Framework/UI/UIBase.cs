// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
//
// Hook for UI controls (TextBlock, Button, ...): UIBase keeps Width, Height, Margin and the alignments;
// Arrange(container) (internal) gives the control's rectangle inside a container rectangle (its parent's, or
// the virtual screen), which the control puts in its entity's Transform2D.
using System;
using WaveEngine.Common.Math;

namespace WaveEngine.Framework.UI
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch,
    }

    /// <summary>Space around a UI control: left, top, right, bottom.</summary>
    public struct Thickness
    {
        public Thickness(float uniform)
            : this(uniform, uniform, uniform, uniform)
        {
        }

        public Thickness(float left, float top, float right, float bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        public float Left { get; private set; }

        public float Top { get; private set; }

        public float Right { get; private set; }

        public float Bottom { get; private set; }
    }

    /// <summary>Base of the UI controls: a decorated entity laid out by size, margin and alignment.</summary>
    public abstract class UIBase : BaseDecorator
    {
        public float Width { get; set; }

        public float Height { get; set; }

        public Thickness Margin { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>The control's rectangle inside container (Stretch fills it less the margin).</summary>
        internal RectangleF Arrange(RectangleF container)
        {
            float width = this.HorizontalAlignment == HorizontalAlignment.Stretch ? container.Width - this.Margin.Left - this.Margin.Right : this.Width;
            float height = this.VerticalAlignment == VerticalAlignment.Stretch ? container.Height - this.Margin.Top - this.Margin.Bottom : this.Height;

            float x;
            switch (this.HorizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    x = container.X + ((container.Width - width) / 2) + this.Margin.Left - this.Margin.Right;
                    break;
                case HorizontalAlignment.Right:
                    x = container.X + container.Width - width - this.Margin.Right;
                    break;
                default:
                    x = container.X + this.Margin.Left;
                    break;
            }

            float y;
            switch (this.VerticalAlignment)
            {
                case VerticalAlignment.Center:
                    y = container.Y + ((container.Height - height) / 2) + this.Margin.Top - this.Margin.Bottom;
                    break;
                case VerticalAlignment.Bottom:
                    y = container.Y + container.Height - height - this.Margin.Bottom;
                    break;
                default:
                    y = container.Y + this.Margin.Top;
                    break;
            }

            return new RectangleF(x, y, width, height);
        }
    }
}
