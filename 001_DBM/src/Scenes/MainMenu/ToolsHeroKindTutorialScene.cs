/*
 * Runs a four-step modal tutorial over the current scene. A tap entity covering the whole screen,
 * or the back gesture, moves to the next step. Each step swaps the texture of one shared sprite
 * and moves two animated hands. The hand positions and visibility come from parallel arrays
 * indexed by currentStep. After the last image, the scene marks the tutorial as shown in
 * GameStats, saves to disk and pops its screen context. The images array and the four hand arrays
 * must keep the same length.
 */
using System.IO;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Transitions;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using DBM.Common;
using DBM.Common.Layers;
using DBMGameProject.Storage;
using DBM.Resources;
using DBM.Scenes.GamePlay;

namespace DBM.Scenes.MainMenu
{
    public class ToolsHeroKindTutorialScene : ModalScene
    {
        private Entity tapEntity;

        private Entity image;        

        private Texture2D[] images;
        private Vector2[] handPositions;
        private Vector2[] secondHandPositions;
        private bool[] handVisibility;
        private bool[] secondHandVisibility;

        private int currentStep;
        private Sprite tutorialStepSprite;

        private Entity hand;

        private Entity secondHand;

        /// <summary>
        /// Looks up the component on every access; it needs hand to exist, so it is valid only
        /// after CreateScene.
        /// </summary>
        private Transform2D handTransform { get { return hand.FindComponent<Transform2D>(); } }
        private Transform2D secondHandTransform { get { return this.secondHand.FindComponent<Transform2D>(); } }

        public ToolsHeroKindTutorialScene()
        {
            this.PauseBaseScene = true;
            // Must run before CreateScene, because CreateTutorialHand and the step 0 setup read
            // handPositions[0] and the visibility arrays.
            this.CreateHandPositions();            
        }

        #region Scene Management

        protected override void CreateScene()
        {
            base.CreateScene();

            // Clears only depth so the scene underneath stays visible behind the tutorial.
            this.ClearFlags = ClearFlags.Depth;

            // The step is reset here, so the first image and hand layout are always those of step
            // 0.
            this.currentStep = 0;            

            // TouchEntity                            
            this.tapEntity = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.One / 2.0f,
                    Position = new Vector2(WaveServices.ViewportManager.VirtualWidth / 2.0f, WaveServices.ViewportManager.VirtualHeight / 2.0f)
                })
                .AddComponent(new RectangleCollider2D()
                {
                    Size = new Vector2(
                            WaveServices.ViewportManager.ScreenWidth,
                            WaveServices.ViewportManager.ScreenHeight)
                })
                .AddComponent(new TouchGestures()
                {
                    TouchOrder = 0
                });

            // The collider is sized from the screen size and centred on the virtual centre.
            // TouchOrder 0 sets its place in touch ordering, and any tap on it moves to the next
            // step.
            this.EntityManager.Add(this.tapEntity);
            this.tapEntity.FindComponent<TouchGestures>().TouchTap += (s, e) =>
            {
                this.GoToNextStep();
            };

            this.LoadTutorialImages();
            // One Sprite is kept for every step, and later steps only replace its Texture.
            this.tutorialStepSprite = new Sprite(images[this.currentStep]);

