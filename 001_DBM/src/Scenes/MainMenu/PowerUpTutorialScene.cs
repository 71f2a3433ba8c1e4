/*
 * Modal tutorial that walks through three full-screen images while an animated hand points at a
 * spot for each step. Hand positions are computed in the constructor from the virtual screen size,
 * and images are loaded from content files in CreateScene. A tap anywhere or navigating back calls
 * GoToNextStep, which swaps the image and moves the hand. After the last image it marks the
 * tutorial as shown in GameStats, saves to disk and pops the modal.
 */
using System;
using System.IO;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using DBM.Common.Layers;
using static DBM.Resources.Atlas;
using DBM.Scenes.GamePlay;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using DBM.Resources;

namespace DBM.Scenes.MainMenu
{
	public class PowerUpTutorialScene : ModalScene
	{
		private Entity tapEntity;
		private Entity image;
		/// <summary>
		/// Images, hand positions and steps share one index, so all three arrays must keep the same
		/// length of 3.
		/// </summary>
		private Texture2D[] images;
		private Vector2[] handPositions;
		private int currentStep;
		private Sprite tutorialStepSprite;
		private Transform2D handTransform;
		private Entity hand;
		private JumpingBehavior handShakeBehavior;

        public PowerUpTutorialScene()
	    {
            // The scene underneath is paused while the tutorial is open.
            this.PauseBaseScene = true;
            this.images = new Texture2D[3];
            this.handPositions = new Vector2[3];
            // Positions depend only on the virtual size, so they are ready before CreateScene
            // places the hand at step 0.
            this.CreateHandPositions();
        }

        protected override void CreateScene()
		{
			base.CreateScene();

            // Only depth is cleared, so the paused scene below remains visible behind the
            // tutorial.
            this.ClearFlags = WaveEngine.Common.Graphics.ClearFlags.Depth;

            this.currentStep = 0;

            this.tapEntity = new Entity()
                .AddComponent(new Transform2D() { Origin = Vector2.One / 2.0f, Position = new Vector2(WaveServices.ViewportManager.VirtualWidth / 2.0f, WaveServices.ViewportManager.VirtualHeight / 2.0f) })
                .AddComponent(new RectangleCollider2D() { Size = new Vector2(WaveServices.ViewportManager.ScreenWidth, WaveServices.ViewportManager.ScreenHeight) })
                .AddComponent(new TouchGestures { TouchOrder = 0, });

			this.EntityManager.Add(this.tapEntity);

			this.tapEntity.FindComponent<TouchGestures>().TouchTap +=
				(s, e) => this.GoToNextStep();

			this.LoadTutorialImages();
            // Step 0 shows the first image; the sprite is kept so later steps can swap its
            // texture.
            this.tutorialStepSprite = new Sprite(this.images[this.currentStep]);

			this.image = new Entity()
				.AddComponent(new WaveEngine.Framework.Graphics.Transform2D() { Origin = WaveEngine.Common.Math.Vector2.One / 2.0f })
				.AddComponent(this.tutorialStepSprite)
				.AddComponent(new SpriteRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp));


			// As a child of the centered tap entity the image sits at the screen center.
			this.tapEntity.AddChild(this.image);

            this.hand = this.CreateTutorialHand();
            this.EntityManager.Add(this.hand);
        }

        /// <summary>
        /// The back action advances one step instead of closing, so the tutorial cannot be skipped
        /// in one go.
        /// </summary>
        public override void NavigatedBack()
		{
			this.GoToNextStep();
		}

		/// <summary>
		/// Counter goes 1 and 2 for the remaining images; the third advance reaches 3, equal to the
		/// array length, and ends the tutorial.
		/// </summary>
		private void GoToNextStep()
		{
			this.currentStep++;
			if (this.currentStep < this.images.Length)
			{
            this.tutorialStepSprite.Texture = this.images[this.currentStep];
                this.handTransform.Position = this.handPositions[this.currentStep];
                this.handTransform.Rotation = this.currentStep == 0 ? 0 : -(float)Math.PI / 2;
                // Shaking is horizontal only on step 0; UpdateInitialPosition is called after the
                // move so the behaviour picks up the new position.
                this.handShakeBehavior.HorizonantalShake = this.currentStep == 0;
                this.handShakeBehavior.UpdateInitialPosition();
			}
			else 
			{
                // Setting TPUTutorialShown and saving before the pop records that this tutorial
                // has been seen.
                DBMGameProject.Storage.GameStats gameStats = WaveEngine.Components.Catalog.GetItem<DBMGameProject.Storage.GameStats>();
                gameStats.TPUTutorialShown = true;
                gameStats.SaveToDisk();

				WaveServices.ScreenContextManager.Pop();
            }
		}

		private void LoadTutorialImages()
		{
            this.images[0] = this.LoadTutorialImage("Content/Assets/TutorialTPU/pup_tutorial_01.bin");
            this.images[1] = this.LoadTutorialImage("Content/Assets/TutorialTPU/pup_tutorial_02.bin");
            this.images[2] = this.LoadTutorialImage("Content/Assets/TutorialTPU/pup_tutorial_03.bin");
		}

		private Texture2D LoadTutorialImage(string path) 
		{
			Texture2D image = null;
			// The stream is disposed when the using block ends, after the texture has been created
			// from it.
			using (Stream stream = WaveServices.Storage.OpenContentFile(path))
			{
				image = Texture2D.FromFile(WaveServices.GraphicsDevice, stream);
			}

			return image;
		}

        private void CreateHandPositions()
        { 
            // Virtual sizes               
            var virtualWidth = WaveServices.ViewportManager.VirtualWidth;
            var virtualHeight = WaveServices.ViewportManager.VirtualHeight;
            var virtualSizes = new Vector2(virtualWidth, virtualHeight);
        
            // First step
            this.handPositions[0] = new Vector2(virtualSizes.X * 0.55f, virtualSizes.Y * 0.725f);
            // Second step
            this.handPositions[1] = new Vector2(virtualSizes.X * 0.5f, virtualSizes.Y * 0.83f);
            // Third step
            this.handPositions[2] = new Vector2(virtualSizes.X * 0.50f, virtualSizes.Y * 0.8f);
        }

        private Entity CreateTutorialHand()
        {
            // Kept in a field so GoToNextStep can move the hand; the negative local draw order
            // puts it in front of the tutorial image.
            this.handTransform = new Transform2D() { 
                Origin = WaveEngine.Common.Math.Vector2.One / 2.0f,
                LocalDrawOrder = -10,
                Position = this.handPositions[0],
            };

            this.handShakeBehavior = new JumpingBehavior()
            {
                AmplitudeDecrement = 0,
                VelocityFactor = 0.12f,
            };
            
            var hand = new Entity()
                .AddComponent(this.handTransform)
                .AddComponent(new SpriteAtlasEnum(TutorialGUI.hand))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.LinearClamp))
                .AddComponent(this.handShakeBehavior);

            // The effect starts as soon as the hand is created, before it is added to the scene.
            hand.FindComponent<JumpingBehavior>().DoEffect();

            return hand;
        }
	}
}
