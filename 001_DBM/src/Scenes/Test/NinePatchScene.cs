/*
 * Test screen for tuning a nine-patch panel interactively. A centred nine-patch entity accepts
 * translation and scale gestures, and five labelled sliders, stacked with growing top margins, set
 * its width, height, rotation, scale and opacity as they move. When the entity initializes, each
 * slider is set from the transform's current values so the controls start in sync with the panel.
 * A plain back button pops the screen context.
 */
using System;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.Sound;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Drawables;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.UI;
using DBM.Common;
using DBM.Common.Layers;
using DBM.Resources;
using WaveEngine.Common.Math;

namespace DBM.Scenes.Test
{
    public class NinePatchScene : DBMBaseScene
    {
        /// <summary>
        /// Top margin for the next slider's label. CreateSlider adds 60 after each slider, so
        /// labels sit at 20, 80, 140, 200 and 260, with each slider 25 below its label.
        /// </summary>
        private int sliderOffset = 20;

        protected override void CreateScene()
        {
            base.CreateScene();
            this.BackgroundColor = WaveEngine.Common.Graphics.Color.CornflowerBlue;
            Entity ninepatchEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    X = WaveServices.ViewportManager.VirtualWidth * 0.5f,
                    Y = WaveServices.ViewportManager.VirtualHeight * 0.5f,
                    Origin = Vector2.Center,
                })
                .AddComponent(new NinePatch(DBM.Resources.NinePatchs.Navigation.code_area_inact, CustomLayers.BackAlphaLayer))
                .AddComponent(new NinePatchRenderer())
                .AddComponent(new RectangleCollider2D());

            // AddComponent returns the entity for chaining, so panelEntity and ninepatchEntity are
            // the same object.
            Entity panelEntity = ninepatchEntity.AddComponent(new TouchGestures() { EnabledGestures = SupportedGesture.Translation | SupportedGesture.Scale });
            this.EntityManager.Add(panelEntity);

            Transform2D panelTransform = panelEntity.FindComponent<Transform2D>();
            // Width and height use the default range of 1 to 500. Rotation is entered in degrees
            // and converted to radians. Scale is in percent, so 150 becomes 1.5, and opacity is in
            // percent from 0 to 100.
            Slider horizontalSlider = this.CreateSlider("Width", (int newValue) => panelTransform.Rectangle.Width = newValue);
            Slider verticalSlider = this.CreateSlider("Height", (int newValue) => panelTransform.Rectangle.Height = newValue);
            Slider rotationSlider = this.CreateSlider("Rotation", (int newValue) => panelTransform.Rotation = MathHelper.ToRadians(newValue), -90, 90);
            Slider scaleSlider = this.CreateSlider("Scale", (int newValue) => panelTransform.Scale = new Vector2(newValue / 100f), 0, 400);
            Slider opacitySlider = this.CreateSlider("Opacity", (int newValue) => panelTransform.Opacity = newValue / 100f, 0, 100);

            // Values are read back after initialization. The int casts truncate, so a width of
            // 120.7 gives a slider value of 120 and a scale of 0.855 gives 85.
            panelEntity.EntityInitialized += (object s, EventArgs e) =>
            {
                horizontalSlider.Value = (int)panelTransform.Rectangle.Width;
                verticalSlider.Value = (int)panelTransform.Rectangle.Height;
                rotationSlider.Value = (int)MathHelper.ToDegrees(panelTransform.Rotation);
                scaleSlider.Value = (int)(panelTransform.Scale.X * 100);
                opacitySlider.Value = (int)(panelTransform.Opacity * 100);
            };

            Button backButton = new Button()
            {
                BorderColor = WaveEngine.Common.Graphics.Color.White,
                Text = "back",
                HorizontalAlignment = WaveEngine.Framework.UI.HorizontalAlignment.Left,
                VerticalAlignment = WaveEngine.Framework.UI.VerticalAlignment.Bottom,
            };

            backButton.Click += (object sender, EventArgs args) => WaveServices.ScreenContextManager.Pop();
            this.EntityManager.Add(backButton);
        }

        /// <summary>
        /// Adds a label and a slider at the current offset. Each real-time change rewrites the
        /// label as "name: value" and passes the new integer to valueChanged.
        /// </summary>
        private Slider CreateSlider(string name, Action<int> valueChanged, int minimum = 1, int maximum = 500)
        {
            var label = new TextBlock()
            {
                Text = name,
                Width = 300,
                Margin = new WaveEngine.Framework.UI.Thickness(10, sliderOffset, 0, 0),
            };

            this.EntityManager.Add(label);

            var panelZIndexSlider = new Slider
            {
                Minimum = minimum,
                Maximum = maximum,
                Width = 300,
                Margin = new WaveEngine.Framework.UI.Thickness(10, sliderOffset + 25, 0, 0),
            };

            panelZIndexSlider.RealTimeValueChanged += (object s, ChangedEventArgs e) =>
            {
                label.Text = name + ": " + e.NewValue;
                valueChanged(e.NewValue);
            };

            this.EntityManager.Add(panelZIndexSlider);

            sliderOffset += 60;

            return panelZIndexSlider;
        }
    }
}
