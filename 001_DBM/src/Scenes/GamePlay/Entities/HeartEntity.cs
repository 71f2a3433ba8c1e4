/*
 * Builds a heart icon with a centred number: a sprite from backGroundEnum, an UpdatableTextBlock
 * child and an optional glow child, all on the given layer. HeartControlComponent receives the
 * text block and hideValue. The properties look up that component, Transform2D and FadeBehavior
 * with FindComponent on every access.
 */
namespace DBM.Scenes.GamePlay.Entities
{
    using System;
    using System.Runtime.Serialization;
    using DBM.Common.Components;
    using DBM.Common.Entities;
    using DBM.Scenes.GamePlay.Components;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Framework.Services;
    using DBM.Resources;
    using WaveEngine.Components.UI;
    using Newtonsoft.Json;
    using WaveEngine.Common;

    [DataContract]
    public class HeartEntity : BaseDecorator
    {
        public HeartControlComponent HeartControlComponent
        {
            get
            {
                return this.entity.FindComponent<HeartControlComponent>();
            }
        }

        public Transform2D Transform2D
        {
            get
            {
                return this.entity.FindComponent<Transform2D>();
            }
        }

        public FadeBehavior FadeBehavior
        {
            get
            {
                return this.entity.FindComponent<FadeBehavior>();
            }
        }

        /// <summary>
        /// With isHidden true (the default), the heart starts at opacity 0; fadeTime sets the
        /// FadeBehavior duration in seconds, 0.5 by default.
        /// </summary>
        public HeartEntity(Vector2 localPosition, Type layerType, Enum backGroundEnum, Enum glowEnum, int hideValue = Int32.MaxValue, float localDrawOrder = 0.3f, float localScale = 1, bool isHidden = true, float fadeTime = 0.5f, bool isGoldColor = false)
        {
            //Text is rendered ABOVE
            var textDrawableEntity = new UpdatableTextBlock(-22, -15, layerType, localDrawOrder * 1.1f, 1.1f, isGoldColor, Fonts.arcadepix);
            // The text is 40 wide, centred and starts at (-22, -15); its draw order is
            // localDrawOrder × 1.1, so 0.3 becomes 0.33.
            textDrawableEntity.TextBlock.TextAlignment = TextAlignment.Center;
            textDrawableEntity.TextBlock.Width = 40;


            //Heart
            this.entity = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalPosition = localPosition,
                    Opacity = isHidden ? 0 : 1,
                    LocalDrawOrder = localDrawOrder,
                    Origin = Vector2.Center,
                     LocalScale = new Vector2(localScale)
                })
                .AddComponent(new HeartRoomControlRotationBehavior())
                .AddComponent(new DummyRenderer2D())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(fadeTime)))
                .AddComponent(new SpriteAtlasEnum(backGroundEnum))
                .AddComponent(new SpriteAtlasRenderer(layerType))
                .AddComponent(new HeartControlComponent(textDrawableEntity, hideValue));

            this.entity.AddChild(textDrawableEntity.Entity);
     

            // When glowEnum is null, no glow child is created; HeartDecrementEmitter passes null.
            if (glowEnum!=null)
            {
                // The glow takes the heart's scale but sets no LocalPosition, so it sits at the
                // heart's origin.
                Entity glowEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    LocalDrawOrder = 0.0001f, //Always on top of the heart fill image (also glow can be just a circle)
                    LocalScale = new Vector2(localScale)
                })
                .AddComponent(new SpriteAtlasEnum(glowEnum))
                .AddComponent(new SpriteAtlasRenderer(layerType));

            this.entity.AddChild(glowEntity);
            }
        }
    }
}
