/*
 * Shows a level-up banner for a Boss: the boss character image slides in from the right with a
 * nine-patch panel naming the boss, holds, and slides back out. The constructor builds the
 * hierarchy once: a right-aligned boss entity carrying a spinning, blinking four-quarter shine,
 * and the panel with its three text blocks. CreateShowTask returns a new task chain on each call.
 * Its first step plays the sting and swaps the name texts and boss sprite only when the boss
 * differs from the one last shown. The later steps drive the boss entity's and the panel's
 * MovementBehavior components.
 */
using DBM.Resources;
using DBM.Services;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using WaveEngine.Common;
using WaveEngine.Extensions.Drawables;
using DBM.Factories;
using DBM.Common.Components;
using WaveEngine.Extensions.ITasks;
using DBM.Common;
using DBMGameModel.Logic;

namespace DBM.Scenes.GamePlay.Entities
{
    public class LevelUpBanner : BaseDecorator
    {
        private const int SHINE_WIDTH = 463;

        /// <summary>
        /// Horizontal distance the boss entity travels left from its resting LocalX when shown.
        /// </summary>
        private const int X_DISPLACEMENT = 895;

        /// <summary>
        /// Boss currently displayed; it stays null until a show task's first step runs, and that
        /// null also tells the step to add a renderer.
        /// </summary>
        public Boss Boss
        {
            get;
            private set;
        }
        
        private CardAssetService cardAssetService;
        
        private Transform2D transform2D;

        private MovementBehavior movementBehavior;

        private EdgeAlignmentComponent alignmentBehavior;

        private TextDrawableBlock bossNameTB;

        private TextDrawableBlock hasActivatedTB;

        private Entity BossEntity;

        private Entity BossLUEntity;

        private AudioService audioService;

        /// <summary>
        /// Panel X start and target positions for the slide; the movement tasks use only X, and Y
        /// stays at -200 from the initializer.
        /// </summary>
        private Vector2 bossPannelInit = new Vector2(700.0f, -200.0f);

        private Vector2 bossPannelEnd = new Vector2(-740.0f, -200.0f);

        public LevelUpBanner(float localY, Type scissorType)
        {
            this.cardAssetService = WaveServices.GetService<CardAssetService>();
            this.audioService = WaveServices.GetService<AudioService>();

            this.entity = new Entity("BossCharacter")
                .AddComponent(new Transform2D { LocalY = localY, LocalDrawOrder = -0.01f });

            var movementBehavior = new Entity("BossCharacter")
                .AddComponent(new Transform2D { Origin = Vector2.One })
                .AddComponent(new AnimationUI())
                .AddComponent(new MovementBehavior());

            // Right-aligned with a 34-pixel right margin, so the slide offsets below are measured
            // from that edge position.
            this.BossEntity = movementBehavior
                .AddComponent(new EdgeAlignmentComponent { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 34, 0) });

            this.entity.AddChild(this.BossEntity);
            // Esta entidad que da vida ahora tiene comportaminetos de animacion y movimiento.
            this.transform2D = this.BossEntity.FindComponent<Transform2D>();
            this.movementBehavior = this.BossEntity.FindComponent<MovementBehavior>();
            this.alignmentBehavior = this.BossEntity.FindComponent<EdgeAlignmentComponent>();

            var gradientContainer = new Entity()
                .AddComponent(new Transform2D { })
                .AddComponent(new Spinner { IncreaseZ = -0.2f });

            // AddComponent returns the same entity, so lightBlinkContainer and gradientContainer
            // are one entity that both spins and blinks, never dropping below 0.7 opacity.
            var lightBlinkContainer = gradientContainer
                .AddComponent(new BlinkBehavior(TimeSpan.FromSeconds(0.8f)) { MinOpacity = 0.7f });

            BossEntity.AddChild(lightBlinkContainer);

            // Four copies of one quarter sprite, rotated by 0, 90, 180 and 270 degrees around
            // their Origin (1,1) corner, meet at the container's origin and make up the full
            // shine.
            for (var i = 0; i < 4; ++i)
            {
                var lightImage = new Entity("Quarter_" + i)
                    .AddComponent(new Transform2D { Origin = new Vector2(1), LocalRotation = i * MathHelper.PiOver2, LocalDrawOrder = 0.00005f })
                    .AddComponent(new SpriteAtlasEnum(Atlas.Gradients.bg_lu_shine_cuarto))
                    .AddComponent(new SpriteAtlasRenderer(scissorType, AddressMode.PointClamp));

                lightBlinkContainer.AddChild(lightImage);
            }

            // The panel starts at bossPannelInit, the same X that CreateShowTask returns it to,
            // and its nine-patch is stretched to 531x136.
            this.BossLUEntity = new Entity()
                .AddComponent(new Transform2D { LocalPosition = bossPannelInit, LocalDrawOrder = 0.00004f, Rectangle = new RectangleF(0, 0, 531, 136) })
                .AddComponent(new NinePatch(NinePatchs.InGame.bg_levelup_banner, scissorType))
                .AddComponent(new NinePatchRenderer())
                .AddComponent(new AnimationUI())
                .AddComponent(new MovementBehavior());

