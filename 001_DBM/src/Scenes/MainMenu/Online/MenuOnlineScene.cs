/*
 * Builds the online hub menu: it connects to the online service when created and offers three
 * stacked buttons that push the public game flow, the friends flow, or the name and avatar editor.
 * The service and the internet checker are fetched from WaveServices in CreateScene before
 * InitScene uses them, and the back button disconnects before popping. The two online buttons do
 * nothing when the checker reports no connection. Resume clears the pressed state of the three
 * buttons and rebuilds the logo whenever a pushed screen returns.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using DBM.Services.Log;
using DBM.Services.Online;
using DBMGameModel.Info;
using System;
using System.Collections.Generic;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Transitions;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.MainMenu.Online
{
    public class MenuOnlineScene : DBMMenuBaseScene
    {
        /// <summary>
        /// Fetched in CreateScene, connected right after the scene is built, and disconnected by
        /// the back button.
        /// </summary>
        private OnlineService onlineService;

        private ButtonWithLabelEntity worldWideB;
        private ButtonWithLabelEntity withFriendsB;
        private ButtonWithLabelEntity changeUserB;

        /// <summary>
        /// Asked on each tap of the two online buttons, so connectivity is checked at tap time
        /// rather than once.
        /// </summary>
        private InternetAccessChecker internetChecker;

        private Entity smallLogo;

        public MenuOnlineScene()
        {
        }        
        
        protected override void CreateScene()
        {
            base.CreateScene();

            this.onlineService = WaveServices.GetService<OnlineService>();
            this.internetChecker = WaveServices.GetService<InternetAccessChecker>();

            // Called after both services are fetched, because the back button handler it creates
            // calls the online service.
            this.InitScene();

            this.onlineService.Connect();

            // Buttons are centered horizontally; the first sits at 36% of the virtual height and
            // each next one 18% lower, so pos values 0, 1 and 2 give Y at 0.36, 0.54 and 0.72 of
            // the height.
            var half = WaveServices.ViewportManager.VirtualWidth * 0.5f;
            var sep = WaveServices.ViewportManager.VirtualHeight * 0.18f;
            var relative = WaveServices.ViewportManager.VirtualHeight * 0.36f;

            // POS
            int pos = 0;

            // WORLD WIDE BUTTON
            this.worldWideB = new ButtonWithLabelEntity(
                new Vector2(half, relative + sep * pos++),
                Common.Layers.CustomLayers.BackAlphaLayer,
                Atlas.Common.bg_bt_multi,
                Atlas.Common.bg_bt_multi_pressed,
                CustomColors.GoldColor,
                1.3f,
                -0.01f)
            {
                Label = "WORLDWIDE"
            };

            // With no internet, the tap is ignored and the menu stays put.
            this.worldWideB.ButtonTap += (o, e) =>
            {
                if (this.internetChecker.IsConnected())
                {
                    // The expansion picker is pushed only when the GameDecks enum has more than
                    // one value; otherwise a failure message box is shown instead.
                    if (Enum.GetValues(typeof(GameDecks)).Length > 1)
                    {
                        // The picker starts at index 0 and is told that the public online flow
                        // comes next.
                        ScreenContext expansionScenetContext = new ScreenContext("ExpansionScene", new ExpansionScene(0, NextSceneType.OnlinePublic));
                        WaveServices.ScreenContextManager.Push(expansionScenetContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
                    }
                    else
                    {
                        this.modalSceneService.ShowModalScene(MessageBoxScene.GetMessageBoxScene("SOMETHING WENT WRONG", CreateJoinRoomResults.FailToJoinPublic));
                    }
                }
            };

            this.EntityManager.Add(this.worldWideB);

            // WITH FRIENDS BUTTON
            this.withFriendsB = new ButtonWithLabelEntity(
                new Vector2(half, relative + sep * pos++),
                Common.Layers.CustomLayers.BackAlphaLayer,
                Atlas.Common.bg_bt_multi,
                Atlas.Common.bg_bt_multi_pressed,
                CustomColors.GoldColor, 1.3f,-0.01f)
            {
                Label = "WITH FRIENDS"
            };
            withFriendsB.ButtonTap += (o, e) =>
            {
                if (this.internetChecker.IsConnected())
                {
                    // Pushed under the context name "NewGameOnlineScene", which differs from the
                    // type name.
                    ScreenContext withFriendsContext = new ScreenContext("NewGameOnlineScene", new WithFriendsOnlineScene());
                    WaveServices.ScreenContextManager.Push(withFriendsContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
                }
            };
            this.EntityManager.Add(this.withFriendsB);

            // CHANGE USER BUTTON
            this.changeUserB = new ButtonWithLabelEntity(
                new Vector2(half, relative + sep * pos++),
                Common.Layers.CustomLayers.BackAlphaLayer,
                Atlas.Common.bg_bt_multi,
                Atlas.Common.bg_bt_multi_pressed,
                CustomColors.GoldColor,
                1.3f,
                -0.01f)
            {
                Label = "CHANGE USER/AVATAR"
            };

            changeUserB.ButtonTap += (o, e) =>
            {
                // Uses the editor's defaults, so the back button is shown and no random values
                // replace the stored ones.
                ScreenContext changeUserContext = new ScreenContext("ChangeNameAvatarScene", new ChangeNameAvatarScene());
                WaveServices.ScreenContextManager.Push(changeUserContext, new ColorFadeTransition(Color.Black, DBMBaseScene.NormalTransitionsTime));
            };
            this.EntityManager.Add(this.changeUserB);
        }

        private void InitScene()
        {
            this.BackgroundColor = Color.Black;

            var background = ControlsFactory.CreateBackground(Sprites.Common.multiplayer_bg);
            this.EntityManager.Add(background);

            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);            

            var backButton = ControlsFactory.CreateEmptyBackButton(80, 70);

            backButton.ButtonTap += (s, e) =>
            {
                // Disconnects before popping, so leaving the hub also ends the session opened in
                // CreateScene.
                onlineService.Disconnect();
                WaveServices.ScreenContextManager.Pop();
            };

            this.EntityManager.Add(backButton);
        }

        public override void Resume()
        {
            base.Resume();

            // Buttons keep their pressed look after pushing another screen, so all three are reset
            // when this menu becomes active again.
            worldWideB.IsPressed = false;
            withFriendsB.IsPressed = false;
            changeUserB.IsPressed = false;

            this.EntityManager.Remove(this.smallLogo);
            this.smallLogo = ControlsFactory.CreateLogo(false);
            this.EntityManager.Add(this.smallLogo);
        }
    }
}
