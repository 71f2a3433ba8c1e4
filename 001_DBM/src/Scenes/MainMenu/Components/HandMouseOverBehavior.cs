/*
 * Shows a hand pointer sprite beside a button while the mouse hovers over it. Initialize adds a
 * hidden hand child once. Every frame, Update sets the hand's opacity to 1 or 0 from the scene's
 * pointer position, the owner's collider and the press state shared through
 * ButtonBaseEntity.CurrentPressedEntity.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using static DBM.Resources.Atlas;
using WaveEngine.Adapter;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Components
{
    public class HandMouseOverBehavior : Behavior
    {
        [RequiredComponent]
        protected Transform2D transform;

        [RequiredComponent(false)]
        protected Collider2D collider;

        Transform2D handTransform;
        private ButtonBaseEntity parent;

        public HandMouseOverBehavior(ButtonBaseEntity parent)
        {
            this.parent = parent;
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (!this.isInitialized)
            {
                // A LocalX of minus half the owner's rectangle width moves the hand toward the
                // button's left side. It starts at opacity 0, so nothing shows until hover is
                // detected.
                var world = new Entity()
                    .AddComponent(new Transform2D()
                    {
                        LocalX = transform.Rectangle.Width * -0.5f,
                        Origin = new Vector2(0.8f, 0.55f),
                        Scale = new Vector2(0.65f),
                        LocalDrawOrder = -0.1f,
                        Opacity = 0
                    })
                    .AddComponent(new SpriteAtlasEnum(TutorialGUI.hand))
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearWrap));

                handTransform = world.FindComponent<Transform2D>();
                this.Owner.AddChild(world);
                handTransform = world.FindComponent<Transform2D>();
            }
        }

        protected override void Update(System.TimeSpan gameTime)
        {
            // Only a DBMBaseScene supplies the pointer position; in any other scene the hand is
            // left unchanged.
            DBMBaseScene scene = this.Owner.Scene as DBMBaseScene;

            if (scene != null)
            {
                // Without a connected mouse the opacity is not touched, so the hand keeps its last
                // value.
                if (WaveServices.Input.MouseState.IsConnected)
                {
                    Vector2 mousePosition = scene.GetPosition();
                    bool mouseOver = this.collider.Contain(mousePosition);

                    if (mouseOver)
                    {
                        // While another button is being pressed, hovering this one does not show
                        // the hand; it still shows when this button itself is the pressed one.
                        mouseOver = ButtonBaseEntity.CurrentPressedEntity == null || ButtonBaseEntity.CurrentPressedEntity == this.parent.Entity;
                    }

                    this.handTransform.Opacity = mouseOver ? 1 : 0;
                }
            }
        }
    }
}
