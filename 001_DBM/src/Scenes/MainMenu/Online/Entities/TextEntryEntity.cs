/*
 * Wraps a WaveEngine TextBox in a 994 × 113 nine-patch frame that reacts to touch and focus.
 * Pressing the frame focuses the text box, but only while IsEnable is true. Gaining focus switches
 * the frame to its active texture, and losing it switches back and hides the soft keys after a 0.2
 * s scene timer. With CleanPlaceholderText on, the placeholder is cleared on focus if it is still
 * shown, and restored when focus is lost with empty text. Dispose removes the handlers the
 * constructor attached.
 */
using DBM.Common.Layers;
using DBM.Interfaces;
using DBM.Resources;
using System;
using WaveEngine.Common;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.UI;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Online.Entities
{
    public class TextEntryEntity : BaseDecorator
    {
        private TextBox textBox;
        public TouchGestures TouchGestures { get; private set; }
        public FadeBehavior FadeBehavior { get; private set; }
        public Transform2D Transform2D { get; private set; }

        public TextBoxBehavior TextBoxBehavior { get; private set; }
        // cleaning placeholder text when entry focus is gained and restoring
        // if no input has been given.
        public bool CleanPlaceholderText { get; set; }
        /// <summary>
        /// Gates only the touch path; setting IsFocus directly still works while this is false.
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// When the value changes, the setter calls this entity's own GotFocus or LostFocus before
        /// passing the value to the TextBoxBehavior.
        /// </summary>
        public bool IsFocus
        {
            get { return this.TextBoxBehavior.IsFocus; }
            set
            {
                //If the focus changes, raise event, because it didnt raise.
                if (this.TextBoxBehavior.IsFocus != value)
                {
                    if (value)
                    {       
                        this.GotFocus(this, EventArgs.Empty);
                    }
                    else
                    {
                        this.LostFocus(this, EventArgs.Empty);
                    }
                }

                this.TextBoxBehavior.IsFocus = value;
            }
        }

        private string placeholderText;

        public string Text
        {
            get { return this.textBox.Text; }
            set { this.textBox.Text = value; }
        }

        public int MaxLength;


        public TextEntryEntity(string placeholderText, string windowText, Vector2 position, Color foreground)
        {
            this.IsEnable = true;
            this.CleanPlaceholderText = false;
            // Kept so it can be compared against Text on focus and restored on focus loss.
            this.placeholderText = placeholderText;

            this.FadeBehavior = new FadeBehavior(TimeSpan.FromSeconds(0.5));

            this.Transform2D = new Transform2D
            {
                Position = position,
                Rectangle = new RectangleF(0, 0, 994, 113)
            };

            // Create entity
            this.entity = new Entity()
                .AddComponent(this.Transform2D)
                .AddComponent(new NinePatch(NinePatchs.Navigation.code_area_inact, CustomLayers.BackAlphaLayer))
                .AddComponent(new NinePatchRenderer())
                .AddComponent(new AnimationUI())
                .AddComponent(this.FadeBehavior)
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures());

            // Create text entry
            this.textBox = new TextBox
            {
                // TextBox width
                Width = 680,
                Height = 45,

                // TextBox
                Text = placeholderText,
                FontPath = ResourceManager.GetResourcePath(Fonts.arcadepix),
                Background = Color.Transparent,
                Foreground = foreground,
                MessageBoxTitle = windowText,
            };

            // Positions the text box inside the frame at (54, 44), scaled by 1.3.
            var entTransform2D = this.textBox.Entity.FindComponent<Transform2D>();

            entTransform2D.LocalX = 54;
            entTransform2D.LocalY = 44;
            entTransform2D.LocalScale = new Vector2(1.3f);

            this.entity.AddChild(this.textBox.Entity);

            // Gestures
            this.TouchGestures = this.entity.FindComponent<TouchGestures>(true);


            // Behaviors
            this.TextBoxBehavior = this.textBox.Entity.FindComponent<TextBoxBehavior>(true);
            // These handlers also run on focus changes that come from the TextBoxBehavior itself.
            this.TextBoxBehavior.GotFocus += this.GotFocus;
            this.TextBoxBehavior.LostFocus += this.LostFocus;

            // Events
            this.TouchGestures.TouchPressed += this.TouchGestures_TouchPressed;
        }

        private void TouchGestures_TouchPressed(object sender, GestureEventArgs e)
        {
            if (this.IsEnable)
            {
                //Receive the focus
                this.IsFocus = true;
            }
        }

        public void LostFocus(object sender, EventArgs e)
        {
            this.entity.FindComponent<NinePatch>().TextureValue = NinePatchs.Navigation.code_area_inact;

            // The soft-key timer is created only while the scene is alive, because it needs the
            // scene cast to BaseScene.
            if (!this.entity.Scene.IsDisposed)
            {
                var customService = WaveServices.GetService<CustomService>();
                (this.entity.Scene as BaseScene).CreateTimer(TimeSpan.FromSeconds(0.2), (timer) =>
                {
                    customService.HideSoftKeys();
                }, false);
            }

            // Only an exactly empty text is replaced by the placeholder. Whitespace is kept as
            // typed.
            if (this.CleanPlaceholderText && this.Text == string.Empty)
            {
                this.textBox.Text = this.placeholderText;
            }
        }

        //Called when the entity receive the focus
        public void GotFocus(object sender, EventArgs e)
        {
            this.entity.FindComponent<NinePatch>().TextureValue = NinePatchs.Navigation.code_area_act;

            // The comparison is by value, so text the user typed that equals the placeholder is
            // cleared as well.
            if (this.CleanPlaceholderText && this.placeholderText == this.Text)
            {
                this.textBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Detaches the three handlers added in the constructor, so later focus or touch events do
        /// not reach this instance.
        /// </summary>
        public override void Dispose()
        {
            this.TextBoxBehavior.GotFocus -= this.GotFocus;
            this.TextBoxBehavior.LostFocus -= this.LostFocus;

            this.TouchGestures.TouchPressed -= this.TouchGestures_TouchPressed;

            base.Dispose();
        }
    }
}
