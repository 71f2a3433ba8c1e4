// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Common.Graphics;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.UI;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// A text placed on the virtual screen by Margin and its alignments (GUI layer).
    /// Its entity: Transform2D and the text drawable, which records Text on the screen.
    /// </summary>
    public class TextBlock : UIBase, ITextControl
    {
        private readonly Transform2D transform;

        public TextBlock()
        {
            this.transform = new Transform2D();
            this.entity = new Entity()
                .AddComponent(this.transform)
                .AddComponent(new TextDrawable(this, DefaultLayers.GUI));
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
            get { return true; }
        }
    }
}