            this.bossNameTB = ControlsFactory.CreateArcadepixTB(40, 30, scissorType, 1.1f, -0.000001f, true);
            // Name texts stay empty until the first show task fills them.
            this.bossNameTB.Text = string.Empty;

            this.hasActivatedTB = ControlsFactory.CreateArcadepixTB(40, 34, scissorType, 0.9f, -0.000001f, true);
            this.hasActivatedTB.Text = string.Empty;

            var lveupTB = ControlsFactory.CreateArcadepixTB(70, 55, scissorType, 2.0f, -0.000001f, false);
            lveupTB.Text = "LEVEL UP!!";

            this.BossLUEntity.AddChild(this.bossNameTB.Entity);
            this.BossLUEntity.AddChild(this.hasActivatedTB.Entity);
            this.BossLUEntity.AddChild(lveupTB.Entity);

            this.BossEntity.AddChild(this.BossLUEntity);
        }

        /// <summary>
        /// Reads the boss entity's current LocalX both as the base of its slide and as its return
        /// target, so this should be called while the banner is at rest; called mid-animation, both
        /// targets shift. layerType is used only the first time a boss is shown, when the renderer
        /// is created.
        /// </summary>
        public ITask CreateShowTask(Boss boss, Type layerType)
        {
            // Estas dos entidades siempre son hijas de la entidad que contiene al boss.
            var movementBehavior = this.BossLUEntity.FindComponent<MovementBehavior>();
            var bossLuTransformBehavior = this.BossLUEntity.FindComponent<Transform2D>();

            var updateBossTextureTask = TaskFactory.CreateActionTask(this.entity.Scene, () =>
            {
                // The sting plays on every show, even for a repeated boss.
                audioService.PlayWithMusicFade(Audio.SfxSting.sting_levelup);

                // Same boss as last time: texts and sprite are already in place, so only the sting
                // plays.
                if (this.Boss != boss)
                {
                    var bossName = boss.Name.Trim().ToUpperInvariant();

                    this.bossNameTB.Text = bossName;
                    // The spaces push "HAS ACTIVATED" past the name drawn just above it: a
                    // six-letter name gives (int)(6 * 1.45) = 8 spaces, plus the one in the
                    // literal.
                    this.hasActivatedTB.Text = new string(' ', (int)(bossName.Length * 1.45f)) + " HAS ACTIVATED";

                    var bossCharacterAsset = cardAssetService.GetBossCharacterHRAsset(boss);
                    this.BossEntity.RemoveComponent<SpriteAtlas>();
                    this.BossEntity.AddComponent(new SpriteAtlasInfo(bossCharacterAsset));
                    // The first boss needs a renderer; later bosses reuse it, and
                    // RefreshDependencies makes it pick up the new atlas component.
                    if (this.Boss == null)
                    {
                        this.BossEntity.AddComponent(new SpriteAtlasRenderer(layerType, AddressMode.LinearClamp));
                    }
                    else
                    {
                        this.BossEntity.RefreshDependencies();
                    }

                    this.Boss = boss;
                } 
            });

            // After the update step, the boss entity slides left by X_DISPLACEMENT over 0.5 s,
            // easing out.
            var nextTask = TaskFactory.ContinueWith(
                updateBossTextureTask,
                this.movementBehavior.CreateXMovementTask(this.transform2D.LocalX - X_DISPLACEMENT, TimeSpan.FromSeconds(0.5), true, new CubicEase() { EasingMode = EasingMode.EaseOut }));

            // The panel slide to bossPannelEnd.X over 0.6 s is joined in parallel with the steps
            // so far, WaitAll holds until both finish, and TaskFactory.Delay adds the one-second
            // hold.
            nextTask = TaskFactory.Delay(
                    TaskFactory.AndParallely(nextTask,
                        movementBehavior.CreateXMovementTask(this.bossPannelEnd.X, TimeSpan.FromSeconds(0.6), true, new CubicEase() { EasingMode = EasingMode.EaseOut })
                    ).WaitAll(), 
                TimeSpan.FromSeconds(1.0f));

            // The boss entity then eases back to the LocalX read when this method ran.
            nextTask = TaskFactory.ContinueWith(
                nextTask,
                this.movementBehavior.CreateXMovementTask(this.transform2D.LocalX, TimeSpan.FromSeconds(0.5), true, new CubicEase() { EasingMode = EasingMode.EaseIn }));

            // The panel's return to bossPannelInit.X is joined in parallel, and the returned task
            // completes only when both branches have.
            return TaskFactory.AndParallely(
                nextTask,
                movementBehavior.CreateXMovementTask(this.bossPannelInit.X, TimeSpan.FromSeconds(0.33), true, new CubicEase() { EasingMode = EasingMode.EaseIn }))
                .WaitAll();
        }
    }
}
