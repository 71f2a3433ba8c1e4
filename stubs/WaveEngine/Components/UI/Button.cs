// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.UI;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// A push button placed on the virtual screen by Margin and its alignments (GUI layer).
    /// Its entity: Transform2D, RectangleCollider2D, TouchGestures and the text drawable (records Text);
    /// Click is raised by a tap on it.
    /// </summary>
    public class Button : UIBase, ITextControl
    {
        public Button()
        {
            var gestures = new TouchGestures();
            this.entity = new Entity()
                .AddComponent(new Transform2D())
                .AddComponent(new RectangleCollider2D())
                .AddComponent(gestures)
                .AddComponent(new TextDrawable(this, DefaultLayers.GUI));
            gestures.TouchTap += (s, e) =>
            {
                var handler = this.Click;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            };
            this.Text = string.Empty;
        }

        public event EventHandler Click;

        public string Text { get; set; }

        public Color BorderColor { get; set; }

        string ITextControl.ShownText
        {
            get { return this.Text; }
        }

        bool ITextControl.Wraps
        {
            get { return false; }
        }

        bool ITextControl.Arranged
        {
            get { return true; }
        }
    }
}
