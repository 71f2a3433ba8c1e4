/*
 * Builds the visual card for a Hero. It adds a child entity holding the hero's animated icon,
 * placed by the card info's character offset. RecreateHearts adds two heart counters: one follows
 * the character and one sits at a fixed spot on the card. Health changes reach the screen through
 * tasks. RefreshHeroHeart, RefreshCardHeart and ShowHeroHeart read the Hero logic card when the
 * task runs and drive a heart's HeartControlComponent. RecreateHearts must run before any heart
 * property or refresh task is used, since both heart fields start null.
 */
using DBM.Common.Components;
using DBM.Common.Layers;
using static DBM.Resources.Atlas;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Common.Entities
{
    public class HeroCardEntity : CardEntity
    {
        /// <summary>
        /// Heart that follows the character sprite. It is null until RecreateHearts runs, and each
        /// later call removes the old one from the scene and replaces it.
        /// </summary>
        private HeartEntity heroHeart;
        /// <summary>
        /// Heart fixed on the card face, started at the Hero's InitialHealth, with the same
        /// lifetime rules as heroHeart.
        /// </summary>
        private HeartEntity cardHeart;
        /// <summary>
        /// Transform of the HeroCharacter child; its Owner is the entity that heroHeart follows.
        /// </summary>
        public Transform2D HeroCharacterTransform2D;

        public HeartControlComponent CardHeartComponent
        {
            get
            {
                return this.cardHeart.Entity.FindComponent<HeartControlComponent>(true);
            }
        }

        public HeartControlComponent HeroHeartComponent
        {
            get
            {
                return this.heroHeart.Entity.FindComponent<HeartControlComponent>(true);
            }
        }

        public Transform2D HeroHeartTransform2D
        {
            get
            {
                return this.heroHeart.Entity.FindComponent<Transform2D>(true);
            }
        }

        public HeroCrossingBehavior HeroCrossingBehavior
        {
            get
            {
                // Finds the child by the name given to it in the constructor, so renaming that
                // entity there breaks this lookup.
                return this.entity.FindChild("HeroCharacter").FindComponent<HeroCrossingBehavior>(true);
            }
        }

        public AttachItemToCardBehavior AttachItemToCardBehavior
        {
            get
            {
                return base.Entity.FindComponent<AttachItemToCardBehavior>(true);
            }
        }

        public FadeBehavior HeartFadeBehavior
        {
            get
            {
                return this.heroHeart.Entity.FindComponent<FadeBehavior>(true);
            }
        }

        public int CurrentHealth
        {
            get
            {
                // Reads the value held by the hero heart's component rather than
                // Hero.CurrentHealth.
                return this.heroHeart.HeartControlComponent.Value;
            }
        }

        /// <summary>
        /// Uses CustomLayers.BackAlphaLayer as the default render layer.
        /// </summary>
        public HeroCardEntity(Hero logicCard, float localScale = 1f, float localDrawOrder = 0f) : this(logicCard, CustomLayers.BackAlphaLayer, localScale, localDrawOrder)
        {
        }

        public HeroCardEntity(Hero logicCard, System.Type layerType, float localScale = 1f, float localDrawOrder = 0f) : base(logicCard, layerType, localScale, localDrawOrder)
        {
            CardAssetService service = WaveServices.GetService<CardAssetService>();
            HeroInfo cardInfo = WaveServices.GetService<CardInfoService>().GetCardInfo<HeroInfo>(logicCard);
            TextureAtlasInfo heroIconAsset = service.GetHeroIconAsset(logicCard);
            float characterDrawOrder = -1E-06f;
            // The character is centered on its origin at the CharacterOffset from the card info,
            // with a local draw order just below zero.
            this.HeroCharacterTransform2D = new Transform2D
            {
                LocalX = (float)cardInfo.CharacterOffset.X,
                LocalY = (float)cardInfo.CharacterOffset.Y,
                Origin = Vector2.Center,
                LocalDrawOrder = characterDrawOrder
            };
            // The fade takes 0.5 s and the scale effect takes 0.3 s between 1x and 2x. The sprite
            // is the hero icon asset, rendered on the same layer as the card.
            Entity child = new Entity("HeroCharacter").AddComponent(this.HeroCharacterTransform2D).AddComponent(new AnimationUI()).AddComponent(new MovementBehavior()).AddComponent(new FadeBehavior(System.TimeSpan.FromSeconds(0.5))).AddComponent(new ScaleEffectBehavior(System.TimeSpan.FromSeconds(0.30000001192092896))
            {
                MinScale = new Vector2(1f),
                MaxScale = new Vector2(2f)
            }).AddComponent(new HeroCrossingBehavior()).AddComponent(new SpriteAtlasInfo(heroIconAsset)).AddComponent(new WaveEngine.Components.Graphics2D.SpriteAtlasRenderer(layerType, WaveEngine.Common.Graphics.AddressMode.LinearClamp));
            this.entity.AddChild(child);
            this.entity.AddComponent(new AttachItemToCardBehavior());
        }

        public void RecreateHearts(System.Type layerType)
        {
            // The card heart reads InitialHealth from this Hero.
            Hero logicCard = base.Attributes.LogicCard as Hero;
            // Removing the old heart first keeps repeated calls from stacking hearts. This needs
            // the card entity to be in a scene, which the first call does not, since both fields
            // are still null then.
            if (this.heroHeart != null)
            {
                this.entity.Scene.EntityManager.Remove(this.heroHeart);
            }
            this.heroHeart = new HeartEntity(Vector2.Zero, layerType, InGameGUI.health_hero_icon, null, 2147483647, -0.0001f, 2.5f, true, 0.5f, false);
            // Keeps the heart offset by (0, -120) from the character entity as that entity moves.
            this.heroHeart.Entity.AddComponent(new FollowBehavior
            {
                EntityToFollow = this.HeroCharacterTransform2D.Owner,
                OffSet = new Vector2(0f, -120f)
            });
            this.entity.AddChild(this.heroHeart.Entity);
            if (this.cardHeart != null)
            {
                this.entity.Scene.EntityManager.Remove(this.cardHeart);
            }
            // The card heart sits at the fixed local position (-115, 195) and starts at the Hero's
            // InitialHealth.
            this.cardHeart = new HeartEntity(new Vector2(-115f, 195f), layerType, InGameGUI.health_hero_buff_icon, DBM.Resources.Atlas.Gradients.health_room_icon_glow, logicCard.InitialHealth, -0.0001f, 1.3f, true, 0.5f, true);
            this.entity.AddChild(this.cardHeart.Entity);
        }

        public ITask RefreshHeroHeart(HeartDecrementEmitter emitter)
        {
            // The body runs when the task executes, so damage is read from the logic card at that
            // moment, not when this method is called.
            return TaskFactory.CreateTask(this.entity.Scene, delegate
            {
                Hero logicCard = base.Attributes.LogicCard as Hero;
                int damageTaken = logicCard.GetDamageTaken();
                ITask taskBase = TaskFactory.CreateEmptyTask(this.entity.Scene);
                // With zero damage, the empty task is returned and nothing animates. Otherwise,
                // the heart update to CurrentHealth and the emitter's decrement effect at the
                // heart's transform are chained after the empty task, with WaitAny applied to that
                // pair.
                if (damageTaken != 0)
                {
                    taskBase = TaskFactory.ContinueWith(taskBase, new ITask[]
                    {
                        this.heroHeart.HeartControlComponent.UpdateDamageTask(logicCard.CurrentHealth),
                        emitter.CreateHeartDecrementTask(this.HeroHeartTransform2D, damageTaken)
                    }).WaitAny();
                }
                return taskBase;
            });
        }

        public ITask RefreshCardHeart()
        {
            return TaskFactory.CreateTask(this.entity.Scene, delegate
            {
                Hero logicCard = base.Attributes.LogicCard as Hero;
                logicCard.GetDamageTaken();
                // Health in game is clamped at zero before it is shown; for example, -3 is shown
                // as 0.
                return this.cardHeart.HeartControlComponent.UpdateDamageTask(System.Math.Max(0, logicCard.HealthInGame));
            });
        }
        public ITask ShowHeroHeart()
        {
            // Unlike RefreshHeroHeart, this updates the hero heart to CurrentHealth with no damage
            // check and no decrement effect.
            return TaskFactory.CreateTask(this.entity.Scene, delegate
            {
                Hero logicCard = base.Attributes.LogicCard as Hero;
                return this.heroHeart.HeartControlComponent.UpdateDamageTask(logicCard.CurrentHealth);
            });
        }
    }
}
