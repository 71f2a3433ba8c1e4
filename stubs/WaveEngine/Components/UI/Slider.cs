// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.UI;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// A horizontal slider placed on the virtual screen by Margin (GUI layer). Pressing or dragging along it
    /// sets Value in proportion (Minimum at its left edge, Maximum at its right edge); each change of Value
    /// raises RealTimeValueChanged. Its entity: Transform2D, RectangleCollider2D, TouchGestures and the
    /// text drawable, which records the Value.
    /// </summary>
    public class Slider : UIBase, ITextControl
    {
        private readonly Transform2D transform;
        private int value;

        public Slider()
        {
            this.transform = new Transform2D();
            var gestures = new TouchGestures();
            this.entity = new Entity()
                .AddComponent(this.transform)
                .AddComponent(new RectangleCollider2D())
                .AddComponent(gestures)
                .AddComponent(new TextDrawable(this, DefaultLayers.GUI));
            gestures.TouchPressed += (s, e) => this.Follow(e.GestureSample.Position);
            gestures.TouchMoved += (s, e) => this.Follow(e.GestureSample.Position);
            this.Maximum = 100;
        }

        public event EventHandler<ChangedEventArgs> RealTimeValueChanged;

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        public int Value
        {
            get
            {
                return this.value;
            }

            set
            {
                int clamped = Math.Max(this.Minimum, Math.Min(this.Maximum, value));
                if (clamped != this.value)
                {
                    this.value = clamped;
                    var handler = this.RealTimeValueChanged;
                    if (handler != null)
                    {
                        handler(this, new ChangedEventArgs(clamped));
                    }
                }
            }
        }

        string ITextControl.ShownText
        {
            get { return this.value.ToString(); }
        }

        bool ITextControl.Wraps
        {
            get { return false; }
        }

        bool ITextControl.Arranged
        {
            get { return true; }
        }

        private void Follow(Vector2 position)
        {
            var area = this.transform.ScreenRectangle;
            if (area.Width > 0)
            {
                float fraction = Math.Max(0, Math.Min(1, (position.X - area.X) / area.Width));
                this.Value = this.Minimum + (int)Math.Round(fraction * (this.Maximum - this.Minimum));
            }
        }
    }
}
