/*
 * Shows a modal announcing an expansion while a purchase sound plays: a title and a message slide
 * in from the left, and the expansion's image with a particle effect slides in from the right. The
 * constructor stores the texts, the expansion, whether buying is offered and an optional exit
 * callback. CreateScene places the entities off screen, and Start runs the one-second slide-ins
 * and turns the particles on. Without buying there is a single OK button; with buying there is a
 * back button plus a BUY NOW button that leaves for the in-app purchase scene. OK, back and system
 * back all end in DoExit.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Particles;
using WaveEngine.Components.Transitions;
using WaveEngine.Components.UI;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Resources;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Materials;
namespace DBM.Scenes.MainMenu
{
    using DBM.Scenes.GamePlay;
    using WaveEngine.Common.Graphics;

    public class UnlockScene : ModalScene
    {   
        private Expansions expansionUnlock;
        private string title;
        private string message;
        /// <summary>
        /// When set, DoExit hands the scene to this callback instead of closing it, so the caller
        /// decides how it goes away.
        /// </summary>
        private Action<UnlockScene> exitAction;
        private bool allowToBuy;
        private MovementBehavior titleMove;
        private MovementBehavior messageMove;
        private MovementBehavior imageMove;
        private ParticleSystem2D imageParitcles;

        public UnlockScene(string title, string message, Expansions expansionUnlock, bool allowToBuy, Action<UnlockScene> exitAction = null)
        {
            this.title = title;
            this.message = message;
            this.expansionUnlock = expansionUnlock;
            this.exitAction = exitAction;
            this.allowToBuy = allowToBuy;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // Only depth and stencil are cleared, so the color already drawn beneath this modal
            // stays visible around its elements.
            this.ClearFlags = ClearFlags.DepthAndStencil;
            // The title starts at x = -300, off the left edge, and Start slides it to x = 630.
            LabelAndBackground titleEntity = new LabelAndBackground(new Vector2(-300f, 440f), CustomLayers.BackAlphaLayer, Gradients.bg_txt, 2.0f, -0.01f) { Label = CustomColors.GetRTFColorString(this.title, CustomColors.GoldColor) };
            this.EntityManager.Add(titleEntity);

            this.titleMove = new MovementBehavior();

            this.messageMove = new MovementBehavior();
            this.imageMove = new MovementBehavior();

            titleEntity.Entity.AddComponent(new AnimationUI())
                .AddComponent(this.titleMove);


            // The message starts further left at x = -600 and has no background sprite; it is
            // wrapped to 500 units, centered, with rich text enabled so markup in the message is
            // rendered.
            LabelAndBackground labelMessage = new LabelAndBackground(new Vector2(-600f, 500f), CustomLayers.BackAlphaLayer, null, 1.1f, -0.01f) { Label = this.message };
            labelMessage.TextDrawableBlock.TextWrapping = true;
            labelMessage.TextDrawableBlock.RichTextEnabled = true;
            labelMessage.TextDrawableBlock.TextAlignment = WaveEngine.Components.UI.TextAlignment.Center;
            labelMessage.TextDrawableBlock.LineSpacing = 6f;
            labelMessage.TextDrawableBlock.Width = 500f;

            this.EntityManager.Add(labelMessage);


            labelMessage.Entity.AddComponent(new AnimationUI())
               .AddComponent(this.messageMove);


            // The image starts at x = 2000, off the right side, is centered on its origin and is
            // drawn from the expansion value handed to SpriteAtlasEnum.
            Entity image = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    Position = new Vector2(2000f, 490f), 
                    DrawOrder = -2f
                })
                .AddComponent(new SpriteAtlasEnum(this.expansionUnlock))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp))
                 .AddComponent(new AnimationUI())
                .AddComponent(this.imageMove);

            this.EntityManager.Add(image);


            // Start turns emission on and Dispose turns it off.
            this.imageParitcles = ParticlesFactory.CreateBackParticles(Vector3.Zero);

            string texture = ResourceManager.GetResourcePath(Sprites.Common.particle_01);
            Entity particles2D = new Entity("Particles")
               .AddComponent(new Transform2D() { LocalDrawOrder = 1.5E-04f })
               .AddComponent(this.imageParitcles);
            // AddComponent returns the entity, so particlesBehavior and particles3D are the same
            // entity as particles2D. It is built up with a size behavior at 0.6 scale, a material
            // using the particle texture with lighting off, and a 2D particle renderer.
            var particlesBehavior = particles2D.AddComponent(new ParticlesParentSizeBehavior() { Scale = new Vector2(0.6f) });

            var mat = new StandardMaterial() { LayerType = CustomLayers.BackAlphaLayer, DiffusePath = texture, LightingEnabled = false };
            Entity particles3D = particlesBehavior
               .AddComponent(new MaterialsMap(mat))
               .AddComponent(new ParticleSystemRenderer2D());

            // As a child of the image, the particles travel with it while it slides in.
            image.AddChild(particles3D);

            // Without buying only an OK button exists; with buying, a back button and a BUY NOW
            // button at the screen center, 56% down, take its place. OK and back share one
            // handler.
            if (!this.allowToBuy)
            {
                ButtonBaseEntity okButton = ControlsFactory.CreateOkButton(200f, 120f);
                this.EntityManager.Add(okButton);
                okButton.ButtonTap += this.OkOrBackButton_ButtonTap;
            }
            else
            {
                ButtonBaseEntity backButton = ControlsFactory.CreateEmptyBackButton(80f, 70f, -0.1f);
                backButton.ButtonTap += this.OkOrBackButton_ButtonTap;
                this.EntityManager.Add(backButton);

                ButtonWithLabelEntity buyNowButton = new ButtonWithLabelEntity(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, WaveServices.ViewportManager.VirtualHeight * 0.56f), CustomLayers.BackAlphaLayer, InGameGUI.bt_apply_effects, InGameGUI.bt_apply_effects_pressed, scale: 1.5f) { Label = CustomColors.GetRTFColorString("BUY NOW!", CustomColors.White) };
               
                buyNowButton.ButtonTap += this.BuyButton_ButtonTap;
                this.EntityManager.Add(buyNowButton);
            }
        }

        private void OkOrBackButton_ButtonTap(object sender, System.EventArgs e)
        {
            this.DoExit();
        }

        private void BuyButton_ButtonTap(object sender, System.EventArgs e)
        {
            // The current context is popped before the purchase scene is pushed, so the purchase
            // scene takes its place instead of stacking above it.
            WaveServices.ScreenContextManager.Pop(true);

            var newScreenContext = new ScreenContext(new InAppPurchaseScene());
            WaveServices.ScreenContextManager.Push(newScreenContext);
        }

        protected override void Start()
        {
            base.Start();

            // One back-ease curve with a 0.3 amplitude drives all three one-second slides.
            var expoEase = new BackEase() { EasingMode = EasingMode.EaseInOut, Amplitude = 0.3f };

            this.titleMove.CreateXMovementTask(630f, TimeSpan.FromSeconds(1.0), backEvaluator: expoEase).Run();

            // The message stops at x = 800 when buying is offered and at x = 600 otherwise.
            if (this.allowToBuy)
            {
                this.messageMove.CreateXMovementTask(800f, TimeSpan.FromSeconds(1.0), backEvaluator: expoEase).Run();
            }
            else
            {
                this.messageMove.CreateXMovementTask(600f, TimeSpan.FromSeconds(1.0), backEvaluator: expoEase).Run();
            }

            this.imageMove.CreateXMovementTask(1070f, TimeSpan.FromSeconds(1.0), backEvaluator: expoEase).Run();

            this.imageParitcles.Emit = true;

            audioService.Play(Audio.Sfx.ui_purchase);
        }

        protected override void Dispose(bool disposing)
        {
            // Emission is stopped before the base dispose runs.
            this.imageParitcles.Emit = false;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared by the OK and back taps and by NavigatedBack, so every exit path respects
        /// exitAction.
        /// </summary>
        private void DoExit()
        {
            if (this.exitAction != null)
            {
                this.exitAction(this);
            }
            else
            {
                CloseScene();
            }
        }

        public override void NavigatedBack()
        {
            DoExit();
        }
    }
}
