/*
 * Drives a seven-step slider. Initialize divides the owner's width into six equal gaps and places
 * a separator sprite at each inner step. Once the owner entity is initialized, the knob moves to
 * the stored index, or to the last index if none was set. A touch press or move snaps the touch's
 * x offset to the nearest step, moves the sliderButton child there, crops the sliderTop bar to
 * that width and raises ValueChanged with index / 6. Both children are found by name in
 * ResolveDependencies.
 */
using DBM.Common.Layers;
using DBM.Resources;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.MainMenu.Entities
{
    /// <summary>
    /// Handles the touch input and the visual state of a settings slider
    /// </summary>
    public class SettingsSliderBehavior : Component
    {
        [RequiredComponent]
        protected Transform2D transform2D;

        [RequiredComponent]
        protected TouchGestures touchGestures;

        private SpriteAtlas sliderBarTopSprite;
        private Transform2D sliderBarButtonTransform;
        /// <summary>
        /// Null until SetValue is called before initialization. It holds the index to apply once
        /// the owner is ready.
        /// </summary>
        private int? initialIndexValue;
        private float sliderDistancePositions;

        private readonly int SLIDER_POSITIONS = 7;
        /// <summary>
        /// Starts at -1, which no valid index equals, so the first UpdateSliderIndex always moves
        /// the knob and crops the bar.
        /// </summary>
        private int currentIndexValue = -1;

        /// <summary>
        /// Triggered when the user changes the value of the slider
        /// </summary>
        public event EventHandler<float> ValueChanged;

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            this.sliderBarTopSprite = this.Owner.FindChild("sliderTop").FindComponent<SpriteAtlas>(false);
            this.sliderBarButtonTransform = this.Owner.FindChild("sliderButton").FindComponent<Transform2D>();

            this.touchGestures.TouchPressed += this.touchGestures_TouchPressedOrMoved;
            this.touchGestures.TouchMoved += this.touchGestures_TouchPressedOrMoved;
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (!this.isInitialized)
            {
                // With the control's width of 571 this gives 571 / 6 ≈ 95.17 units between steps.
                this.sliderDistancePositions = this.transform2D.Rectangle.Width / (SLIDER_POSITIONS - 1);

                // Indices 1 to 5 only: the two ends of the track get no separator.
                for (int i = 1; i < SLIDER_POSITIONS - 1; i++)
                {
                    var separator = new Entity()
                        .AddComponent(new Transform2D()
                        {
                            LocalDrawOrder = -0.02f,
                            LocalX = this.sliderDistancePositions * i,
                            Origin = new Vector2(0, 0.5f)
                        })
                        .AddComponent(new SpriteAtlasEnum(Atlas.Common.settings_slider_separator))
                        .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));

                    this.Owner.AddChild(separator);
                }

                // The initial position is applied when the owner raises EntityInitialized. The
                // handler detaches itself, so this happens once.
                this.Owner.EntityInitialized += this.Owner_EntityInitialized;
            }
        }

        private void Owner_EntityInitialized(object sender, EventArgs e)
        {
            this.Owner.EntityInitialized -= this.Owner_EntityInitialized;

            if (!this.initialIndexValue.HasValue)
            {
                this.initialIndexValue = SLIDER_POSITIONS - 1;
            }

            // The initial placement never raises ValueChanged.
            this.UpdateSliderIndex(this.initialIndexValue.Value, false);
        }

        private void touchGestures_TouchPressedOrMoved(object sender, GestureEventArgs e)
        {
            // Example: a touch 200 units right of the slider's left edge gives 200 / 95.17 ≈ 2.10,
            // which rounds to step 2.
            int newIndex = (int)Math.Round((e.GestureSample.Position - this.transform2D.Position).X / this.sliderDistancePositions);
            // Clamps to 0..6, so touches past either end pin the knob to the end step.
            newIndex = Math.Max(0, Math.Min(SLIDER_POSITIONS - 1, newIndex));

            this.UpdateSliderIndex(newIndex, true);
        }

        private void UpdateSliderIndex(int newSliderIndex, bool raiseEvent)
        {
            // Repeated touches inside the same step do nothing and raise no event.
            if (this.currentIndexValue != newSliderIndex)
            {
                this.currentIndexValue = newSliderIndex;

                float sliderPosition = this.sliderDistancePositions * newSliderIndex;
                this.sliderBarButtonTransform.LocalX = sliderPosition;
                // The visible part of the top bar grows with the knob, from 0 at step 0 to the
                // full span at step 6.
                this.sliderBarTopSprite.SourceRectangle.Width = (int)sliderPosition;

                if (raiseEvent && this.ValueChanged != null)
                {
                    // Example: step 3 gives 3 / 6 = 0.5.
                    float newValue = (float)newSliderIndex / (float)(SLIDER_POSITIONS - 1);
                    this.ValueChanged(this, newValue);
                }
            }
        }

        /// <summary>
        /// Update the slider to the position indicated by the value
        /// </summary>
        /// <param name="value">A value between 0 and 1</param>
        public void SetValue(float value)
        {
            // Example: 0.9 × 6 = 5.4, which rounds to step 5. No clamping is done here, so the
            // value is expected to stay within 0 to 1.
            int newIndex = (int)Math.Round((SLIDER_POSITIONS - 1) * value);

            if (this.isInitialized)
            {
                this.UpdateSliderIndex(newIndex, false);
                return;
            }

            this.initialIndexValue = newIndex;
        }
    }
}
