/*
 * Builds the entity for one card from its logic card. CardAssetService supplies the front and back
 * textures, combined into one CardMaterial drawn by CardRenderer. The entity carries the movement,
 * fade, flip, scale, shadow and touch components that other code reaches through the typed
 * properties here. Each property looks its component up on every access instead of caching it. Two
 * children are attached: a particle emitter and a glow border that starts fully transparent. Their
 * draw orders are tiny multiples of ChildsDraworderMultiplier, so they sit just around the card's
 * own draw order.
 */
using System;
using DBM.Common.Components;
using DBM.Common.Layers;
using DBM.Factories;
using static DBM.Resources.Atlas;
using DBM.Services;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Materials;

namespace DBM.Common.Entities
{
    public class CardEntity : BaseDecorator
    {
        /// <summary>
        /// Scales child draw offsets: particles get 1e-07 and the glow gets -5e-07 relative to the
        /// card.
        /// </summary>
        public static readonly float ChildsDraworderMultiplier = 1e-07f;

        public Transform2D Transform2D
        {
            get
            {
                return this.entity.FindComponent<Transform2D>();
            }
        }

        public CardAttributesComponent Attributes
        {
            get
            {
                return this.entity.FindComponent<CardAttributesComponent>();
            }
        }

        public FlipCardBehavior FlipBehavior
        {
            get
            {
                return this.entity.FindComponent<FlipCardBehavior>();
            }
        }

        public ScaleEffectBehavior ScaleBehavior
        {
            get
            {
                return this.entity.FindComponent<ScaleEffectBehavior>();
            }
        }

        public FadeBehavior FadeBehavior
        {
            get
            {
                return this.entity.FindComponent<FadeBehavior>();
            }
        }

        public MovementBehavior MovementBehavior
        {
            get
            {
                return this.entity.FindComponent<MovementBehavior>();
            }
        }

        public TouchGestures TouchGestures
        {
            get
            {
                return this.entity.FindComponent<TouchGestures>();
            }
        }

        /// <summary>
        /// Uses the logic card's text, so the result depends on CardAttributesComponent being
        /// present.
        /// </summary>
        public override string ToString()
        {
            return this.Attributes.LogicCard.ToString();
        }

        /// <summary>
        /// Uses BackAlphaLayer when no layer type is given.
        /// </summary>
        public CardEntity(DBMGameModel.Logic.ILogicCard logicCard,
            Single localScale = 1f,
            Single localDrawOrder = 0f)
            : this(logicCard, CustomLayers.BackAlphaLayer, localScale, localDrawOrder)
        {
        }

        public CardEntity(DBMGameModel.Logic.ILogicCard logicCard,
            Type layerType,
            Single localScale = 1f,
            Single localDrawOrder = 0f)
        {
            var assetService = WaveServices.GetService<CardAssetService>();
            TextureAtlasInfo frontAsset = assetService.GetFrontCardAsset(logicCard);
            TextureAtlasInfo backAsset = assetService.GetBackCardAsset(logicCard);
            // A 350x488 rectangle with a centred origin, so position and scaling act about the
            // card's middle.
            var cardRectangle = new RectangleF(0, 0, 350, 488);

            // The front texture name plus a new Guid gives every card entity a distinct name, even
            // when two entities show the same card.
            this.entity = new Entity(string.Format("{0}_{1}", frontAsset.TextureName, Guid.NewGuid())) { Tag = "CardEntity" }
                .AddComponent(new Transform2D
                {
                    LocalScale = new Vector2(localScale),
                    Origin = Vector2.Center,
                    LocalDrawOrder = localDrawOrder,
                    Rectangle = cardRectangle
                })
                .AddComponent(new CardAttributesComponent(logicCard, this))
                .AddComponent(new CardShadowBehavior())
                .AddComponent(new AnimationUI())
                .AddComponent(new MovementBehavior())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3)))
                .AddComponent(new ColorFadeBehavior(TimeSpan.FromSeconds(0.5)))
                .AddComponent(new ScaleEffectBehavior(TimeSpan.FromSeconds(0.3)))
                .AddComponent(new FlipCardBehavior(TimeSpan.FromSeconds(0.5), true))
                .AddComponent(new CardRotationBehavior())
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures())
                .AddComponent(new Material2D(new CardMaterial(frontAsset.TexturePath, frontAsset.TextureName,
                    backAsset.TexturePath, backAsset.TextureName, layerType)
                    {
                        IsTopGlobalTexture = frontAsset.IsGlobalAsset,
                        IsBottomGlobalTexture = backAsset.IsGlobalAsset
                    }))
                .AddComponent(new CardRenderer());

            string particlePath = ResourceManager.GetResourcePath(DBM.Resources.Sprites.Common.particle_01);

            // Back particles get the layer type and particle texture, and
            // ParticlesParentSizeBehavior is given a 0.9 scale.
            var particles = new Entity("Particles")
                .AddComponent(new Transform2D { LocalDrawOrder = 1f * ChildsDraworderMultiplier })
                .AddComponent(ParticlesFactory.CreateBackParticles(Vector3.Zero, 1f))
                .AddComponent(new ParticlesParentSizeBehavior { Scale = new Vector2(0.9f) })
                .AddComponent(new MaterialsMap(new StandardMaterial
                {
                    LayerType = layerType,
                    DiffusePath = particlePath,
                    LightingEnabled = false
                }))
                .AddComponent(new ParticleSystemRenderer2D());

            this.entity.AddChild(particles);

            // The glow is a 205x272 yellow border sprite at opacity 0. It has its own FadeBehavior
            // and a CardBorderBehavior.
            var cardGlow = new Entity("CardGlow")
                .AddComponent(new Transform2D
                {
                    Opacity = 0f,
                    Origin = Vector2.Center,
                    LocalDrawOrder = -5f * ChildsDraworderMultiplier,
                    Rectangle = new RectangleF(0, 0, 205, 272)
                })
                .AddComponent(new CardBorderBehavior())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3)))
                .AddComponent(new SpriteAtlasEnum(InGameGUI.card_border_yellow))
                .AddComponent(new SpriteAtlasRenderer(layerType, AddressMode.LinearClamp));

            this.entity.AddChild(cardGlow);
        }
    }
}
