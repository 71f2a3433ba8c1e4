// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using WaveEngine.Common.Graphics;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.UI;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// A text entry placed by its entity's Transform2D. Its entity: Transform2D, TextBoxBehavior (focus) and
    /// the text drawable, which records Text. Typed text goes to the focused one: TextBox.Focused.
    /// </summary>
    public class TextBox : UIBase, ITextControl
    {
        private readonly TextBoxBehavior behavior;

        public TextBox()
        {
            this.behavior = new TextBoxBehavior(this);
            this.entity = new Entity()
                .AddComponent(new Transform2D())
                .AddComponent(this.behavior)
                .AddComponent(new TextDrawable(this, DefaultLayers.GUI));
            this.Text = string.Empty;
        }

        /// <summary>
        /// The text box that has the focus (its TextBoxBehavior.IsFocus is true) and is still on screen, or null.
        /// The device stand-in types into it by setting Text.
        /// </summary>
        public static TextBox Focused
        {
            get
            {
                var box = FocusedBox;
                return box != null && box.behavior.IsFocus && !box.entity.IsDisposed ? box : null;
            }
        }

        public string Text { get; set; }

        public string FontPath { get; set; }

        public Color Background { get; set; }

        public Color Foreground { get; set; }

        public string MessageBoxTitle { get; set; }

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
            get { return false; }
        }

        internal static TextBox FocusedBox { get; set; }
    }
}
