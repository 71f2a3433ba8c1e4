// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.UI;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// A text in a given layer, placed by its entity's Transform2D (the game sets LocalX/LocalY, scale...).
    /// Its entity: Transform2D and the text drawable, which records Text on the screen; its child "TextEntity"
    /// holds the text's own Transform2D (the game sets its Origin).
    /// </summary>
    public class TextDrawableBlock : UIBase, ITextControl
    {
        private readonly Transform2D transform;

        public TextDrawableBlock(string name, Type layerType)
        {
            this.transform = new Transform2D();
            this.entity = new Entity(name)
                .AddComponent(this.transform)
                .AddComponent(new TextDrawable(this, layerType));
            this.entity.AddChild(new Entity("TextEntity").AddComponent(new Transform2D()));
            this.Text = string.Empty;
            this.Foreground = Color.White;
        }

        public string Text { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public bool TextWrapping { get; set; }

        public Color Foreground { get; set; }

        public bool RichTextEnabled { get; set; }

        public float LineSpacing { get; set; }

        public string FontPath { get; set; }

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
            get { return false; }
        }
    }
}
