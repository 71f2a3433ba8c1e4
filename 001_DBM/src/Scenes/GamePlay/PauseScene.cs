/*
 * Builds the pause menu as a modal with a vertical stack of gold buttons: Resume, Card Gallery,
 * Settings and Quit Game. In online mode the "PAUSED" header and the gallery button are left out,
 * and the stack starts one slot lower, so the remaining buttons keep their usual spots. Resume
 * closes this modal, and the other buttons open further modals through the modal scene service.
 * Pressed looks are cleared whenever a scene is deactivated and again when this scene resumes. The
 * deactivation handler registered in CreateScene is removed in Dispose.
 */
namespace DBM.Scenes.GamePlay
{
    using System;
    using DBM.Common;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using DBM.Factories;
    using DBM.Resources;
    using DBM.Scenes.MainMenu;
    using DBM.Services;
    using DBM.Services.Log;
    using WaveEngine.Common.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Transitions;
    using WaveEngine.Components.UI;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;
    using WaveEngine.Framework.UI;
    using WaveEngine.Materials;

    public class PauseScene : ModalScene
    {
        ButtonWithLabelEntity resume;
        ButtonWithLabelEntity cardGallery;
        ButtonWithLabelEntity settings;
        ButtonWithLabelEntity quitgame;
        /// <summary>
        /// Set once in the constructor and decides which controls exist; cardGallery stays null
        /// when it is true.
        /// </summary>
        bool isOnlineModeActive;

        public PauseScene(bool isOnlineModeActive)
        {
            this.isOnlineModeActive = isOnlineModeActive;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            this.ClearFlags = ClearFlags.DepthAndStencil;

            LogService.Instance.LogInfo(LogCategory.UI, "Pause Scene");
            float selectedCenterX = WaveServices.ViewportManager.VirtualWidth * 0.5f;
            float baseSelectedCenterYSPDeltaSize = WaveServices.ViewportManager.VirtualHeight * 0.15f;
            float buttonsSelectedCenterYSPDeltaSize = WaveServices.ViewportManager.VirtualHeight * 0.23f;
            // Slot counter for the button stack, incremented after each button is placed. Offline
            // it starts at 0: Resume 0.18H, Gallery 0.36H, Settings 0.54H, Quit 0.72H. Online it
            // starts at 1: Resume 0.36H, Settings 0.54H, Quit 0.72H.
            int orderYSPOffset = this.isOnlineModeActive ? 1 : 0;

            if (!this.isOnlineModeActive)
            {
                var headerTextBlock = ControlsFactory.CreateArcadepixTB(0f, 0f, CustomLayers.BackAlphaLayer, 2f, -0.01f, true);
                headerTextBlock.Margin = new Thickness(0, WaveServices.ViewportManager.VirtualHeight * 0.05f, 0, 0);
                headerTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                headerTextBlock.TextAlignment = TextAlignment.Center;
                headerTextBlock.Width = WaveServices.ViewportManager.VirtualWidth;
                headerTextBlock.Text = "PAUSED";
                this.EntityManager.Add(headerTextBlock);
            }

            // Resume button
            selectedCenterX = WaveServices.ViewportManager.VirtualWidth * 0.5f;
            // Each button's Y is the button offset plus the base step times its slot, and both
            // values are 18% of the virtual height.
            baseSelectedCenterYSPDeltaSize = WaveServices.ViewportManager.VirtualHeight * 0.18f;
            buttonsSelectedCenterYSPDeltaSize = WaveServices.ViewportManager.VirtualHeight * 0.18f;
            this.resume = new ButtonWithLabelEntity(new Vector2(selectedCenterX, buttonsSelectedCenterYSPDeltaSize + baseSelectedCenterYSPDeltaSize * orderYSPOffset++), CustomLayers.BackAlphaLayer, Atlas.Common.options_bt, Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f)
            {
                Label = "RESUME"
            };

            this.EntityManager.Add(this.resume);
            this.resume.ButtonTap += (object o, EventArgs e) =>
            {
                this.CloseScene();
            };

            if (!this.isOnlineModeActive)
            {
                // Card Gallery Button
                this.cardGallery = new ButtonWithLabelEntity(new Vector2(selectedCenterX, buttonsSelectedCenterYSPDeltaSize + baseSelectedCenterYSPDeltaSize * orderYSPOffset++), CustomLayers.BackAlphaLayer, Atlas.Common.options_bt, Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f)
                {
                    Label = "CARD GALLERY"
                };

                // Opens the gallery as another modal on top of the pause menu.
                this.cardGallery.ButtonTap += (object o, EventArgs e) =>
                {
                    this.modalSceneService.ShowModalScene(new GalleryScene(true));
                };

                this.EntityManager.Add(this.cardGallery);
            }

            // Settings
            this.settings = new ButtonWithLabelEntity(new Vector2(selectedCenterX, buttonsSelectedCenterYSPDeltaSize + baseSelectedCenterYSPDeltaSize * orderYSPOffset++), CustomLayers.BackAlphaLayer, Atlas.Common.options_bt, Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f)
            {
                Label = "SETTINGS"
            };

            this.settings.ButtonTap += (object o, EventArgs e) =>
            {
                // The settings modal takes this scene's PauseBaseScene flag before it is shown.
                var scene = new SettingsScene(true);
                scene.PauseBaseScene = this.PauseBaseScene;
                this.modalSceneService.ShowModalScene(scene);
            };
            this.EntityManager.Add(this.settings);

            // Quit Game
            this.quitgame = new ButtonWithLabelEntity(new Vector2(selectedCenterX, buttonsSelectedCenterYSPDeltaSize + baseSelectedCenterYSPDeltaSize * orderYSPOffset++), CustomLayers.BackAlphaLayer, Atlas.Common.options_bt, Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f)
            {
                Label = "QUIT GAME"
            };

            this.EntityManager.Add(this.quitgame);
            this.quitgame.ButtonTap += (object o, EventArgs e) =>
            {
                // The quit confirmation is its own modal, so this menu does not leave gameplay by
                // itself.
                var scene = new QuitGameScene(true);
                this.modalSceneService.ShowModalScene(scene);
            };

            // Subscribed only after all the buttons exist, because the handler touches them.
            WaveServices.ScreenContextManager.OnDesactivatingScene += this.ScreenContextManager_OnDesactivatingScene;
        }

        /// <summary>
        /// Runs for any scene deactivation, including the modals opened from this menu, and clears
        /// the pressed looks; the Resume button is reset in Resume, not here.
        /// </summary>
        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            this.settings.IsPressed = false;
            this.quitgame.IsPressed = false;
            // The gallery button exists only offline, so this guard avoids touching a null field.
            if (!isOnlineModeActive)
            { 
                this.cardGallery.IsPressed = false;
            }
        }

        public override void Resume()
        {
            base.Resume();

            if (!isOnlineModeActive)
            {
                this.cardGallery.IsPressed = false;
            }

            this.resume.IsPressed = false;
            this.settings.IsPressed = false;
            this.quitgame.IsPressed = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The null check keeps Dispose from throwing when the manager is already gone.
            if (WaveServices.ScreenContextManager != null)
            {
                WaveServices.ScreenContextManager.OnDesactivatingScene -= this.ScreenContextManager_OnDesactivatingScene;
            }
        }

        public override void NavigatedBack()
        {
            // Skips the base chain and only closes the menu, so back navigation acts like Resume.
            this.CloseScene();
        }
    }
}
