/*
 * Menu screen that lists three tutorials as stacked gold buttons over the menu background, logo,
 * torches and a back button. The first button navigates to a new screen context holding a
 * GamePlayTutScene. The other two open their tutorial as a modal scene through the
 * ModalSceneService. The scene subscribes to the ScreenContextManager's OnDesactivatingScene event
 * to clear the buttons' pressed look whenever a scene is deactivated, and removes that handler in
 * Dispose. Resume swaps the logo entity for a newly created one.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Sprites;
using DBM.Scenes.GamePlay;
using DBM.Scenes.MainMenu.Online;
using DBM.Services;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.UI;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Components.UI;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu
{
    public class TutorialSelectionScene : DBMMenuBaseScene
    {
        private ButtonWithLabelEntity basicTutorial, TpuTutorial, ThkTutorial;
        private FadeBehavior fadeLogo;
        private Entity smallLogo;

        protected override void CreateScene()
        {
            base.CreateScene();

            // Registers an OpaqueLayer with this scene's render manager, drawn before the
            // AlphaLayer.
            this.RenderManager.RegisterLayerBefore(new OpaqueLayer(this.RenderManager), typeof(AlphaLayer));

            // Cached so both modal tutorial buttons can open their scenes through it.
            this.modalSceneService = WaveServices.GetService<ModalSceneService>();

            #region Build scene entities

            Entity backgroundEntity = ControlsFactory.CreateBackground(DBM.Resources.Sprites.Common.menu_bg);
            this.EntityManager.Add(backgroundEntity);

            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);
            this.fadeLogo = new FadeBehavior(TimeSpan.FromSeconds(0.5));
            this.smallLogo.AddComponent(fadeLogo);

            var backButton = ControlsFactory.CreateBackButton(80, 70);
            this.EntityManager.Add(backButton);

            Entity rightTorchEntity = ControlsFactory.CreateTorch(true);
            this.EntityManager.Add(rightTorchEntity);

            Entity leftTorchEntity = ControlsFactory.CreateTorch(false);
            this.EntityManager.Add(leftTorchEntity);

            float middleX = WaveServices.ViewportManager.VirtualWidth * 0.5f;
            float startY = WaveServices.ViewportManager.VirtualHeight * 0.15f;
            float optionsY = WaveServices.ViewportManager.VirtualHeight * 0.38f;
            // The n++ in each position stacks the buttons at optionsY, optionsY + startY and
            // optionsY + 2 * startY. With a virtual height of 1080 that is 410.4, 572.4 and 734.4.
            int n = 0;

            this.basicTutorial = new ButtonWithLabelEntity(new Vector2(middleX, optionsY + startY * n++), CustomLayers.BackAlphaLayer, DBM.Resources.Atlas.Common.options_bt, DBM.Resources.Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f)
            {
                Label = "HOW TO PLAY",
            };
            this.basicTutorial.ButtonTap += (o, s) =>
            {
                // To switches to a fresh context holding the gameplay tutorial, instead of
                // layering it over this menu as the other two buttons do.
                ScreenContext sc = new ScreenContext("GamePlayScene", new GamePlayTutScene());
                WaveServices.ScreenContextManager.To(sc);
            };
            this.EntityManager.Add(this.basicTutorial);

            this.TpuTutorial = new ButtonWithLabelEntity(new Vector2(middleX, optionsY + startY * n++), CustomLayers.BackAlphaLayer, DBM.Resources.Atlas.Common.options_bt, DBM.Resources.Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f)
            {
                Label = "POWER-UP PACK",
            };
            this.TpuTutorial.ButtonTap += (o, s) =>
            {
                modalSceneService.ShowModalScene(new PowerUpTutorialScene(), false);
            };
            this.EntityManager.Add(this.TpuTutorial);

            this.ThkTutorial = new ButtonWithLabelEntity(new Vector2(middleX, optionsY + startY * n++), CustomLayers.BackAlphaLayer, DBM.Resources.Atlas.Common.options_bt, DBM.Resources.Atlas.Common.options_bt_pressed, CustomColors.GoldColor, 1.3f)
            {
                Label = "TOOLS OF HERO-KIND",
            };
            this.ThkTutorial.ButtonTap += (o, s) =>
            {
                modalSceneService.ShowModalScene(new ToolsHeroKindTutorialScene(), false);
            };
            this.EntityManager.Add(this.ThkTutorial);

            // The event belongs to the ScreenContextManager, so the handler runs on any scene
            // deactivation, not only this one's. Dispose removes it so a disposed scene is no
            // longer called.
            WaveServices.ScreenContextManager.OnDesactivatingScene += ScreenContextManager_OnDesactivatingScene;
            #endregion
        }

        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            // Clears the pressed state so no button looks held down when the player comes back to
            // this menu.
            basicTutorial.IsPressed = false;
            TpuTutorial.IsPressed = false;
            ThkTutorial.IsPressed = false;
        }

        public override void Resume()
        {
            base.Resume();
            #region Change for normal logo

            // The old logo is removed and a new one added. The new entity does not carry the
            // fadeLogo component that CreateScene attached to the first logo.
            this.EntityManager.Remove(this.smallLogo);

            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);

            #endregion
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            WaveServices.ScreenContextManager.OnDesactivatingScene -= ScreenContextManager_OnDesactivatingScene;
        }
    }
}
