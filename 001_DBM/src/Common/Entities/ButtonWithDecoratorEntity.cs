/*
 * A standard button with an icon child and a text child, each placed at its own offset with a
 * centred origin. Pressing moves both 3 units below their stored positions, and releasing moves
 * both 3 units above them.
 */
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

namespace DBM.Common.Entities
{
    public class ButtonWithDecoratorEntity : ButtonBaseEntity
    {
        public Vector2 BasePosition;
        /// <summary>
        /// The stored base offsets let the hooks set absolute positions, so repeated calls do not
        /// drift.
        /// </summary>
        private Vector2 textPosition;
        private Vector2 iconPosition;
        private Transform2D iconTransform2D;
        private Transform2D textTransform2D;

        public ButtonWithDecoratorEntity(Vector2 buttonPosition, Vector2 iconPosition, Vector2 textPosition, Atlas.Common iconf, string buttonText)
            : base(buttonPosition, Layers.CustomLayers.BackAlphaLayer, Atlas.Common.button, Atlas.Common.button_pressed)
        {
            BasePosition = buttonPosition;
            this.iconPosition = iconPosition;
            this.textPosition = textPosition;

            // The transform is kept in a field so the state hooks can move the icon.
            iconTransform2D = new Transform2D()
            {
                Origin = Vector2.Center,
                X = iconPosition.X,
                Y = iconPosition.Y,
                DrawOrder = -0.1f
            };

            var icon = new Entity()
                        .AddComponent(iconTransform2D)
                        .AddComponent(new SpriteAtlasEnum(iconf))
                        .AddComponent(new SpriteAtlasRenderer(Layers.CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));

            var txt = ControlsFactory.CreateArcadepixTB(textPosition.X, textPosition.Y, Layers.CustomLayers.BackAlphaLayer, 1.5f, -0.2f);
            txt.Text = buttonText;
            // The text's transform is kept and its origin centred, so the text moves around its
            // middle just like the icon.
            textTransform2D = txt.Entity.FindComponent<Transform2D>();
            textTransform2D.Origin = Vector2.Center;

            this.entity.AddChild(icon);
            this.entity.AddChild(txt.Entity);
        }

        protected override void SetPressedState()
        {
            base.SetPressedState();

            // With a base Y of 10, the text sits at 13 when pressed and at 7 when released, a
            // 6-unit travel between the two states.
            this.textTransform2D.LocalY = this.textPosition.Y + 3;
            this.iconTransform2D.LocalY = this.iconPosition.Y + 3;
        }

        protected override void SetReleasedState()
        {
            base.SetReleasedState();

            this.textTransform2D.LocalY = this.textPosition.Y - 3;
            this.iconTransform2D.LocalY = this.iconPosition.Y - 3;
        }
    }
}
