/*
 * A button that recolours its inherited label on each state change, using pressedColor when
 * pressed and white when released. It can also move the text 3 units down while pressed.
 */
using System;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Components.UI;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Common.Graphics;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using DBM.Resources;
using DBM.Services;
using DBM.Scenes.MainMenu.Components;
using DBM.Factories;
using DBM.Common.Entities;

namespace DBM.Common.Entities
{
    public class ButtonWithLabelEntity : ButtonBaseEntity
    {
        /// <summary>
        /// When true, the hooks move the text by a relative ±3.
        /// </summary>
        private bool shiftTextWhenPressed;
        private Color pressedColor;

        protected override void SetReleasedState()
        {
            base.SetReleasedState();

            // The shift is relative, and it balances only because the base IsPressed calls the
            // hooks strictly alternately. Starting released, the first change is a press (+3) and
            // the next a release (-3).
            if (shiftTextWhenPressed) this.TextTransform2D.LocalY -= 3;
            TextDrawableBlock.Foreground = CustomColors.White;
            TextDrawableBlock.Text = TextDrawableBlock.Text; //HACK call settext
        }

        protected override void SetPressedState()
        {
            base.SetPressedState();

            if (shiftTextWhenPressed) this.TextTransform2D.LocalY += 3;
            TextDrawableBlock.Foreground = pressedColor;
            TextDrawableBlock.Text = TextDrawableBlock.Text; //HACK call settext
        }

        public ButtonWithLabelEntity(Vector2 position,
                                Type layerType,
                                Enum backgroundEnum,
                                Enum buttonAtlasPressed,
                                Color? pressedColor = null,
                                float scale = 1f,
                                float localDrawOrder = -0.01f,
                                float seconds = .3f,
                                bool shiftTextWhenPressed = false,
                                bool hideAtStartaup = false)
            : base(position, layerType, backgroundEnum, buttonAtlasPressed, scale, localDrawOrder, 0.3f, hideAtStartaup)
        {
            this.shiftTextWhenPressed = shiftTextWhenPressed;
            // A null pressedColor falls back to white, so the label colour then never changes.
            this.pressedColor = pressedColor ?? CustomColors.White;
        }
    }
}
