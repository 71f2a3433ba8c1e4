/*
 * Menu screen where the player count for a single-player game is chosen. CreateScene builds the
 * background, back button, logo, torches, an OK button, a gold heading and the selection entity.
 * Tapping OK reads the current selection and pushes an ExpansionScene for that many players with a
 * fade. Start plays the selection animation and subscribes to scene deactivation so that full-game
 * availability is rechecked. Dispose removes that subscription, and Resume swaps the logo for a
 * new instance.
 */
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Transitions;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBM.Scenes.MainMenu.Entities;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.MainMenu
{
    public class PlayerNumberScene : DBMMenuBaseScene
    {
        /// <summary>
        /// Read again at every OK tap, so the count passed on is whatever is selected at that
        /// moment, not the count at build time.
        /// </summary>
        public PlayerNumberSelectionEntity playerSelectionEntity;
        private Entity smallLogo;

        protected override void CreateScene()
        {
            base.CreateScene();
            RegisterGameplayLayers();

            // Load Base Assets
            this.InitBaseAssets();

            // Layers
            this.RegisterGameplayLayers();

            // How many players?
            LabelAndBackground howManyPlayers = new LabelAndBackground(
                new Vector2(WaveServices.ViewportManager.VirtualWidth * .5f, 330f),
                CustomLayers.BackAlphaLayer,
                Atlas.Gradients.bg_txt, 1.0f, -0.01f, false
            );
            howManyPlayers.Label = CustomColors.GetRTFColorString("HOW MANY PLAYERS?", CustomColors.GoldColor);
            this.EntityManager.Add(howManyPlayers);

            // Centred across at 58% of the virtual height, below the heading at y = 330.
            playerSelectionEntity = new PlayerNumberSelectionEntity(WaveServices.ViewportManager.VirtualWidth * .5f, WaveServices.ViewportManager.VirtualHeight*.58f);
            this.EntityManager.Add(playerSelectionEntity);
        }

        #region Building
        private void InitBaseAssets()
        {
            // Background
            Entity background = ControlsFactory.CreateBackground(Sprites.Common.menu_bg, 0f, 0f);
            this.EntityManager.Add(background);

            // Buttons
            ButtonBaseEntity backButton = ControlsFactory.CreateBackButton(80, 70);
            this.EntityManager.Add(backButton);

            smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(smallLogo);

            // 2 torches
            var torch = ControlsFactory.CreateTorch(true);
            this.EntityManager.Add(torch);

            var torch2 = ControlsFactory.CreateTorch(false);
            this.EntityManager.Add(torch2);

            ButtonBaseEntity nextButton = ControlsFactory.CreateOkButton(150, 120);
            this.EntityManager.Add(nextButton);

            // start game button
            nextButton.ButtonTap += (o, e) =>
            {
                // The next scene is built inside the handler, so each tap creates a new
                // ExpansionScene with the current NumberOfPlayers.
                ScreenContext screen = new ScreenContext(
                    "ExpansionScene",
                    new ExpansionScene(this.playerSelectionEntity.Selected.NumberOfPlayers, NextSceneType.SinglePlayer)
                );
                // Pushed onto the context stack, not swapped in, so this screen stays under the
                // expansion screen.
                WaveServices.ScreenContextManager.Push(screen, new ColorFadeTransition(Color.Black, NormalTransitionsTime));
            };
        }
        #endregion

        protected override void Start()
        {
            base.Start();
            // Runs HideNumber and then Select on the current choice, in that order. Start needs
            // playerSelectionEntity, which CreateScene has already created.
            WaveEngine.Extensions.ITasks.TaskFactory.ContinueWith(
                this.playerSelectionEntity.Selected.HideNumber(),
                this.playerSelectionEntity.Selected.Select()).Run();
            this.playerSelectionEntity.RefreshFullGameAvailable();
            // The event is on a global service and fires for any scene. The handler is removed in
            // Dispose so that a disposed scene is not refreshed.
            WaveServices.ScreenContextManager.OnDesactivatingScene += ScreenContextManager_OnDesactivatingScene;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            WaveServices.ScreenContextManager.OnDesactivatingScene -= ScreenContextManager_OnDesactivatingScene;
        }

        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            this.playerSelectionEntity.RefreshFullGameAvailable();
        }
        
        public override void Resume()
        {
            base.Resume();
            // The old logo entity is removed before a new one is added. The field is updated so
            // the next Resume removes the right instance.
            this.EntityManager.Remove(smallLogo);
            smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(smallLogo);
        }
    }
}
