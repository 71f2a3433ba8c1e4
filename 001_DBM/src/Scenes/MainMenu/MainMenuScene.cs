/*
 * Builds the main menu: a background, a logo, a back button, two torches and four decorated
 * buttons. Each button tap pushes a new screen context onto the screen context manager with a
 * black color fade. A hidden touch strip near the bottom detects a two-finger long touch, hides
 * the four buttons, sets a flag and opens an unlock-code modal. A handler on the manager's
 * deactivating event clears the buttons' pressed state and, once that flag is set, slides the
 * buttons back in. Dispose removes that handler, and Resume rebuilds the logo.
 */
namespace DBM.Scenes.MainMenu
{
    using System;
    using DBM.Common;
    using DBM.Common.Entities;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Animation;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Physics2D;
    using WaveEngine.Framework.Services;
    using DBM.Scenes.GamePlay;
    using WaveEngine.Extensions.ITasks;
    using DBM.Scenes.MainMenu.Components;
    using DBM.Services.AppPurchase;
    using DBM.Services.Online;
    using DBMGameProject.Storage;
    using WaveEngine.Components;
    using WaveEngine.Components.Transitions;
    using WaveEngine.Common.Math;
    using WaveEngine.Common.Graphics;
    using Atlas = DBM.Resources.Atlas;
    using Sprites = DBM.Resources.Sprites;
    using DBM.Factories;
    using DBM.Scenes.MainMenu.Online;

    public class MainMenuScene : DBMMenuBaseScene
    {
        /// <summary>
        /// Kept as fields so ShowButtons and the deactivating handler can reach the buttons after
        /// CreateScene returns.
        /// </summary>
        private ButtonWithDecoratorEntity singlePlayerButton;
        private ButtonWithDecoratorEntity multiPlayerButton;
        private ButtonWithDecoratorEntity optionsButton;
        private ButtonWithDecoratorEntity storeButton;

        /// <summary>
        /// Held so UpdateMainLogo can remove the current logo entity before adding a fresh one.
        /// </summary>
        private Entity smallLogo;

        private InternetAccessChecker internetChecker;

        /// <summary>
        /// Set only by the long-touch handler and never cleared here, so once true, every
        /// qualifying deactivation event replays the show animation.
        /// </summary>
        private bool unlockEnable;

        /// <summary>
        /// X values where hidden buttons are parked after fading out: buttons passed with isLeft
        /// true (single player, options) go to 400, the others (multiplayer, store) go to 200.
        /// </summary>
        private Vector2 rightPosition = new Vector2(200, 0);
        private Vector2 leftPosition = new Vector2(400, 0);

        protected override void CreateScene()
        {
            base.CreateScene();

            // Fetched once here and used later by the multiplayer tap handler.
            this.internetChecker = WaveServices.GetService<InternetAccessChecker>();

            this.BackgroundColor = Color.Black;

            Entity backgroundEntity = ControlsFactory.CreateBackground(Sprites.Common.menu_bg, 0f, 0f);

            this.EntityManager.Add(backgroundEntity);

            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);

            // Back Button
            ButtonBaseEntity backButton = ControlsFactory.CreateEmptyBackButton (80, 70, -0.1f);
            // Goes through NavigatedBack, which pops this context with a fade.
            backButton.ButtonTap += (s, e) => this.NavigatedBack();
            this.EntityManager.Add(backButton);

            Entity torch = ControlsFactory.CreateTorch(true);
            this.EntityManager.Add(torch);
            torch = ControlsFactory.CreateTorch(false);
            this.EntityManager.Add(torch);

            this.singlePlayerButton = new ButtonWithDecoratorEntity(
                      new Vector2(470, 410),
                      new Vector2(-180, 0),
                      new Vector2(-120, -15),
                      Atlas.Common.boss_icon,
                      "SINGLE PLAYER");
            this.singlePlayerButton.ButtonTap +=
                (o, e) =>
                    {
                        var gameStats = Catalog.GetItem<GameStats>();
                        // The flag is cleared and saved before the prompt appears, so the tutorial
                        // question is shown only on the very first tap, even if the player
                        // declines; later taps go straight to the player number screen.
                        if (gameStats.IsFirstGameplay)
                        {
                            gameStats.IsFirstGameplay = false;
                            gameStats.SaveToDisk();
                            this.ShowFirstTimeTutorialMessageBox();
                        }
                        else
                        {
                            this.ShowPlayerNumberScene();
                        }
                    };
            this.EntityManager.Add(this.singlePlayerButton);

