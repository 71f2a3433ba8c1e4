/*
 * Builds a tappable sprite button as one entity with a collider, touch gestures, fade and movement
 * behaviors, and a sprite chosen by enum. Pressing swaps the sprite to the pressed enum. Releasing
 * swaps it back unless the button was built to stay pressed. The public setters let other code set
 * the sprite directly.
 */
using System;
using DBM.Factories;
using DBM.Resources;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;

namespace DBM.Common.Entities
{
    public class UIButtonEntity : BaseDecorator
    {
        /// <summary>
        /// Cached sprite component whose TextureValue all three setters change.
        /// </summary>
        private SpriteAtlasEnum spriteAtlasEnum;
        protected Type layerType;
        
        public Transform2D Transform2D
        {
            get
            {
                return entity.FindComponent<Transform2D>();
            }
        }

        /// <summary>
        /// These properties look the component up on each access instead of caching it.
        /// </summary>
        public TouchGestures TouchGestures
        {
            get
            {
                return entity.FindComponent<TouchGestures>();
            }
        }

        public MovementBehavior MovementBehavior
        {
            get
            {
                return entity.FindComponent<MovementBehavior>();
            }
        }

        public FadeBehavior FadeBehavior { get { return this.entity.FindComponent<FadeBehavior> (); } }

        /// <summary>
        /// Sprites used for the released and pressed states. Changing them affects the next touch.
        /// </summary>
        public Enum BackgroundEnum, BackgroundEnumPressed;

        public UIButtonEntity(Vector2 position, Type layerType, Enum backgroundEnum, Enum buttonAtlasPressed, float scale = 1f, float localDrawOrder = -0.01f, bool isHidden = true, bool stayPressed = false, float fadeTime = 1f, bool isScaled = true)
        {
            this.layerType = layerType;
            BackgroundEnum = backgroundEnum;
            BackgroundEnumPressed = buttonAtlasPressed;

            // When isScaled is true, the scale starts at zero and the scale argument is not used.
            // When isHidden is true, the opacity starts at zero.
            entity = new WaveEngine.Framework.Entity()
                                .AddComponent(new Transform2D()
                                {
                                    Origin = Vector2.Center,
                                    Position = position,
                                    DrawOrder = localDrawOrder,
                                    Opacity = isHidden ? 0f : 1f,
                                    Scale = isScaled ? Vector2.Zero : new Vector2(scale),
                                })
                                .AddComponent(new AnimationUI())
                                .AddComponent(new FadeBehavior(System.TimeSpan.FromSeconds(fadeTime)))
                                .AddComponent(new SpriteAtlasEnum(backgroundEnum))
                                .AddComponent(new WaveEngine.Components.Graphics2D.SpriteAtlasRenderer(this.layerType, AddressMode.LinearClamp))
                                .AddComponent(new RectangleCollider2D())
                                .AddComponent(new MovementBehavior())
                                .AddComponent(new TouchGestures())
                                .AddComponent(new DummyRenderer2D());
            entity.Enabled = true;
            this.spriteAtlasEnum = entity.FindComponent<SpriteAtlasEnum>();

            this.TouchGestures.TouchPressed += (object o, GestureEventArgs e) =>
            {
                this.SetBackgroundPressed();
            };

            // stayPressed is captured here, so the release behavior is fixed when the button is
            // built.
            this.TouchGestures.TouchReleased += (object o, GestureEventArgs e) =>
            {
                this.SetBackground(stayPressed);
            };
        }

        public void SetBackground(bool stayPressed)
        {
            // With stayPressed true, this does nothing and the pressed sprite stays shown.
            if (!stayPressed)
            {
                this.spriteAtlasEnum.TextureValue = BackgroundEnum;
            }
        }
        public void SetBackgroundPressed()
        {
            this.spriteAtlasEnum.TextureValue = BackgroundEnumPressed;
        }

        /// <summary>
        /// Sets the sprite without changing BackgroundEnum, so the next touch release brings
        /// BackgroundEnum back.
        /// </summary>
        public void SetButtonBackgroun (System.Enum backgroundEnum)
        {
            this.spriteAtlasEnum.TextureValue = backgroundEnum;
        }
    }
}
