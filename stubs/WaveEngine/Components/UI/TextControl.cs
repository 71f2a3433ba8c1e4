// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.UI;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// What TextBlock and TextDrawableBlock share: their entity holds a Transform2D and the text drawable,
    /// which records Text on the screen.
    /// </summary>
    public abstract class TextControl : UIBase, ITextControl
    {
        private readonly Transform2D transform;
        private readonly bool arranged;

        protected TextControl(string name, Type layerType, bool arranged)
        {
            this.arranged = arranged;
            this.transform = new Transform2D();
            this.entity = new Entity(name)
                .AddComponent(this.transform)
                .AddComponent(new TextDrawable(this, layerType));
            this.Text = string.Empty;
            this.Foreground = Color.White;
        }

        public string Text { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public bool TextWrapping { get; set; }

        public Color Foreground { get; set; }

        public float DrawOrder
        {
            get { return this.transform.DrawOrder; }
            set { this.transform.DrawOrder = value; }
        }

        string ITextControl.ShownText
        {
            get { return this.Text; }
        }

        bool ITextControl.Wraps
        {
            get { return this.TextWrapping; }
        }

        bool ITextControl.Arranged
        {
            get { return this.arranged; }
        }
    }
}
