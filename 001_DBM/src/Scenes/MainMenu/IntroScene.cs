/*
 * Shows the title screen while the main menu loads in the background, and moves on only once a tap
 * has landed and the menu scene is initialized. The tap handler and the loading task each set
 * their half of that condition and then call TryShowMainMenu, so whichever finishes second pushes
 * the menu with a black fade. Resume rebuilds the logo entity, and the back action pushes a quit
 * scene over this one.
 */
using System;
using System.Threading.Tasks;
using DBM.Common;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.MainMenu;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Components.Transitions;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu
{
    /// <summary>
    /// The second scene that start load the main game data and loading
    /// </summary>
    public class IntroScene : DBMBaseScene
    {
        /// <summary>
        /// Set by the first tap and never cleared; it is one half of the condition checked in
        /// TryShowMainMenu.
        /// </summary>
        bool isTapPressed;
        /// <summary>
        /// Assigned by the loading task, so it stays null until that task has run.
        /// </summary>
        private Scene nextScene;
        private Task loadingTask;
        private Entity logo;

        protected override void CreateScene()
        {
            base.CreateScene();

            this.BackgroundColor = Color.Black;

            // -============================================-
            // Create background and decorations
            // -============================================-

            CreateBackgroundAndDecorationForScene();

            // -============================================-
            // Create Main Entity to show
            // -============================================-
            CreateMainComponents();
        }

        private void StartGame_TouchPressed(object sender, EventArgs e)
        {
            this.isTapPressed = true;
            TryShowMainMenu();
        }

        protected override void Start()
        {
            base.Start();

            WaveServices.ScreenContextManager.CurrentContext.Behavior = ScreenContextBehaviors.DrawInBackground;

            // The menu scene is built and initialized here, away from the tap handler. The call to
            // TryShowMainMenu at the end covers a player who tapped before loading finished.
            this.loadingTask = WaveServices.TaskScheduler.CreateTask(() =>
            {
                this.nextScene = new MainMenuScene();
                this.nextScene.Initialize(WaveServices.GraphicsDevice);

                TryShowMainMenu();

            });

            //Main Theme
            audioService.Play(Audio.Music.music_main);
        }

        public override void Resume()
        {
            base.Resume();

            WaveServices.ScreenContextManager.CurrentContext.Behavior = ScreenContextBehaviors.DrawInBackground;
            // Replaces the logo stored in this.logo, which CreateBackgroundAndDecorationForScene
            // first sets, so Resume leaves one logo from this field rather than adding a second.
            EntityManager.Remove(this.logo);
            this.logo = ControlsFactory.CreateLogo(true);
            EntityManager.Add(this.logo);
        }

        /// <summary>
        /// Try show the main menu
        /// </summary>
        private void TryShowMainMenu()
        {
            // All three checks must pass. For example, a tap while nextScene is still null does
            // nothing, and the loading task's own call then does the push.
            if (this.isTapPressed && this.nextScene != null && this.nextScene.IsInitialized)
            {
                // Clears the draw-in-background behavior set in Start just before the menu is
                // pushed over this context; Resume sets it again.
                WaveServices.ScreenContextManager.CurrentContext.Behavior = ScreenContextBehaviors.None;
                var menuScreenContext = new ScreenContext("MainMenuScene", this.nextScene);
                WaveServices.ScreenContextManager.Push(menuScreenContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
            }
        }

        public override void NavigatedBack()
        {
            base.NavigatedBack();
            ScreenContext screenContext = new ScreenContext("QuitGameScene", new QuitGameScene(false));
            WaveServices.ScreenContextManager.Push(screenContext);
        }

        private void CreateMainComponents()
        {
            // Create Button to touch and move on
            var pressToStartEntity = new Entity()
                .AddComponent(new Transform2D() { Rectangle = new RectangleF(0, 0, WaveServices.ViewportManager.VirtualWidth, WaveServices.ViewportManager.VirtualHeight) })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures());

            // Press to start text
            var pressToStartText = ControlsFactory.CreateArcadepixTB(515, 620, CustomColors.PistachioColor, null, 2f);
            pressToStartText.Text = "TAP TO START";
            // Makes the prompt blink with a 0.3 second interval.
            pressToStartText.Entity.AddComponent(new BlinkBehavior(TimeSpan.FromSeconds(.3f)));
            pressToStartEntity.AddChild(pressToStartText.Entity);

            this.EntityManager.Add(pressToStartEntity);

            // Change Main Scene
            var gestures = pressToStartEntity.FindComponent<TouchGestures>();
            gestures.TouchPressed += this.StartGame_TouchPressed;
        }

        private void CreateBackgroundAndDecorationForScene()
        {
            // Background
            var entity = ControlsFactory.CreateBackground(Sprites.Common.intro_bg, 0, 0);
            this.EntityManager.Add(entity);

            // Logo
            this.logo = ControlsFactory.CreateLogo(true);
            this.EntityManager.Add(this.logo);

            // Left candle
            var candle1Entity = ControlsFactory.CreateCandle(380, 680);
            this.EntityManager.Add(candle1Entity);

            // Right candle
            var candle2Entity = ControlsFactory.CreateCandle(1050, 680);
            this.EntityManager.Add(candle2Entity);

            // The left eye of the monster
            var leftEye = new Entity()
                .AddComponent(new Transform2D()
                {
                    Origin = Vector2.Center,
                    X = 715,
                    Y = 760
                })
                .AddComponent(new SpriteAtlasEnum(Atlas.Gradients.monster_eyes))
                .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp))
                .AddComponent(new BlinkBehavior(TimeSpan.FromSeconds(5)));
            this.EntityManager.Add(leftEye);
        }
    }
}
