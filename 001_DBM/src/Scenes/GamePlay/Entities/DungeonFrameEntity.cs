/*
 * Builds and drives one dungeon frame of the gameplay screen: a background, a boss portrait with
 * glow, hit and tombstone overlays, five room-card slots and a hero entrance queue, all placed
 * under a container that is drawn on either the top or the bottom scissor layer. The constructor
 * creates every entity, but the sprite atlases are only attached once the Boss setter runs, so
 * Boss must be assigned before the frame is shown or refreshed. Refresh returns a task chain that
 * updates each slot from the boss's dungeon, then the entrance queue, then plays the tombstone
 * animation if the boss has died. The highlight, hit and level-up methods return tasks or entity
 * sets that the scene runs or awaits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.UI;
using WaveEngine.Framework.Services;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Resources;
using WaveEngine.Materials;
using WaveEngine.Framework.Animation;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics3D;
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Common.Components;
using WaveEngine.Extensions.Behaviors;
using DBM.Scenes.GamePlay.Components;
using DBM.Services;
using DBM.Extensions;
using static DBM.Resources.Audio;
using static DBM.Resources.Atlas;
using WaveEngine.Extensions.ITasks;
using DBM.AI;
using WaveEngine.Extensions.Components;

namespace DBM.Scenes.GamePlay.Entities
{
    public class DungeonFrameEntity : BaseDecorator, IHighLight
    {
        /// <summary>
        /// Slot layout constants. Slot i sits at LocalX = SLOTS_LEFT_OFFSET + i *
        /// SEPARATION_BTW_SLOTS, so the five slots span -236, -96, 44, 184 and 324, all at LocalY
        /// 225.
        /// </summary>
        private const int SLOT_COUNT = 5;
        private const float SLOTS_UP_OFFSET = 225f;
        private const float SLOTS_LEFT_OFFSET = -236f;
        private const float SEPARATION_BTW_SLOTS = 140f;
        /// <summary>
        /// The entrance queue sits left of slot 0, at the same height as the slots.
        /// </summary>
        private const float ENTRANCE_LEFT_OFFSET = -426f;

        /// <summary>
        /// Backing field for IsTopFrame. The constructor sets it directly without calling
        /// ChangeLayer, because the renderers there are already created on the matching layer.
        /// </summary>
        private bool isTopFrame;
        /// <summary>
        /// Parent of the entities whose layer follows IsTopFrame: the XP control, the boss, the
        /// tombstone and the slots. The queue and the level-up banner hang from the root entity
        /// instead.
        /// </summary>
        private Entity scissorEntitiesContainer;
        public Entity BossCharacter;
        private Entity bossCharacterGlow;
        private Entity bossCharacterAdditive;
        private LevelUpBanner levelUpBanner;
        private BalloonEntity hintGlove;
        /// <summary>
        /// Set once the level-up animation has been created, so CreateLevelUpAnimationTask only
        /// plays it once unless forced.
        /// </summary>
        private bool levelUpAnim;

        //Dependencies
        public HeroesQueueComponent HeroesQueueComponent;

        private CardInfoService cardInfoService;
        private CardAssetService cardAssetService;
        private AudioService audioService;

        //Materials
        private SpriteAtlas backgroundAtlas;
        private SpriteAtlas bossCharacterAtlas;
        private SpriteAtlas bossCharacterGlowAtlas;
        private SpriteAtlas bossCharacterAdditiveAtlas;

        private ShakeBehavior bossCharacterShakeBehavior;
        private EdgeAlignmentComponent bossCharacterEdgeAlignmentBehavior;
        private FadeBehavior bossCharacterFadeBehavior;
        private FadeBehavior bossCharacterGlowFadeBehavior;
        private FadeBehavior bossCharacterAdditiveFadeBehavior;
        private FadeBehavior bossTombstoneFadeBehavior;

        private DBMGameModel.Logic.Boss boss;
        private BossXPAndOrderControl bossExpOrderInfo;

        public bool IsTopFrame
        {
            get
            {
                return isTopFrame;
            }
            set
            {
                isTopFrame = value;

                // Flipping the flag moves every entity under the scissor container between the top
                // and bottom scissor layers, so the frame can change position without being
                // rebuilt.
                if (isTopFrame)
                {
                    scissorEntitiesContainer.ChangeLayer(CustomLayers.DungeonTopScissorLayer, CustomLayers.DungeonBottomScissorLayer);
                }
                else
                {
                    scissorEntitiesContainer.ChangeLayer(CustomLayers.DungeonBottomScissorLayer, CustomLayers.DungeonTopScissorLayer);
                }
            }
        }

        public event EventHandler<Vector2> ShowDungeonQueue;
        public DBMGameModel.Logic.Boss Boss
        {
            get
            {
                return boss;
            }
            set
            {
                // The order matters here. The assets are swapped first, so Resize recomputes the
                // edge alignment against the new boss's sprite. Only then are the queue owner and
                // the XP/order control pointed at the new boss.
                boss = value;
                RefreshBossAssets();
                bossCharacterEdgeAlignmentBehavior.Resize();

                HeroesQueueComponent.DungeonPlayerOwner = boss;

                var bossInfo = boss.CardNumber.ToLowerInvariant();
                bossExpOrderInfo.Refresh(boss);
            }
        }
        public List<CardStackSlotComponent> Slots { get; private set; }
        public FadeBehavior FadeBehavior { get { return this.entity.FindComponent<FadeBehavior>(true); } }
        public HeroCardEntity TopHeroEntity
        {
            get
            {
                var queueTopHero = HeroesQueueComponent.TopHeroEntity;
                return queueTopHero == null ? (HeroCardEntity)null : queueTopHero;
            }
        }
        public string BossHint
        {
            set
            {
                // Both branches start the bubble task with Run and do not wait for it, so the
                // setter returns before the balloon animation finishes.
                if (value == string.Empty)
                {
                    hintGlove.Entity.FindComponent<HideBubbleBehavior>(true).HideTextTask().Run();
                }
                else
                {
                    hintGlove.Entity.FindComponent<HideBubbleBehavior>(true).ShowTextTask(value).Run();
                }
            }
        }
        public event EventHandler<CardStackSlotComponent> ShowRoomSlotDetail;
        public Entity TotalDamageEntity { get { return bossExpOrderInfo.DamageEntity; } }

        //Ctor
        public DungeonFrameEntity(bool topFrame)
        {
            //Services
            this.audioService = WaveServices.GetService<AudioService>();
            // Services are resolved once and kept, because the sound and asset methods use them
            // long after construction.
            this.cardInfoService = WaveServices.GetService<CardInfoService>();
            this.cardAssetService = WaveServices.GetService<CardAssetService>();

            this.isTopFrame = topFrame;
            // Every renderer built below uses this layer. A later IsTopFrame change relayers them
            // through the scissor container.
            var currentLayer = this.isTopFrame ? CustomLayers.DungeonTopScissorLayer : CustomLayers.DungeonBottomScissorLayer;

            //Background sprite
            this.entity = new Entity("DungeonFrame_" + Guid.NewGuid().ToString())
                .AddComponent(new Transform2D()
                {
                    LocalX = WaveServices.ViewportManager.VirtualWidth / 2f,
                    LocalY = topFrame ? 52 : 498,
                    Origin = Vector2.UnitX / 2f,
                    LocalDrawOrder = topFrame ? 0.010f : 0.000f,
                    Opacity = 0f
                })
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.2f)))
                .AddComponent(new RectangleCollider2D()); //Fix Input

            // Container for the layer-switched children. It has no renderer of its own.
            scissorEntitiesContainer = new Entity()
                .AddComponent(new Transform2D());

            this.entity.AddChild(scissorEntitiesContainer);

            //BossXPOrderControl
            this.bossExpOrderInfo = new BossXPAndOrderControl(currentLayer, true);
            // The control is right-aligned with a right margin of half of Game.MAX_SCREEN_WIDTH,
            // so its horizontal place comes from the alignment component and not from LocalX.
            this.bossExpOrderInfo.Transform2D.LocalY = topFrame ? 20f : 10f;
            this.bossExpOrderInfo.Entity.AddComponent(new EdgeAlignmentComponent()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, Game.MAX_SCREEN_WIDTH / 2, 0)
            });

            this.scissorEntitiesContainer.AddChild(this.bossExpOrderInfo.Entity);

            //Boss Entity
            var touchGestures = new TouchGestures();

            // The boss portrait. Its draw order is 0.008 / 100 = 0.00008. Its atlas and renderer
            // are added later by RefreshBossAssets, once a boss is known.
            BossCharacter = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalDrawOrder = 0.008f / 100,
                    Origin = new Vector2(0.5f, 0.5f)
                })
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)))
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new ShakeBehavior())
                .AddComponent(touchGestures)
                .AddComponent(new EdgeAlignmentComponent()
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    UseTextureSize = false,
                });

            // The hint balloon is a child of the boss, so it moves and shakes with the portrait.
            // The BossHint setter drives its text.
            hintGlove = BalloonFactory.BossHint(new Vector2(-150, -140));
            hintGlove.Transform2D.DrawOrder = 0.01f;
            BossCharacter.AddChild(hintGlove.Entity);

            // The scene is looked up once here and captured by the tap handler below, so the frame
            // must be built while a GamePlayBaseScene is in the current context.
            var gameplayScene = WaveServices.ScreenContextManager.CurrentContext.FindScene<GamePlayBaseScene>();
            touchGestures.TouchTap += (o, e) =>
            {
                // Taps before any boss is assigned are ignored.
                if (boss != null)
                    gameplayScene.ShowBossDetail(BossCharacter, boss);
            };

            scissorEntitiesContainer.AddChild(BossCharacter);

            //Boss Glow (Behind)
            bossCharacterGlow = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalDrawOrder = 0.008f / 100 + 0.00001f,                    
                    Origin = new Vector2(0.5f, 0.5f),
                    Opacity = 0f
                })
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)));

            BossCharacter.AddChild(bossCharacterGlow);

            // An overlay that uses the same texture as the portrait on the additive layer. A hit
            // sets its opacity to 1, then fades it out over 0.25 s.
            bossCharacterAdditive = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = new Vector2(0.5f, 0.5f),
                    Opacity = 0f
                })
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.25f)));

            BossCharacter.AddChild(bossCharacterAdditive);

            //Boss
            this.bossCharacterShakeBehavior = BossCharacter.FindComponent<ShakeBehavior>(true);
            this.bossCharacterEdgeAlignmentBehavior = BossCharacter.FindComponent<EdgeAlignmentComponent>(true);
            this.bossCharacterFadeBehavior = BossCharacter.FindComponent<FadeBehavior>(true);
            this.bossCharacterGlowFadeBehavior = bossCharacterGlow.FindComponent<FadeBehavior>(true);
            this.bossCharacterAdditiveFadeBehavior = bossCharacterAdditive.FindComponent<FadeBehavior>(true);

            // The tombstone starts fully transparent. Its fade-in state later serves as the record
            // that the death animation has already played.
            var tombstoneEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    LocalY = 396,
                    LocalDrawOrder = 0.008f / 100,
                    Origin = new Vector2(0.5f, 1f),
                    Opacity = 0f,
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new SpriteAtlasEnum(InGameGUI.bosses_tombstone))
                .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(.5f)))
                .AddComponent(new SpriteAtlasRenderer(currentLayer));

            // AddComponent returns the same entity, so tombstoneEdgeAlignment is the tombstone
            // entity with a fixed right margin of 920.
            var tombstoneEdgeAlignment = tombstoneEntity
                .AddComponent(new EdgeAlignmentComponent()
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0f, 0f, 920f, 0),
                });

            scissorEntitiesContainer.AddChild(tombstoneEdgeAlignment);

            this.bossTombstoneFadeBehavior = tombstoneEdgeAlignment.FindComponent<FadeBehavior>(true);

            // Initialize the slot container
            this.Slots = new List<CardStackSlotComponent>();
            var onuberiumPath = ResourceManager.GetResourcePath(DBM.Resources.Sprites.Common.particle_01);

            // Each slot entity holds a card-slot sprite, the CardStackSlotComponent and three
            // overlay children: particles, a yellow glow border and a frozen overlay. The glow and
            // the frozen overlay start at opacity 0.
            for (int i = 0; i < SLOT_COUNT; i++)
            {
                // The particles use a draw order of 0.009 / 1000. The glow and the frozen overlay
                // use negative values of the same size.
                var slotOnUberiumParticles = new Entity("Particles")
                     .AddComponent(new Transform2D()
                     {
                         LocalDrawOrder = 0.009f / 1000,
                     })
                     .AddComponent(ParticlesFactory.CreateBackParticles(Vector3.Zero, 1))
                     .AddComponent(new ParticlesParentSizeBehavior()
                     {
                         Scale = new Vector2(1)
                     })
                     .AddComponent(new MaterialsMap(new StandardMaterial()
                     {
                         LayerType = currentLayer,
                         DiffusePath = onuberiumPath,
                         LightingEnabled = false,
                     }))
                     .AddComponent(new ParticleSystemRenderer2D());

                var slotGlowBackground = new Entity("SlotGlow")
                    .AddComponent(new Transform2D()
                    {
                        Opacity = 0f,
                        Origin = Vector2.Center,
                        LocalDrawOrder = -0.009f / 1000,
                    })
                    .AddComponent(new CardBorderBehavior()
                    {
                        IsForceScaled = true,
                    })
                    .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.3f)))
                    .AddComponent(new SpriteAtlasEnum(InGameGUI.card_border_yellow))
                    .AddComponent(new SpriteAtlasRenderer(currentLayer));

                // The frozen overlay pulses in scale between 1 and 1.35 over 0.5 s while it fades.
                var slotsFrozzenOverLay = new Entity("FrozzenEffect")
                    .AddComponent(new Transform2D()
                    {
                        Opacity = 0f,
                        Origin = Vector2.Center,
                        LocalDrawOrder = -0.008f / 1000
                    })
                    .AddComponent(new ScaleEffectBehavior(TimeSpan.FromSeconds(0.5f))
                    {
                        EasingFunction = new CubicEase(),
                        MinScale = new Vector2(1f),
                        MaxScale = new Vector2(1.35f),
                    })
                    .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)))
                    .AddComponent(new SpriteAtlasEnum(InGameGUI.frozzen_card))
                    .AddComponent(new SpriteAtlasRenderer(currentLayer));

                // Slots are added in left-to-right order, so Slots[0] is the leftmost slot at
                // LocalX -236.
                var slotEntity = new CardStackSlotComponent();
                this.Slots.Add(slotEntity);
                slotEntity.ShowRoomDetail += (o, e) =>
                {
                    // The detail event is raised only when it has a subscriber, the logic slot is
                    // built, it holds at least one room, and its top room's border is not yellow.
                    if (this.ShowRoomSlotDetail != null &&
                        !slotEntity.LogicSlot.PendingToBeBuilt &&
                        slotEntity.LogicSlot.RoomStack.Count > 0 &&
                        slotEntity.TopRoom.Attributes.BorderStyle != BorderStyles.Yellow)
                    {
                        this.ShowRoomSlotDetail(this, slotEntity);
                    }
                };

                var slotEnt = new Entity("CardSlot_" + i)
                        .AddComponent(new Transform2D()
                        {
                            LocalX = SLOTS_LEFT_OFFSET + i * SEPARATION_BTW_SLOTS,
                            LocalY = SLOTS_UP_OFFSET,
                            Origin = Vector2.Center,
                        })
                        .AddComponent(new SpriteAtlasEnum(InGameGUI.card_slot))
                        .AddComponent(new SpriteAtlasRenderer(currentLayer))
                        .AddComponent(slotEntity)
                        .AddChild(slotOnUberiumParticles)
                        .AddChild(slotGlowBackground)
                        .AddChild(slotsFrozzenOverLay);

                scissorEntitiesContainer.AddChild(slotEnt);
            }

            // Initialize the hero entrance ===========================================
            var dungeonQueueTouchGestures = new TouchGestures();

            this.HeroesQueueComponent = new HeroesQueueComponent();

            // An invisible 300 by 200 touch area. DummyRenderer2D and the collider let it receive
            // taps without drawing anything.
            var queue = new Entity("DungeonQueue")
                .AddComponent(new Transform2D()
                {
                    LocalX = ENTRANCE_LEFT_OFFSET,
                    LocalY = SLOTS_UP_OFFSET,
                    Origin = Vector2.Center,
                    LocalDrawOrder = -0.008f / 100,
                    Rectangle = new RectangleF(0, 0, 300, 200)
                })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new DummyRenderer2D())
                .AddComponent(this.HeroesQueueComponent)
                .AddComponent(dungeonQueueTouchGestures);

            dungeonQueueTouchGestures.TouchTap += (o, e) =>
            {
                if (this.ShowDungeonQueue != null && boss != null)
                {
                    // The boss's entrance queue is passed as the event sender, and the event data
                    // is the queue entity's world position.
                    this.ShowDungeonQueue(boss.EntranceQueue, queue.FindComponent<Transform2D>(true).Position);
                }
            };

            this.entity.AddChild(queue);

            //Level up banner
            this.levelUpBanner = new LevelUpBanner(topFrame ? 446 : 456, topFrame ? CustomLayers.DungeonTopScissorLayer : CustomLayers.DungeonBottomScissorLayer);
            this.entity.AddChild(this.levelUpBanner.Entity);
        }

        /// <summary>
        /// The first task updates the damage text and refreshes all slots in parallel. After that,
        /// the queue refresh runs, and last the conditional tombstone animation. Boss must be set,
        /// since the slot loop reads boss.Dungeon without a null check.
        /// </summary>
        public ITask Refresh(DBMGameModel.Logic.GameBoard gameboard)
        {
            return TaskFactory.CreateTask(entity.Scene, () =>
            {
                //Refresh the xp control
                if (boss != null)
                {
                    // The total damage is computed by the AI helper from the whole gameboard and
                    // shown as plain text.
                    var totalDamage = AIHelper.Instance.DungeonDamage(gameboard, boss);
                    bossExpOrderInfo.TotalDamage = string.Format("{0}", totalDamage);
                }

                List<ITask> tasks = new List<ITask>();
                // Logic slots are mapped from the right. With five slots, Dungeon[0] goes to
                // Slots[4] at LocalX 324, Dungeon[1] goes to Slots[3], and so on. The dungeon must
                // hold no more entries than there are slots, or the index drops below zero.
                int slot = this.Slots.Count - 1;

                foreach (var logicSlot in this.boss.Dungeon)
                {
                    var slotEntity = this.Slots[slot--];
                    tasks.Add(slotEntity.Refresh(logicSlot, gameboard, Vector2.Zero, isTopFrame));
                }

                //Wait for all this task (Slots refreshes)
                return TaskFactory.CreateParallelTasks(entity.Scene, tasks).WaitAll();
            })
            //Then refresh entrance queue
            .ContinueWith(this.HeroesQueueComponent.RefreshTask(this, gameboard.CurrentGamePhase))
            //Then, if boss die, play the boss animation
            .ContinueIfCondition(() => !boss.IsAlive && !bossTombstoneFadeBehavior.IsFadeIn, CreateBossTombstoneAnimationTask());
        }

        /// <summary>
        /// Gathers the cards found in the queue and in every slot, then merges them into one
        /// dictionary. If the same card comes back from two sources, ToDictionary throws an
        /// ArgumentException.
        /// </summary>
        public IDictionary<DBMGameModel.Logic.LogicCardBase, Entity> HighLightCards(IEnumerable<DBMGameModel.Logic.LogicCardBase> cards, BorderStyles borderStyle)
        {
            var foundCards = Enumerable.Empty<KeyValuePair<DBMGameModel.Logic.LogicCardBase, Entity>>();

            foundCards = foundCards.Concat(this.HeroesQueueComponent.HighLightCards(cards, borderStyle));

            foreach (var slot in this.Slots)
            {
                foundCards = foundCards.Concat(slot.HighLightCards(cards, borderStyle));
            }

            return foundCards.ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Forwards the optional style unchanged to the queue and to each slot.
        /// </summary>
        public void CleanHighLightCards(BorderStyles? borderStyle)
        {
            this.HeroesQueueComponent.CleanHighLightCards(borderStyle);

            foreach (var slot in this.Slots)
            {
                slot.CleanHighLightCards(borderStyle);
            }
        }

        /// <summary>
        /// Walks the slots from the right, over DungeonSize + MaxBuildRoomLimit of them. For
        /// example, a size of 2 with a limit of 1 checks Slots[4], [3] and [2]. Each slot gets glow
        /// style 1 if the room can be built there and 0 otherwise. Buildable slot entities are
        /// returned.
        /// </summary>
        public IEnumerable<Entity> HighLightBuildableSlots(DBMGameModel.Logic.Room roomToBuild)
        {
            var slots = new List<Entity>();
            // With no build allowance, no slot glow is changed and an empty list is returned.
            if (this.boss.MaxBuildRoomLimit > 0)
            {
                foreach (var slot in this.Slots.AsEnumerable().Reverse().Take(this.boss.DungeonSize + this.boss.MaxBuildRoomLimit))
                {
                    var logicSlot = slot.LogicSlot;
                    // A null room makes every checked slot non-buildable. This clears the glow on
                    // each slot up to the first empty one.
                    var isBuildableSlot = roomToBuild != null && logicSlot.IsActive && logicSlot.CanBuildRoom(roomToBuild);

                    //It changes the style of the slot
                    slot.GlowBorderStyle = (BorderStyles)(isBuildableSlot ? 1 : 0);

                    //Add the entity to the list
                    if (isBuildableSlot)
                    {
                        slots.Add(slot.Owner);
                    }

                    //Highlight the the cards
                    if (logicSlot.TopRoom == null)
                    {
                        break;
                    }
                    else
                    {
                        // The top room card takes the same style as its slot, so a buildable slot
                        // and its card are highlighted together.
                        slot.HighLightCards(new List<DBMGameModel.Logic.LogicCardBase>() { logicSlot.TopRoom }, slot.GlowBorderStyle);
                    }
                }
            }

            return slots;
        }

        public Vector2 GetSlotAbsolutePosition(DBMGameModel.Logic.DungeonSlot logicSlot)
        {
            // Matches by reference against each component's LogicSlot. The slot passed in must
            // belong to this frame, because a missing match makes FirstOrDefault return null
            // before .Owner is read.
            return Slots.FirstOrDefault(slot => slot.LogicSlot == logicSlot).Owner.FindComponent<Transform2D>(true).Position;
        }

        public Tuple<Vector2, float> GetHeroAbsolutePositionAndScale(int indexOffset)
        {
            return this.HeroesQueueComponent.GetAbsolutePositionAndScale(indexOffset);
        }

        public ITask CreateLevelUpAnimationTask(bool force = false)
        {
            // Plays only when a boss is set, its level-up is unlocked and the animation has not
            // yet been created. force bypasses all three checks.
            if (((boss != null && Boss.IsLevelUpUnlocked && !levelUpAnim) || force))
            {
                // The flag is set when the task is built, not when it runs. A task that is created
                // but never run still blocks later calls.
                levelUpAnim = true;

                var currentLayer = isTopFrame ? CustomLayers.DungeonTopScissorLayer : CustomLayers.DungeonBottomScissorLayer;

                // The glow fade-in and the banner run in parallel, and the returned task completes
                // when both have finished.
                return TaskFactory.CreateParallelTasks(entity.Scene,
                //Return the level up banner  
                bossCharacterGlowFadeBehavior.CreateFadeInTask(),
                this.levelUpBanner.CreateShowTask(boss, currentLayer))
                .WaitAll();
            }

            // An empty task is returned so callers can chain the result without checking for null.
            return TaskFactory.CreateEmptyTask(entity.Scene);
        }

        /// <summary>
        /// Sets the additive overlay fully opaque, then shakes the boss, fades the overlay out and
        /// plays the hurt sound in parallel. If the hit killed the boss and the tombstone is not
        /// yet shown, the tombstone animation and the death sound then run together.
        /// </summary>
        public ITask CreateBossHitAnimationTask()
        {
            //Create tasks
            return TaskFactory.CreateActionTask(entity.Scene, () => bossCharacterAdditive.FindComponent<Transform2D>(true).Opacity = 1f)
                .ContinueWith(
                    bossCharacterShakeBehavior.CreateShakeTask(),
                    bossCharacterAdditiveFadeBehavior.CreateFadeOutTask(),
                    PlayBossHurtSoundTask())
                .WaitAll()
                .ContinueIfCondition(() => !boss.IsAlive && !bossTombstoneFadeBehavior.IsFadeIn,
                TaskFactory.CreateParallelTasks(entity.Scene, CreateBossTombstoneAnimationTask(), PlayBossDeadSoundTask()).WaitAll());
        }

        /// <summary>
        /// Crossfades from the portrait to the tombstone. Both fades run in parallel and the task
        /// ends when both are done.
        /// </summary>
        private ITask CreateBossTombstoneAnimationTask()
        {
            return TaskFactory.CreateParallelTasks(entity.Scene,
                bossTombstoneFadeBehavior.CreateFadeInTask(),
                bossCharacterFadeBehavior.CreateFadeOutTask())
                .WaitAll();
        }

        public ITask PlayBossHurtSoundTask()
        {
            // The sound is looked up inside the action, so it uses the boss that is assigned when
            // the task runs, not when it was created.
            return TaskFactory.CreateActionTask(entity.Scene, () =>
            {
                //Play hurt sound
                Sfx sound = this.cardAssetService.GetBossHurtSound(this.boss);
                this.audioService.Play(sound, false);
            });
        }

        public ITask PlayBossDeadSoundTask()
        {
            return TaskFactory.CreateActionTask(entity.Scene, () =>
            {
                //Play dead sound
                Sfx sound = this.cardAssetService.GetBossDeathSound(this.boss);
                this.audioService.Play(sound, false);
            });
        }

        /// <summary>
        /// The first call creates and attaches the four atlases with their renderers. Later calls
        /// find the existing atlases and only reassign the texture names at the end. This way,
        /// changing the boss never adds duplicate components.
        /// </summary>
        private void RefreshBossAssets()
        {
            var bossInfo = this.cardInfoService.GetCardInfo<DBMGameModel.Info.BossInfo>(boss);
            var bossBackgroundAsset = this.cardAssetService.GetBossDungeonBackgroundAsset(boss);
            var characterAsset = this.cardAssetService.GetBossCharacterAsset(boss);
            var bossCharacterGlowAsset = this.cardAssetService.GetBossCharacterGlowAsset(boss);

            backgroundAtlas = this.entity.FindComponent<SpriteAtlas>(false);
            bossCharacterAtlas = this.BossCharacter.FindComponent<SpriteAtlas>(false);
            bossCharacterGlowAtlas = this.bossCharacterGlow.FindComponent<SpriteAtlas>(false);
            bossCharacterAdditiveAtlas = this.bossCharacterAdditive.FindComponent<SpriteAtlas>(false);

            if (backgroundAtlas == null)
            {
                // The background is rendered on BackgroundLayer, not on the scissor layer, so it
                // stays in place when IsTopFrame changes.
                backgroundAtlas = new SpriteAtlasInfo(bossBackgroundAsset);
                this.entity
                    .AddComponent(backgroundAtlas)
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackgroundLayer));
            }

            if (bossCharacterAtlas == null)
            {
                //Boss Character
                bossCharacterAtlas = new SpriteAtlasInfo(characterAsset);
                var bossEdgeAlignment = this.BossCharacter.FindComponent<EdgeAlignmentComponent>(true);
                var bossOffset = bossInfo.CharacterOffset;

                //In-game
                bossEdgeAlignment.Margin = new Thickness(0, 0, (Game.VIEWPORT_WIDTH * 0.5f) + bossOffset.X + 211f, 0);
                bossEdgeAlignment.ProportionalMarginOffset = 300f;

                this.BossCharacter.FindComponent<Transform2D>(true).LocalY = bossOffset.Y;
                // The shake behaviour's rest position is updated after LocalY changes, so shaking
                // returns the portrait to the new height.
                this.BossCharacter.FindComponent<ShakeBehavior>(true).UpdateInitialPosition();

                this.BossCharacter
                    .AddComponent(bossCharacterAtlas)
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer));
            }

            if (bossCharacterGlowAtlas == null)
            {
                //Boss Character glow
                bossCharacterGlowAtlas = new SpriteAtlasInfo(bossCharacterGlowAsset);
                bossCharacterGlow
                    .AddComponent(bossCharacterGlowAtlas)
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer));
            }

            if (bossCharacterAdditiveAtlas == null)
            {
                //Boss Character additive
                bossCharacterAdditiveAtlas = new SpriteAtlasInfo(characterAsset);
                bossCharacterAdditive
                    .AddComponent(bossCharacterAdditiveAtlas)
                    .AddComponent(new SpriteAtlasRenderer(CustomLayers.DungeonAdditiveLayer));
            }

            // These assignments run on every call. They are what change the visuals when a
            // different boss is assigned after the first.
            backgroundAtlas.TextureName = bossBackgroundAsset.TextureName;
            bossCharacterAtlas.TextureName = characterAsset.TextureName;
            bossCharacterGlowAtlas.TextureName = bossCharacterGlowAsset.TextureName;
            bossCharacterAdditiveAtlas.TextureName = characterAsset.TextureName;
        }
    }
}
