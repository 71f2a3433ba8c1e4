// Stand-in for the WaveEngine 2.x engine, written from the game's calls.
using System;
using WaveEngine.Framework;

namespace WaveEngine.Components.UI
{
    /// <summary>
    /// The focus of a TextBox. Setting IsFocus does not raise GotFocus/LostFocus (the game raises its own);
    /// a focused text box is the one TextBox.Focused returns, the one typed text goes to. The text that the
    /// keyboard's input dialog gives (EnterText) ends the focus, raising LostFocus.
    /// </summary>
    public class TextBoxBehavior : Behavior
    {
        private bool isFocus;

        internal TextBoxBehavior(TextBox textBox)
        {
            this.TextBox = textBox;
        }

        public event EventHandler GotFocus;

        public event EventHandler LostFocus;

        public bool IsFocus
        {
            get
            {
                return this.isFocus;
            }

            set
            {
                this.isFocus = value;
                if (value)
                {
                    TextBox.FocusedBox = this.TextBox;
                }
                else if (TextBox.FocusedBox == this.TextBox)
                {
                    TextBox.FocusedBox = null;
                }
            }
        }

        internal TextBox TextBox { get; private set; }

        public void EnterText(string text)
        {
            this.TextBox.Text = text;
            this.IsFocus = false;
            var handler = this.LostFocus;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void Update(TimeSpan gameTime)
        {
        }
    }
}
