/*
 * Builds the multiplayer menu, with two deck-decorated buttons for online play and pass-and-play,
 * and sends each tap to the next screen. Both tap handlers check isFullGameAvailable first and
 * otherwise open the full-game unlock flow. That flag is copied from the purchase service in Start
 * and again whenever the screen context manager deactivates a scene. CreateScene builds the
 * entities, Start plays the deck expand animations and hooks the event, Dispose unhooks it, and
 * Resume clears button presses and rebuilds the logo.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Factories;
using DBM.Resources;
using DBMGameModel.Info;
using DBMGameProject.Storage;
using System;
using System.Linq;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Transitions;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using WaveEngine.Components;
using DBM.Services.AppPurchase;
using DBM.Scenes.MainMenu.Components;
using DBM.Scenes.MainMenu.Online;

namespace DBM.Scenes.MainMenu
{
    public class MultiplayerScene : DBMMenuBaseScene
    {
        /// <summary>
        /// Defaults to false and is written only by ScreenContextManager_OnDesactivatingScene; both
        /// tap handlers read it at tap time instead of caching it.
        /// </summary>
        private bool isFullGameAvailable;
        public ButtonWithDeckEntity onlineButton;
        public ButtonWithDeckEntity passAndPlay;
        private Entity deckOnline;
        private Entity deckPAssAndPlay;
        protected override void CreateScene()
        {
            base.CreateScene();

            this.InitBaseAssets();


            // Buttons sit 300 virtual units either side of the screen center: with a 1280x720
            // virtual size the center is (640, 360), online goes to (940, 360) and pass-and-play
            // to (340, 360).
            Vector2 offset = new Vector2(300, 0);
            Vector2 sceneCenter = new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, WaveServices.ViewportManager.VirtualHeight * 0.5f);

            // Four cards for the online deck and two for pass-and-play below; each deck's expand
            // duration is set to one second before Start runs the expansion.
            this.deckOnline = ControlsFactory.BossCardsDeck(4);
            var o = this.deckOnline.FindComponent<OpponentsExpandBehavior>();
            o.Duration = TimeSpan.FromSeconds(1.0f);

            this.deckPAssAndPlay = ControlsFactory.BossCardsDeck(2);
            var o2 = this.deckPAssAndPlay.FindComponent<OpponentsExpandBehavior>();
            o2.Duration = TimeSpan.FromSeconds(1.0f);

            this.onlineButton = new ButtonWithDeckEntity(sceneCenter + offset, this.deckOnline, "Play online two to four player games", "play online");
            this.onlineButton.ButtonTap += (o1, e1) =>
            {
                if (this.isFullGameAvailable)
                {
                    var screenContext = new ScreenContext("MenuOnlineScene", new MenuOnlineScene());
                    GameStats gameStats = Catalog.GetItem<GameStats>();
                    // A missing stats record, a null name and an empty name are all treated as
                    // having no name.
                    if (gameStats != null && gameStats.UserName != null && gameStats.UserName != string.Empty)
                    {
                        WaveServices.ScreenContextManager.Push(screenContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
                    }
                    else
                    {
                        // The online menu is pushed first with no transition and the name scene on
                        // top with the fade, so the name scene shows now and the online menu
                        // already sits beneath it in the stack.
                        var namescreenContext = new ScreenContext("ChangeNameAvatarScene", new ChangeNameAvatarScene(false, true));
                        WaveServices.ScreenContextManager.Push(screenContext);
                        WaveServices.ScreenContextManager.Push(namescreenContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
                    }
                }
                else
                {
                    this.ShowFullGameUnlockScene();
                }
            };

            this.passAndPlay = new ButtonWithDeckEntity(sceneCenter - offset, this.deckPAssAndPlay, "Play versus another player\n using the same device", "pass and play");
            this.passAndPlay.ButtonTap += (o1, e2) =>
            {
                if (this.isFullGameAvailable)
                {
                    // With more than one GameDecks value, a two-player pass-and-play game goes
                    // through ExpansionScene first; otherwise the game scene starts directly with
                    // an empty deck list.
                    if (Enum.GetValues(typeof(GameDecks)).Length > 1)
                    {
                        var newScreenContext = new ScreenContext("ExpansionScene", new ExpansionScene(2, NextSceneType.PassAndPlay));
                        WaveServices.ScreenContextManager.Push(newScreenContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
                    }
                    else
                    {
                        var screenContext = new ScreenContext("GamePlayScene", new DBM.Scenes.GamePlay.GamePlayPaPScene(Enumerable.Empty<GameDecks>()));
                        // To is used here instead of Push, unlike every other navigation in this
                        // scene.
                        WaveServices.ScreenContextManager.To(screenContext);
                    }

                }
                else
                {
                    this.ShowFullGameUnlockScene();
                }
            };


            this.EntityManager.Add(this.onlineButton);
            this.EntityManager.Add(this.passAndPlay);
        }

        protected override void Start()
        {
            base.Start();
            // After a half-second wait both decks' expand tasks run; the combined task is started
            // once with Run.
            var delay = TaskFactory.CreateWaitTask(this, TimeSpan.FromSeconds(0.5f));

            TaskFactory.ContinueWith(delay, this.deckOnline.FindComponent<OpponentsExpandBehavior>().ExpandTask(), this.deckPAssAndPlay.FindComponent<OpponentsExpandBehavior>().ExpandTask()).WaitAll().Run();


            // Subscribing keeps the flag current after other scenes close; calling the handler
            // directly with null sets it the first time, since the handler ignores its argument.
            WaveServices.ScreenContextManager.OnDesactivatingScene += this.ScreenContextManager_OnDesactivatingScene;
            this.ScreenContextManager_OnDesactivatingScene(null);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The context manager is a global service and would otherwise keep calling into this
            // disposed scene.
            WaveServices.ScreenContextManager.OnDesactivatingScene -= this.ScreenContextManager_OnDesactivatingScene;
        }

        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            AppPurchaseService service = WaveServices.GetService<AppPurchaseService>();
            // Only the local market's unlocked state is read; no purchase is started here.
            this.isFullGameAvailable = service.LocalMarket.IsFullGameUnlocked;
        }

        private void InitBaseAssets()
        {
            // La escena tiene que tener un fondo o si no aparecen transparentes los botones
            Entity background = ControlsFactory.CreateBackground(Sprites.Common.menu_bg, 0f, 0f);
            this.EntityManager.Add(background);

            ButtonBaseEntity backButton = ControlsFactory.CreateBackButton(80f, 70f);
            this.EntityManager.Add(backButton);

            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);

            Entity torchLeft = ControlsFactory.CreateTorch(true);
            this.EntityManager.Add(torchLeft);

            Entity torchRight = ControlsFactory.CreateTorch(false);
            this.EntityManager.Add(torchRight);
        }

        private Entity smallLogo;

        public override void Resume()
        {
            base.Resume();
            // A tapped button stays pressed while another scene is pushed above this one, so the
            // press state is cleared on return.
            this.onlineButton.IsPressed = false;
            this.passAndPlay.IsPressed = false;

            // The logo entity is removed and a new one is created rather than reused.
            this.EntityManager.Remove(this.smallLogo);
            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);



        }
    }
}
