/*
 * Assembles a settings slider entity. It has a fixed-size nine-patch track with a collider and
 * touch gestures, a SettingsSliderBehavior, and two named children: sliderTop is the fill bar and
 * sliderButton is the knob. The behavior finds both children by name and does all input handling.
 * ValueChanged and SetValue just forward to that behavior.
 */
using DBM.Common.Layers;
using DBM.Scenes.MainMenu.Entities;
using DBM.Services;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using DBM.Interfaces;
using DBM.Resources;
using WaveEngine.Common;
using WaveEngine.Components.Gestures;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Framework.Physics2D;

namespace DBM.Scenes.MainMenu.Entities
{
    /// <summary>
    /// Represents an in-game setting slider
    /// </summary>
    public class SettingsSliderControl : BaseDecorator
    {
        /// <summary>
        /// Looked up on every access. The entity is built in the constructor, so the behavior
        /// exists from then on.
        /// </summary>
        private SettingsSliderBehavior sliderBehavior { get { return this.entity.FindComponent<SettingsSliderBehavior>(); } }

        /// <summary>
        /// Triggered when the value of the slider is changed
        /// </summary>
        public event EventHandler<float> ValueChanged
        {
            // Handlers are attached to the behavior itself, so the sender they receive is the
            // SettingsSliderBehavior, not this control.
            add { this.sliderBehavior.ValueChanged += value; }
            remove { this.sliderBehavior.ValueChanged -= value; }
        }

        /// <summary>
        /// Scaled by 5.71 to give a 571 × 24 track. The behavior divides that width into its six
        /// gaps.
        /// </summary>
        private const int SLIDER_WIDTH = 100;

        /// <summary>
        /// Creates a <see cref="SettingsSliderControl"/>
        /// </summary>
        /// <param name="x">Position x</param>
        /// <param name="y">Position y</param>
        public SettingsSliderControl(float x, float y)
        {
            // Origin (0, 0.5) makes x, y the left-middle point of the track. Step 0 therefore sits
            // at the left edge.
            this.entity = new WaveEngine.Framework.Entity()
                .AddComponent(new Transform2D()
                {
                    LocalX = x,
                    LocalY = y,
                    Origin = new Vector2(0, 0.5f),
                    Rectangle = new RectangleF(0, 0, SLIDER_WIDTH * 5.71f, 24)
                })
                .AddComponent(new NinePatch(NinePatchs.Navigation.settings_slider_bg, CustomLayers.BackAlphaLayer))
                .AddComponent(new NinePatchRenderer())
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(new SettingsSliderBehavior());

            // The name must stay sliderTop, because the behavior finds this child by it. Its width
            // is cropped to the knob position.
            var sliderTop = new WaveEngine.Framework.Entity("sliderTop")
                .AddComponent(new Transform2D()
                {
                    LocalDrawOrder = -0.01f,
                    LocalX = 1,
                    Origin = new Vector2(0, 0.5f)
                })
                .AddComponent(new SpriteAtlasEnum(Atlas.Common.settings_slider_bar))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));

            this.entity.AddChild(sliderTop);

            // The name must stay sliderButton for the same lookup. The centred origin puts the
            // knob's middle on each step, and its draw order of -0.03 is below both the separators
            // (-0.02) and the bar (-0.01).
            var slider = new WaveEngine.Framework.Entity("sliderButton")
               .AddComponent(new Transform2D()
               {
                   LocalDrawOrder = -0.03f,
                   Origin = new Vector2(0.5f, 0.5f)
               })
               .AddComponent(new SpriteAtlasEnum(Atlas.Common.settings_slider_button))
               .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));

            this.entity.AddChild(slider);
        }

        /// <summary>
        /// Update the UI slider to the position indicated by the value
        /// </summary>
        /// <param name="newValue">A value between 0 and 1</param>
        public void SetValue(float newValue)
        {
            // Before the slider entity is initialized, this only stores the step. It is applied
            // later without raising ValueChanged.
            this.sliderBehavior.SetValue(newValue);
        }
    }
}
