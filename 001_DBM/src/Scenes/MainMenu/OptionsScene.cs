/*
 * Builds the options menu: four gold labeled buttons stacked down the screen center, each pushing
 * a scene, except credits, which opens a modal over this one. The logo and the buttons live under
 * one container entity, while the background, back button and torches go straight into the entity
 * manager and are not part of the show and hide animations. Opening credits hides the buttons and
 * logo through ShowButtons(false) and locks touch. When the context manager later deactivates a
 * scene while this scene is current, the handler restores touch, clears pressed states and shows
 * everything again. Resume swaps in a fresh logo and keeps fadeLogo pointing at it.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.MainMenu;
using DBM.Services;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Transitions;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Framework.Animation;


namespace DBM.Scenes.MainMenu
{
    using static DBM.Resources.Atlas;

    public class OptionsScene : DBM.Common.DBMMenuBaseScene
    {
        private ButtonWithLabelEntity tutorial;
        private ButtonWithLabelEntity settings;
        private ButtonWithLabelEntity cardGallery;
        private ButtonWithLabelEntity creditsButton;
        /// <summary>
        /// Fade component of the logo currently shown; ShowButtons fades the logo through this
        /// field, so it must be replaced whenever the logo is.
        /// </summary>
        private FadeBehavior fadeLogo;

        protected override void CreateScene()
        {
            base.CreateScene();

           
            // Parent for the logo and the four buttons, carrying its own half-second FadeBehavior.
            var sceneContainer = new Entity()
          .AddComponent(new Transform2D()
          {
              Rectangle = new RectangleF(0, 0, WaveServices.ViewportManager.VirtualWidth, WaveServices.ViewportManager.VirtualWidth)
          }).AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)));
            this.EntityManager.Add(sceneContainer);

         
            Entity background = ControlsFactory.CreateBackground(Sprites.Common.menu_bg, 0f, 0f);
            this.EntityManager.Add(background);

            this.smallLogo = ControlsFactory.CreateLogo(false);
            sceneContainer.AddChild(this.smallLogo);

            this.fadeLogo = new FadeBehavior(TimeSpan.FromSeconds(0.5f));
            this.smallLogo.AddComponent(this.fadeLogo);

            ButtonBaseEntity backButton = ControlsFactory.CreateBackButton(80f, 70f);
            this.EntityManager.Add(backButton);

          

            Entity torchLeft = ControlsFactory.CreateTorch(true);
            this.EntityManager.Add(torchLeft);

            Entity torchRight = ControlsFactory.CreateTorch(false);
            this.EntityManager.Add(torchRight);

            // Buttons share one horizontal center and step down by 15% of the virtual height from
            // a start at 33%; positionOffset is post-incremented, so the first button uses step 0.
            // With a 720 virtual height that gives y = 237.6, 345.6, 453.6 and 561.6 for tutorial,
            // settings, gallery and credits.
            var centerH = WaveServices.ViewportManager.VirtualWidth * 0.5f;
            var offsetFromLogo = WaveServices.ViewportManager.VirtualHeight * .15f;

            var yOrigin = WaveServices.ViewportManager.VirtualHeight * .33f;

            int positionOffset = 0;
            var tutorialYPos = yOrigin + offsetFromLogo * positionOffset++;

            // All four buttons share the options sprites, gold label color and the same scale and
            // depth arguments; only position, label and tap action differ.
            this.tutorial = new ButtonWithLabelEntity(new Vector2(centerH, tutorialYPos), CustomLayers.BackAlphaLayer, Atlas.Common.options_bt, Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f, -0.01f, 0.3f) { Label = "TUTORIAL" };
            this.tutorial.ButtonTap += (o, e) =>
            {
                var tutorialsScreenContext = new ScreenContext(new TutorialSelectionScene());
                WaveServices.ScreenContextManager.Push(tutorialsScreenContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
            };
            sceneContainer.AddChild(this.tutorial.Entity);

            var settingsYPos = yOrigin + offsetFromLogo * positionOffset++;
            this.settings = new ButtonWithLabelEntity(new Vector2(centerH, settingsYPos), CustomLayers.BackAlphaLayer, Atlas.Common.options_bt, Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f, -0.01f, 0.3f) { Label = "SETTINGS" };
            this.settings.ButtonTap += (o, e) =>
            {
                var settingsScreenContext = new ScreenContext("SettingsScene", new SettingsScene(false) { NoBlackPannel = true });
                WaveServices.ScreenContextManager.Push(settingsScreenContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
            };
            sceneContainer.AddChild(this.settings.Entity);

            var cardGalleryYPos = yOrigin + offsetFromLogo * positionOffset++;
            this.cardGallery = new ButtonWithLabelEntity(new Vector2(centerH, cardGalleryYPos), CustomLayers.BackAlphaLayer, Atlas.Common.options_bt, Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f, -0.01f, 0.3f) { Label = "CARD GALLERY" };
            this.cardGallery.ButtonTap += (o, e) =>
            {
                // Change screen context to card gallery
                var galleryScreenContext = new ScreenContext("GaleryScene", new GalleryScene(false));
                WaveServices.ScreenContextManager.Push(galleryScreenContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
            };
            sceneContainer.AddChild(this.cardGallery.Entity);

            var creditsYPos = yOrigin + offsetFromLogo * positionOffset++;
            this.creditsButton = new ButtonWithLabelEntity(new Vector2(centerH, creditsYPos), CustomLayers.BackAlphaLayer, Atlas.Common.options_bt, Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f, -0.01f, 0.3f) { Label = "CREDITS" };
            this.creditsButton.ButtonTap += (o, e) =>
            {
                var contextManager = WaveServices.ScreenContextManager;
                var modalSceneManager = WaveServices.GetService<ModalSceneService>();
             
                // Buttons and logo start fading out before touch is locked and the modal is shown.
                ShowButtons(false);
               
                // To avoid all interactions
                contextManager.CurrentContext.Behavior = ScreenContextBehaviors.StaticTouch;

                // Call to the method ShowModalScene of our service ModalSceneService
                modalSceneManager.ShowModalScene(new CreditsScene(),
                    false); // Whether to pause the underlying scene (avoiding user interactions and draw/update methods)
               
            };
            sceneContainer.AddChild(this.creditsButton.Entity);


            WaveServices.ScreenContextManager.OnDesactivatingScene += this.ScreenContextManager_OnDesactivatingScene;
        }

        /// <summary>
        /// Runs for every scene deactivation in the app, so it first checks that the current
        /// context holds this very OptionsScene instance. It undoes what the credits tap set up:
        /// touch goes back to NoTouch, all four buttons are unpressed, and the logo and buttons are
        /// shown again.
        /// </summary>
        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            // If current screen is attempting to change to a different screen
            ScreenContext current = WaveServices.ScreenContextManager.CurrentContext;
            OptionsScene thisScene = current.FindScene<OptionsScene>();
            if (current != null && thisScene == this)
            {
                // To return to normal status
                current.Behavior = ScreenContextBehaviors.NoTouch;
                this.tutorial.IsPressed = false;
                this.settings.IsPressed = false;
                this.cardGallery.IsPressed = false;
                this.creditsButton.IsPressed = false;

                this.ShowButtons(true);
            }
        }

        private Entity smallLogo;

        public override void Resume()
        {
            base.Resume();

            // The replacement logo goes back into the parent the old one had, which is the scene
            // container, and the old logo is removed by its name.
            Entity logoContainer = this.smallLogo.Parent;
            logoContainer.RemoveChild(this.smallLogo.Name);
            this.smallLogo = ControlsFactory.CreateLogo(false);
            // A new FadeBehavior is made for the new logo and stored in fadeLogo, so later
            // ShowButtons calls fade the visible logo and not the removed one.
            this.fadeLogo = new FadeBehavior(TimeSpan.FromSeconds(0.5f));
            this.smallLogo.AddComponent(this.fadeLogo);
            logoContainer.AddChild(this.smallLogo);

         
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unhooked here because the handler was hooked in CreateScene on the global context
            // manager.
            WaveServices.ScreenContextManager.OnDesactivatingScene -= this.ScreenContextManager_OnDesactivatingScene;
        }

        /// <summary>
        /// Builds, without running, the task that shows or hides one button. Showing waits delay
        /// seconds, then fades the button in and slides it to the horizontal center over 0.2 s with
        /// a back-ease overshoot at the end. Hiding does not use the delay: it fades the button out
        /// and slides it to 50 units left of center, with the ease applied at the start.
        /// </summary>
        public ITask ShowButton(ButtonWithLabelEntity button, bool show, float delay)
        {
            float centerW = WaveServices.ViewportManager.VirtualWidth / 2;

            var wait = TaskFactory.CreateWaitTask(this, TimeSpan.FromSeconds(delay));

            if (show)
            {
                return TaskFactory.ContinueWith(wait, button.FadeBehavior.CreateFadeInTask(),
                       button.MovementBehavior.CreateXMovementTask(centerW, TimeSpan.FromSeconds(0.2f), backEvaluator: new BackEase {  EasingMode = EasingMode.EaseOut, Amplitude = 0.5f })).WaitAll();
            }
            else
            {
                return TaskFactory.ContinueWith(button.FadeBehavior.CreateFadeOutTask(), button.MovementBehavior.CreateXMovementTask(centerW - 50, TimeSpan.FromSeconds(0.2f), backEvaluator: new BackEase { EasingMode = EasingMode.EaseIn, Amplitude = 0.5f }));
            }
        }

        /// <summary>
        /// Runs the logo fade and the four button tasks in parallel. When appearing, delays of 0,
        /// 0.1, 0.2 and 0.3 s make the buttons cascade from tutorial down to credits; when hiding,
        /// all start at once.
        /// </summary>
        void ShowButtons(bool appear)
        {
            TaskFactory.CreateParallelTasks(this, 
               appear? fadeLogo.CreateFadeInTask(): fadeLogo.CreateFadeOutTask(),
                ShowButton(this.tutorial, appear, 0),
               ShowButton(this.settings, appear, appear ? 0.1f : 0f),
               ShowButton(this.cardGallery, appear, appear ? 0.2f : 0f),
               ShowButton(this.creditsButton, appear, appear ? 0.3f : 0f))
               .WaitAll().Run();
        }
    }
}