            // Image          
            this.image = new Entity()
                .AddComponent(new Transform2D() { Origin = Vector2.One / 2.0f })                                    
                .AddComponent(this.tutorialStepSprite)
                .AddComponent(new SpriteRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointSamplerLinearMipPoint));
            // As a child of the tap entity, the image is placed through the parent's transform at
            // the virtual centre, with its origin at its middle.
            this.tapEntity.AddChild(this.image);

            this.hand = this.CreateTutorialHand();
            this.handTransform.Position = this.handPositions[this.currentStep];
            // Both hands are hidden at step 0 because both visibility arrays start with false.
            this.hand.IsVisible = this.handVisibility[this.currentStep];
            this.EntityManager.Add(this.hand);

            this.secondHand = this.CreateTutorialHand();
            this.secondHandTransform.Position = this.secondHandPositions[this.currentStep];
            this.secondHand.IsVisible = this.secondHandVisibility[this.currentStep];
            this.EntityManager.Add(this.secondHand);

        }

        protected override void Start()
        {
            base.Start();
        }

        public override void NavigatedBack()
        {
            this.GoToNextStep();
        }

        /// <summary>
        /// Each call moves one step. For steps 1 to 3 it updates the image and the hands. At step 1
        /// both hands show, at 55% across and at 41% and 68% down. At step 3 only the first hand
        /// shows, at (49%, 61%). At step 4, which equals images.Length, the tutorial ends.
        /// </summary>
        private void GoToNextStep()
        {
            this.currentStep++;

            // Rebuilds the position arrays from the current viewport size before they are indexed.
            this.CreateHandPositions();

            if (this.currentStep < images.Length)
            {
                this.tutorialStepSprite.Texture = images[this.currentStep];                
                this.hand.IsVisible = this.handVisibility[this.currentStep];
                this.secondHand.IsVisible = this.secondHandVisibility[this.currentStep];

                this.handTransform.Position = this.handPositions[this.currentStep];
                this.secondHandTransform.Position = this.secondHandPositions[this.currentStep];

                // Called after each move so each hand's JumpingBehavior takes the new position as
                // its starting point.
                this.hand.FindComponent<JumpingBehavior>().UpdateInitialPosition();
                this.secondHand.FindComponent<JumpingBehavior>().UpdateInitialPosition();
            }
            else
            {
                // The shown flag is set and written to disk before the pop, so the tutorial is
                // marked done as soon as it is left.
                var stats = Catalog.GetItem<GameStats>();
                stats.THKTutorialShown = true;
                stats.SaveToDisk();

                WaveServices.ScreenContextManager.Pop(true);
            }
        }

        private void LoadTutorialImages()
        {
            // The number of images sets the number of steps, since GoToNextStep compares against
            // images.Length.
            images = new Texture2D[4];

            images[0] = LoadTutorialImage("Content/Assets/TutorialTHK/tohk_tutorial_01.bin");
            images[1] = LoadTutorialImage("Content/Assets/TutorialTHK/tohk_tutorial_02.bin");
            images[2] = LoadTutorialImage("Content/Assets/TutorialTHK/tohk_tutorial_03.bin");
            images[3] = LoadTutorialImage("Content/Assets/TutorialTHK/tohk_tutorial_04.bin");
        }

        private Texture2D LoadTutorialImage(string path)
        {
            Texture2D tutorialImage;
            // The stream is disposed when the using block ends, after the texture has been read
            // from it.
            using (Stream stream = WaveServices.Storage.OpenContentFile(path))
            {
            tutorialImage = Texture2D.FromFile(WaveServices.GraphicsDevice, stream);
            }

            return tutorialImage;
        }
        #endregion

        private void CreateHandPositions()
        {
            var viewportSize = new Vector2(
                WaveServices.ViewportManager.VirtualWidth,
                WaveServices.ViewportManager.VirtualHeight);

            this.handPositions = new Vector2[4];
            // Visibility and position share the step index. Steps 0 and 2 hide the first hand, and
            // its (0, 0) positions are only placeholders for hidden steps.
            this.handVisibility = new bool[] { false, true, false, true };
            this.handPositions[0] = new Vector2(0,0);
            this.handPositions[1] = new Vector2(
                viewportSize.X * 0.55f,
                viewportSize.Y * 0.41f);
            this.handPositions[2] = new Vector2(0, 0);
            this.handPositions[3] = new Vector2(
                viewportSize.X * 0.49f,
                viewportSize.Y * 0.61f);

            this.secondHandPositions = new Vector2[4];
            // The second hand shows only at step 1.
            this.secondHandVisibility = new bool[] { false, true, false, false };

            this.secondHandPositions[0] = new Vector2(0, 0);
            this.secondHandPositions[1] = new Vector2(
                viewportSize.X * 0.55f,
                viewportSize.Y * 0.68f);
            this.secondHandPositions[2] = new Vector2(0, 0);
            this.secondHandPositions[3] = new Vector2(0, 0);
        }

        private Entity CreateTutorialHand()
        {
            // Both hands start at handPositions[0], drawn at two thirds scale and at local draw
            // order -10.
            Transform2D tutorialHandTransform = new Transform2D()
            {
                Origin = Vector2.One / 2.0f,
                LocalDrawOrder = -10f,
                Position = this.handPositions[0],
                Scale = Vector2.One*2.0f/3.0f,
            };

            JumpingBehavior jumpingBehavior = new JumpingBehavior();
            jumpingBehavior.AmplitudeDecrement = 0;
            jumpingBehavior.VelocityFactor = 0.12f;

            Entity tutorialHand = new Entity()
                .AddComponent(tutorialHandTransform)
                .AddComponent(new SpriteAtlasEnum(Atlas.TutorialGUI.hand))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointSamplerLinearMipPoint))
                .AddComponent(jumpingBehavior);

            // The jump starts as soon as the hand is created, before the hand is added or made
            // visible.
            tutorialHand.FindComponent<JumpingBehavior>().DoEffect();
            return tutorialHand;
        }
    }
}