            this.multiPlayerButton = new ButtonWithDecoratorEntity(
                      new Vector2(1000, 410),
                      new Vector2(-150, 0),
                      new Vector2(-60, -15),
                      Atlas.Common.boss_multi_icon,
                      "MULTIPLAYER");
            this.multiPlayerButton.ButtonTap +=
                (o, e) =>
                    {
                        AppPurchaseService appPurchaseService = WaveServices.GetService<AppPurchaseService>();
                        // Multiplayer needs the full game; otherwise the tap opens the unlock
                        // screen.
                        var isFull = appPurchaseService.LocalMarket.IsFullGameUnlocked;
                        if (isFull)
                        {
                            // With no connection the tap does nothing and shows no message.
                            if (this.internetChecker.IsConnected())
                            {
                                ScreenContext context = new ScreenContext("MenuOnlineScene", new MenuOnlineScene());

                                var playerStats = Catalog.GetItem<GameStats>();
                                // A missing stats item or an empty user name means the player has
                                // no online identity yet.
                                if (playerStats != null && !string.IsNullOrEmpty(playerStats.UserName))
                                {
                                    WaveServices.ScreenContextManager.Push(context, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));                                
                                }
                                else
                                {
                                    // The online menu is pushed first without a transition, then
                                    // the name and avatar scene is pushed on top with the fade, so
                                    // the online menu sits directly beneath it.
                                    ScreenContext changeNameAvatarScene = new ScreenContext("ChangeNameAvatarScene", new ChangeNameAvatarScene(false, true));
                                    WaveServices.ScreenContextManager.Push(context);
                                    WaveServices.ScreenContextManager.Push(changeNameAvatarScene, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));                                
                                }
                            }
                        }
                        else
                        {
                            this.ShowFullGameUnlockScene();    
                        }                        
                    };
            this.EntityManager.Add(this.multiPlayerButton);

            this.optionsButton = new ButtonWithDecoratorEntity(
                      new Vector2(470, 620),
                      new Vector2(-170, 0),
                      new Vector2(-70, -15),
                      Atlas.Common.options_icon,
                      "OPTIONS");
            this.optionsButton.ButtonTap +=
                (o, e) =>
                    {
                        ScreenContext context = new ScreenContext("OptionsScene", new OptionsScene());
                        WaveServices.ScreenContextManager.Push(context, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
                    };
            this.EntityManager.Add(this.optionsButton);

            this.storeButton = new ButtonWithDecoratorEntity(
                      new Vector2(1000, 620),
                      new Vector2(-180, 0),
                      new Vector2(-90, -15),
                      Atlas.Common.inapp_icon,
                      "IN-APP STORE");
            this.storeButton.ButtonTap +=
                (o, e) =>
                    {
                        ScreenContext context = new ScreenContext("InAppPurchaseScene", new InAppPurchaseScene());
                        WaveServices.ScreenContextManager.Push(context, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
                    };
            this.EntityManager.Add(this.storeButton);

            // Invisible strip at (220, 730), 1000 by 90: the collider and dummy renderer let the
            // behavior receive touches without drawing anything.
            TwoLongTouchBehavior behavior = new TwoLongTouchBehavior();

            Entity twoTouchEntity = new Entity()
                .AddComponent(new Transform2D() { Position = new Vector2(220, 730), Rectangle = new RectangleF(0, 0, 1000, 90) })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new DummyRenderer2D())
                .AddComponent(behavior);

            this.EntityManager.Add(twoTouchEntity);

            behavior.LongTouchDetected += (o, e) =>
                {
                    // The flag is set before the buttons hide so that later deactivation events
                    // bring them back.
                    this.unlockEnable = true;
                    this.ShowButtons(false);
                    this.modalSceneService.ShowModalScene(new UnlockCodeScene(), false);                    
                };

            // Subscribes to an event on the global manager; Dispose must remove this handler, or
            // the manager keeps calling into a disposed scene.
            WaveServices.ScreenContextManager.OnDesactivatingScene += this.ScreenContextManager_OnDesactivatingScene;
        }

        private void ShowFirstTimeTutorialMessageBox()
        {
            string title = "TUTORIAL";
            string description = "DO YOU WANT TO PLAY A TUTORIAL GAME?";

            // Confirming replaces the current screen with the tutorial gameplay scene through To;
            // declining opens the player number screen, as a normal tap would.
            var messageBox = new ConfirmationBoxScene(title, description, () =>
            {
                ScreenContext context = new ScreenContext("GamePlayScene", new GamePlayTutScene());
                WaveServices.ScreenContextManager.To(context, true);
            }, 
            () =>
            {                
                this.ShowPlayerNumberScene();
            });

            // Pauses the menu underneath while the message box is open.
            messageBox.PauseBaseScene = true;
            this.modalSceneService.ShowModalScene(messageBox, false);
        }

        private void ShowPlayerNumberScene()
        {
            ScreenContext context = new ScreenContext("PlayerNumberScene", new PlayerNumberScene());
            WaveServices.ScreenContextManager.Push(context, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
        }

        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            ScreenContext context = WaveServices.ScreenContextManager.CurrentContext;
            // Acts only when the current context holds this menu and no modal is open; for
            // example, while the unlock-code modal is still showing, nothing happens.
            if (context != null && context.FindScene<MainMenuScene>() == this && this.modalSceneService.CurrentModalScene == null)
            {
                WaveServices.ScreenContextManager.CurrentContext.Behavior = ScreenContextBehaviors.None;

                // Clears pressed states left over from the tap that navigated away.
                this.optionsButton.IsPressed = false;
                this.multiPlayerButton.IsPressed = false;
                this.storeButton.IsPressed = false;
                this.singlePlayerButton.IsPressed = false;

                if (this.unlockEnable)
                {
                    this.ShowButtons(true);
                }
            }
        }       

        public override void Resume()
        {
            base.Resume();

            this.UpdateMainLogo();
        }

        /// <summary>
        /// Removes the old logo and adds a newly created one, so a fresh logo is built each time
        /// the scene resumes, for example after a pushed screen is popped.
        /// </summary>
        private void UpdateMainLogo()
        {
            this.EntityManager.Remove(this.smallLogo);

            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);
        }

        protected override void Dispose(bool disposing)
        {
            // The manager may be null at shutdown, so the unsubscribe is guarded.
            if (WaveServices.ScreenContextManager != null)
            {
                WaveServices.ScreenContextManager.OnDesactivatingScene -= this.ScreenContextManager_OnDesactivatingScene;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// When showing, the method waits for the delay, then runs a fade-in and a 0.20 s X
        /// movement back to BasePosition.X in parallel. The movement uses a BackEase ease-out with
        /// amplitude 0.5, so it slightly overshoots. When hiding, the delay is not applied: the
        /// button fades out at once and is then moved to its parking X.
        /// </summary>
        public ITask ShowButton(ButtonWithDecoratorEntity button, bool show, bool isLeft, float delay)
        {
            var wait = TaskFactory.CreateWaitTask(this, TimeSpan.FromSeconds(delay));

            if (show)
            {
                BackEase ease = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.5 };
                return wait
                    .ContinueWith(
                        button.FadeBehavior.CreateFadeInTask(),
                        button.MovementBehavior.CreateXMovementTask(button.BasePosition.X, TimeSpan.FromSeconds(0.20f), false, ease))
                    .WaitAll();
            }

            return button.FadeBehavior.CreateFadeOutTask()
                .ContinueWith(() =>
                {
                    // Parking the button off its base X is what makes the next show call slide it
                    // back into place.
                    button.Transform2D.X = isLeft ? this.leftPosition.X : this.rightPosition.X;
                });
        }

        private void ShowButtons(bool appear)
        {
            // Delays of 0, 0.1, 0.2 and 0.3 seconds stagger the buttons in a single-player,
            // multiplayer, options, store order when showing.
            var leftTask = this.ShowButton(this.singlePlayerButton, appear, true, 0f);
            var rightTask = this.ShowButton(this.multiPlayerButton, appear, false, 0.1f);
            var left2Task = this.ShowButton(this.optionsButton, appear, true, 0.2f);
            var right2Task = this.ShowButton(this.storeButton, appear, false, 0.3f);

            // All four tasks run in parallel and complete when the slowest one finishes.
            TaskFactory.CreateParallelTasks(this, leftTask, rightTask, left2Task, right2Task).WaitAll().Run();
        }

        public override void NavigatedBack()
        {
            // Removes this menu's context with a black fade, returning to whatever context lies
            // beneath it.
            WaveServices.ScreenContextManager.Pop(new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime), false);
        }
    }
}
