/*
 * Builds a compact 212 by 141 opponent tile, anchored to the top-right edge and stacked by index,
 * with only index 0 visible at first. Assigning Boss loads the profile background and icon
 * sprites, adding their components on the first assignment and only swapping texture names
 * afterwards, then calls Refresh. Refresh fills in the name, souls, wounds and per-type treasure
 * counts. The first time it sees the boss dead, it cross-fades to a death icon. While the boss is
 * the active player, it enlarges and raises the tile and emits particles. Touches on the
 * background are re-raised as TouchTap with the tile as sender. IsSelected tints the name and
 * shows or hides a dark mask. The highlight methods drive the glow border.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using static DBM.Resources.Sprites;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Materials;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Particles;
using DBM.Scenes.GamePlay.Components;
using DBM.Services;
using DBMGameModel.Logic;
using WaveEngine.Extensions;
using DBMGameModel.Info;
using InGame = DBM.Resources.Atlas.InGameGUI;
using WaveEngine.Extensions.ITasks;

namespace DBM.Scenes.GamePlay.Entities
{
    /// <summary>
    /// Collapsed per-opponent tile; as an IHighLight it reacts only to cards whose UniqueID matches
    /// its boss.
    /// </summary>
    public class CollapsedOpponentDetail : BaseDecorator, IHighLight
    {
        #region Private fields

        /// <summary>
        /// Shared across all tiles and incremented on each construction, so root entity names come
        /// out as "CollapsedOpponentDetail0", "CollapsedOpponentDetail1" and so on, and never
        /// repeat within a run.
        /// </summary>
        private static int instances = 0;

        private Entity backImage;
        private Entity bossIcon;

        private Transform2D topMaskTransform2D;
        private Transform2D backImageTransform2D;
        private Transform2D borderImageTransform2D;
        private Transform2D bossIconTransform2D;

        private FadeBehavior bossIconFadeBehavior;
        private FadeBehavior bossIconDeadFadeBehavior;

        private ParticleSystem2D particlesSystem;
        private UpdatableTextBlock bossNameTB;

        /// <summary>
        /// Atlases captured on the first Boss assignment, so later assignments only change
        /// TextureName instead of adding components again.
        /// </summary>
        private SpriteAtlas bossIconAtlas;
        private SpriteAtlas backImageAtlas;

        private IconCounterControlEntity soulIcon;
        private IconCounterControlEntity woundIcon;

        private IconCounterControlEntity thiefTreasureCounter;
        private IconCounterControlEntity mageTreasureCounter;
        private IconCounterControlEntity fighterTreasureCounter;
        private IconCounterControlEntity clericTreasureCounter;

        private CardAssetService cardAssetService;

        private bool isSelected;
        /// <summary>
        /// Latch that keeps the death cross-fade in Refresh from running more than once per tile.
        /// </summary>
        private bool isAliveUpdated = false;

        #endregion Private fields

        #region Properties

        public bool IsSelected
        {
            get { return this.isSelected; }

            // UpdateSelectedState runs only on an actual change, so setting the same value twice
            // does nothing.
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.UpdateSelectedState();
                }
            }
        }

        private DBMGameModel.Logic.Boss boss;

        public DBMGameModel.Logic.Boss Boss
        {
            get
            {
                return this.boss;
            }

            set
            {
                // Both asset lookups use the incoming value before the stored boss is replaced.
                var backInfo = this.cardAssetService.GetBossProfileBackgroundAsset(value);
                var iconInfo = this.cardAssetService.GetBossIconAsset(value);

                // On the first assignment, while no boss is stored yet, the background gets its
                // sprite, collider and touch components. Both its press and tap events are wired
                // to the same handler, which raises TouchTap. The boss icon gets its sprite here
                // too. Later assignments skip this and only retarget the cached atlases.
                if (this.boss == null)
                {
                    this.backImage.AddComponent(new SpriteAtlasInfo(backInfo))
                                  .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer))
                                  .AddComponent(new RectangleCollider2D())
                                  .AddComponent(new AlternativeTouchBehavior())
                                  .AddComponent(new TouchGestures());

                    this.backImage.FindComponent<TouchGestures>().TouchPressed += this.CollapsedOpponentDetail_TouchTap;
                    this.backImage.FindComponent<AlternativeTouchBehavior>().TouchTap += this.CollapsedOpponentDetail_TouchTap;

                    this.backImageAtlas = this.backImage.FindComponent<SpriteAtlas>(isExactType: false);

                    bossIcon.AddComponent(new SpriteAtlasInfo(iconInfo))
                            .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer));

                    this.bossIconAtlas = this.bossIcon.FindComponent<SpriteAtlas>(isExactType: false);
                }
                else
                {
                    this.backImageAtlas.TextureName = backInfo.TextureName;
                    this.bossIconAtlas.TextureName = iconInfo.TextureName;
                }

                // Stored before Refresh so that Refresh reads the new boss.
                this.boss = value;
                this.Refresh();
            }
        }
        #endregion

        #region Drag and drop Properties

        /// <summary>
        /// Border behavior of the glow child. HighLightCards sets its style, and Refresh reads it
        /// to decide whether the border stays visible.
        /// </summary>
        public BaseBorderBehavior GlowBorderBehavior
        {
            get;
            private set;
        }

        #endregion

        #region Events

        public event EventHandler<GestureEventArgs> TouchTap;

        #endregion Events

        #region Class methods

        public CollapsedOpponentDetail(int index)
        {
            // With Origin (1, 0.5), the tile's local space runs leftward and half above and below
            // its anchor, which is why the children use negative X. Each tile's top margin is 60
            // plus 141 times its index, so index 2 sits at 342.
            var initialBounds = new RectangleF(0, 0, 212, 141);
            this.cardAssetService = WaveServices.GetService<CardAssetService>();

            var root = new Entity("CollapsedOpponentDetail" + instances++)
            {
                IsVisible = (index == 0)
            }
            .AddComponent(new Transform2D()
            {
                Rectangle = initialBounds,
                Origin = new Vector2(1f, 0.5f)
            });

            this.entity = root.AddComponent(new EdgeAlignmentComponent()
                {
                    HorizontalAlignment = WaveEngine.Framework.UI.HorizontalAlignment.Right,
                    VerticalAlignment = WaveEngine.Framework.UI.VerticalAlignment.Top,
                    Margin = new WaveEngine.Framework.UI.Thickness(0, 60 + (initialBounds.Height * (float)index), 0, 0)
                });

            //Top Mask
            var topMask = ControlsFactory.CreateColorPanel(-initialBounds.Width, -(initialBounds.Height * 0.5f), initialBounds.Width, initialBounds.Height, Color.Black, CustomLayers.SidePanelLayer, 0.5f, -5e-05f);
            this.topMaskTransform2D = topMask.FindComponent<Transform2D>();
            this.entity.AddChild(topMask);

            // The background has no sprite until Boss is first assigned.
            this.backImage = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = new Vector2(1f, 0.5f)
                });
                
            this.backImageTransform2D = backImage.FindComponent<Transform2D>();
            entity.AddChild(backImage);

            // The glow border starts transparent and is a child of backImage, so it follows
            // backImage's active-player scaling.
            var border = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalDrawOrder = -.006f,
                    LocalX = 2f,
                    Opacity = 0,
                    Origin = new Vector2(1, 0.5f)
                })
                .AddComponent(new CollapsedOpponentBorderBehavior())
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(.3f)))
                .AddComponent(new SpriteAtlasEnum(InGameGUI.bg_boss_profile_selected_yellow))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer));
            this.borderImageTransform2D = border.FindComponent<Transform2D>();
            this.GlowBorderBehavior = border.FindComponent<BaseBorderBehavior>(false);
            this.backImage.AddChild(border);

            //Particles
            var fxPath = ResourceManager.GetResourcePath(DBM.Resources.Sprites.Common.particle_01);
            // Particles are centred half the tile width to the left (x -106), with an emitter
            // sized to the tile. Refresh switches Emit on only for the active player.
            var particlesEntity = new Entity()
                .AddComponent(new Transform2D() { LocalX = -1 * initialBounds.Width * 0.5f, LocalDrawOrder = 5e-05f })
                .AddComponent(ParticlesFactory.CreateBackParticles(new Vector3(initialBounds.Width, initialBounds.Height, 0), scale: 0.9f));

            var fxParticles = particlesEntity.AddComponent(new MaterialsMap(new StandardMaterial()
                {
                    LayerType = CustomLayers.SidePanelLayer,
                    DiffusePath = fxPath,
                    LightingEnabled = false
                }))
                .AddComponent(new ParticleSystemRenderer2D());

            this.particlesSystem = fxParticles.FindComponent<ParticleSystem2D>(isExactType: true);
            this.entity.AddChild(fxParticles);

            // The live icon and the death icon share position (-143, -38). The death icon starts
            // at opacity 0, and Refresh cross-fades between the two over 0.5 seconds.
            this.bossIcon = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalX = -143,
                    LocalY = -38,
                    LocalDrawOrder = -4e-05f,
                    Origin = new Vector2(1, 0.5f)
                })
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)));
            this.bossIconTransform2D = bossIcon.FindComponent<Transform2D>();
            this.bossIconFadeBehavior = bossIcon.FindComponent<FadeBehavior>();
            this.entity.AddChild(bossIcon);

            var bossIconDeadEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalX = -143,
                    LocalY = -38,
                    LocalDrawOrder = -4.1e-05f,
                    Origin = new Vector2(1, 0.5f),
                    Opacity = 0
                })
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)))
                .AddComponent(new SpriteAtlasEnum(InGame.icon_death_profile))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer));

            this.bossIconDeadFadeBehavior = bossIconDeadEntity.FindComponent<FadeBehavior>(isExactType: true);
            this.entity.AddChild(bossIconDeadEntity);

            this.bossNameTB = new UpdatableTextBlock(-140, -60, layerType: CustomLayers.SidePanelLayer, localDrawOrder: -3.9f / 100000, scale: 0.8f, fontType: Fonts.arcadepix);
            this.entity.AddChild(this.bossNameTB.Entity);

            this.CreateSoulWoundCounters();

            this.CreateTreasuresCounters();

            // Refresh also runs once the root entity is initialized, which applies the tile state
            // even when Boss was assigned earlier.
            this.entity.EntityInitialized += (s, e) =>
            {
                this.Refresh();
            };
        }

        /// <summary>
        /// Re-raises the touch with this tile as sender, not the background entity.
        /// </summary>
        void CollapsedOpponentDetail_TouchTap(object sender, GestureEventArgs e)
        {
            if (this.TouchTap != null)
            {
                this.TouchTap(this, e);
            }
        }

        /// <summary>
        /// Soul and wound icons share one row at y -39, with wounds at x -140 and souls at x -71.
        /// </summary>
        private void CreateSoulWoundCounters()
        {
            this.soulIcon = new IconCounterControlEntity(InGameGUI.souls_icon, maximum: 0, localDrawOrder: -0.039f / 1000)
            {
                Value = 0,
            };
            this.soulIcon.Transform2D.LocalX = -71;
            this.soulIcon.Transform2D.LocalY = -39;
            this.entity.AddChild(this.soulIcon.Entity);

            this.woundIcon = new IconCounterControlEntity(InGameGUI.wound_icon, maximum: 0, localDrawOrder: -0.039f / 1000)
            {
                Value = 0
            };
            this.woundIcon.Transform2D.LocalX = -140;
            this.woundIcon.Transform2D.LocalY = -39;
            this.entity.AddChild(this.woundIcon.Entity);

        }

        /// <summary>
        /// Lays the treasure counters out as a 2 by 2 grid, up to 4 each: thief at (-198, 3), mage
        /// at (-98, 3), fighter at (-198, 37) and cleric at (-98, 33).
        /// </summary>
        private void CreateTreasuresCounters()
        {
            this.thiefTreasureCounter = new IconCounterControlEntity(
                fillIconValue: InGameGUI.icon_treasure_thief,
                zeroIconValue: null,
                emptyIconValue: InGameGUI.icon_treasure_thief_empty,
                maximum: 4,
                localDrawOrder: -0.039f / 1000)
                {
                    Value = 0,
                    ElementsMargin = 2
                };
            this.thiefTreasureCounter.Transform2D.LocalX = -198;
            this.thiefTreasureCounter.Transform2D.LocalY = 3;
            this.entity.AddChild(this.thiefTreasureCounter.Entity);

            this.mageTreasureCounter = new IconCounterControlEntity(
                fillIconValue: InGameGUI.icon_treasure_mage,
                zeroIconValue: null,
                emptyIconValue: InGameGUI.icon_treasure_mage_empty,
                maximum: 4,
                localDrawOrder: -0.039f / 1000)
                {
                    Value = 0,
                    ElementsMargin = 2
                };
            this.mageTreasureCounter.Transform2D.LocalX = -98;
            this.mageTreasureCounter.Transform2D.LocalY = 3;
            this.entity.AddChild(this.mageTreasureCounter.Entity);

            this.fighterTreasureCounter = new IconCounterControlEntity(
                fillIconValue: InGameGUI.icon_treasure_fighter,
                zeroIconValue: null,
                emptyIconValue: InGameGUI.icon_treasure_fighter_empty,
                maximum: 4,
                localDrawOrder: -0.039f / 1000)
                {
                    Value = 0,
                    ElementsMargin = 6
                };
            this.fighterTreasureCounter.Transform2D.LocalX = -198;
            this.fighterTreasureCounter.Transform2D.LocalY = 37;
            this.entity.AddChild(this.fighterTreasureCounter.Entity);

            this.clericTreasureCounter = new IconCounterControlEntity(
                fillIconValue: InGameGUI.icon_treasure_cleric,
                zeroIconValue: null,
                emptyIconValue: InGameGUI.icon_treasure_cleric_empty,
                maximum: 4,
                localDrawOrder: -0.039f / 1000)
                {
                    Value = 0,
                    ElementsMargin = 2
                };
            this.clericTreasureCounter.Transform2D.LocalX = -98;
            this.clericTreasureCounter.Transform2D.LocalY = 33;
            this.entity.AddChild(this.clericTreasureCounter.Entity);
        }

        private void UpdateSelectedState()
        {
            // Selected tiles show a gold name with the mask hidden; unselected tiles show a white
            // name under the opaque mask.
            this.bossNameTB.TextBlock.Foreground = this.isSelected ? CustomColors.GoldColor : Color.White;
            this.bossNameTB.TextBlock.Text = this.bossNameTB.TextBlock.Text;
            this.topMaskTransform2D.Opacity = this.isSelected ? 0 : 1;
        }

        /// <summary>
        /// Refresh Boss Information
        /// </summary>
        public void Refresh()
        {
            if (this.boss != null)
            {
                var dungeonTreasures = this.boss.DungeonTreasures(null, null);

                // The name is upper-cased and passed through Truncate(10, "...") before the update
                // task runs.
                this.bossNameTB.CreateUpdateTask(newText: this.boss.UIName.ToUpperInvariant()
                                                    .Truncate(10, "...")).Run();
                this.soulIcon.Value = this.boss.Souls;
                this.woundIcon.Value = this.boss.Wounds;

                // Each counter takes the number of DungeonTreasures entries of its own type, the
                // same as in the full panel.
                this.mageTreasureCounter.Value = dungeonTreasures.Count(t => t == CardInfo.TreasureTypes.Mage);
                this.thiefTreasureCounter.Value = dungeonTreasures.Count(t => t == CardInfo.TreasureTypes.Thief);
                this.fighterTreasureCounter.Value = dungeonTreasures.Count(t => t == CardInfo.TreasureTypes.Fighter);
                this.clericTreasureCounter.Value = dungeonTreasures.Count(t => t == CardInfo.TreasureTypes.Cleric);

                // Runs only the first time the boss is seen dead. It fades the death icon in and
                // the live icon out in parallel, and nothing reverses this later.
                if (boss.IsAlive == false && this.isAliveUpdated == false)
                {
                    this.isAliveUpdated = true;
                    this.bossIconTransform2D = (bossIconFadeBehavior as Component).Owner.FindComponent<Transform2D>();
                    TaskFactory.CreateParallelTasks(this.entity.Scene, this.bossIconDeadFadeBehavior.CreateFadeInTask(), this.bossIconFadeBehavior.CreateFadeOutTask())
                        .WaitAll()
                        .Run();
                }
            }

            // A null boss counts as not active, so the tile falls back to its resting look.
            var IsActivePlayer = (this.boss != null && this.boss.IsActivePlayer);
            this.particlesSystem.Emit = IsActivePlayer;
            // The border stays visible while the boss is active or a highlight style is set, and
            // is hidden only when neither holds.
            this.borderImageTransform2D.Opacity = (!IsActivePlayer && this.GlowBorderBehavior.BorderStyle.Equals(BorderStyles.None)) ? 0 : 1;
            // An active tile gets draw order 4e-05 instead of 5e-05, a background scaled 1.05 by
            // 1.01, a full-size icon instead of 0.83, and a root draw order of -0.01 instead of 0.
            this.backImageTransform2D.LocalDrawOrder = IsActivePlayer ? 4e-05f : 5e-05f;
            this.backImageTransform2D.LocalXScale = IsActivePlayer ? 1.05f : 1;
            this.backImageTransform2D.LocalYScale = IsActivePlayer ? 1.01f : 1;
            this.bossIconTransform2D.LocalXScale = IsActivePlayer ? 1 : .83f;
            this.bossIconTransform2D.LocalYScale = IsActivePlayer ? 1 : .83f;
            if (IsActivePlayer)
            {
                this.entity.FindComponent<Transform2D>().LocalDrawOrder = -.01f;
            }
            else
            {
                this.entity.FindComponent<Transform2D>().LocalDrawOrder = 0;
            }
        }
        #endregion Class methods

        #region IHighLight methods

        /// <summary>
        /// Returns at most one entry, mapping the boss to the border entity, and only when a card
        /// shares the boss's UniqueID. Boss must be set before this is called.
        /// </summary>
        public IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle)
        {
            Dictionary<LogicCardBase, Entity> result = new Dictionary<LogicCardBase, Entity>();
            if (cards.Any(c => c.UniqueID == this.Boss.UniqueID))
            {
                this.GlowBorderBehavior.BorderStyle = borderStyle;
                result.Add(this.boss, this.GlowBorderBehavior.Owner);
            }

            return result;
        }

        /// <summary>
        /// A null style clears any highlight. A given style clears only when it equals the current
        /// one.
        /// </summary>
        public void CleanHighLightCards(BorderStyles? borderStyle)
        {
            if (!borderStyle.HasValue || borderStyle.Value == this.GlowBorderBehavior.BorderStyle)
            {
                this.GlowBorderBehavior.BorderStyle = BorderStyles.None;
            }
        }

        #endregion
    }
}
