/*
 * Menu for private online games, offering NEW GAME and ROOM CODE buttons. NEW GAME leads to
 * expansion selection. ROOM CODE fades in a code entry and an OK button for joining an existing
 * room. OK joins by code and, on success, pushes a waiting room for that code; other results show
 * a message box. Each tap action first checks internet access. HideRoomCode is the shared way to
 * collapse the code area, and Resume resets button press states and replaces the logo.
 */
using DBM.Common;
using DBM.Common.Layers;
using DBM.Resources;
using static DBM.Resources.NinePatchs;
using DBM.Services.Online;
using System;
using WaveEngine.Adapter;
using WaveEngine.Common.Graphics;
using WaveEngine.Components.Transitions;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using DBM.Factories;
using DBM.Scenes.MainMenu.Online.Entities;
using static DBM.Resources.Fonts;
using DBM.Common.Components;
using WaveEngine.Framework.Animation;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework.Managers;
using WaveEngine.Components.Graphics2D;
using DBM.Common.Entities;
using WaveEngine.Framework.Sound;
using static DBM.Resources.Sprites;
using DBMGameModel.Logic.OnlineModels;
using WaveEngine.Materials;
using WaveEngine.Framework.Physics2D;
using static DBM.Services.Online.OnlineService;
using System.Collections.Generic;
using DBMGameModel;
using DBMGameModel.Info;
using DBMGameProject.Storage;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;

namespace DBM.Scenes.MainMenu.Online
{
    public class WithFriendsOnlineScene : DBMMenuBaseScene
    {
        private OnlineService onlineService;
        private InternetAccessChecker internetChecker;
        private ButtonWithLabelEntity newGameButton;
        private ButtonWithLabelEntity roomCodeButton;
        private Entity smallLogo;
        private TextEntryEntity roomCodeEntry;
        private ButtonBaseEntity okkButton;
        private ButtonBaseEntity backButton;

        public WithFriendsOnlineScene()
        {
            onlineService = WaveServices.GetService<OnlineService>();
            internetChecker = WaveServices.GetService<InternetAccessChecker>();
        }

        protected override void CreateScene()
        {
            base.CreateScene();
            // A GUI layer is registered on the render manager before any controls are built.
            RenderManager.RegisterLayer(new GUILayer(RenderManager));

            //GUI
            InitScene();

            // Counter that stacks the two menu buttons: NEW GAME at 35% of the virtual height,
            // ROOM CODE 20% of the height below it.
            int i = 0;

            float posX = WaveServices.ViewportManager.VirtualWidth * 0.5f;
            float distY = WaveServices.ViewportManager.VirtualHeight * 0.20f;
            float posY0 = WaveServices.ViewportManager.VirtualHeight * 0.35f;

            // Ok Button
            okkButton = ControlsFactory.CreateOkButton(150, 120);
            // Joins the typed code only when connected. Success pushes a waiting room for the same
            // code; any other CreateJoinRoomResults value is passed to the message box as its
            // text.
            okkButton.ButtonTap += (s, e) =>
            {
                if (internetChecker.IsConnected())
                {
                    var code = roomCodeEntry.Text;
                    var result = onlineService.JoinPrivateRoom(code);
                    if(CreateJoinRoomResults.Success == result)
                    {
                        var screenContext = new ScreenContext("WaitingRoomScene", new WaitingPrivateRoomScene(code));
                        WaveServices.ScreenContextManager.Push(screenContext,
                                                        new ColorFadeTransition(Color.Black, NormalTransitionsTime));
                    }
                    else
                    {
                        modalSceneService.ShowModalScene(
                            MessageBoxScene.GetMessageBoxScene("SOMETHING WENT WRONG", result));
                    }
                }
            };
            EntityManager.Add(okkButton);

            //Buttons
            newGameButton = new ButtonWithLabelEntity(new Vector2(posX, posY0 + distY * i++), CustomLayers.BackAlphaLayer,
                Atlas.Common.bg_bt_multi, Atlas.Common.bg_bt_multi_pressed, scale: 1.3f, localDrawOrder: -0.01f) { Label = "NEW GAME" };
            // When connected, the code area is hidden first, and the scene choice runs as the
            // continuation of that task. If GameDecks has only one value, the Length check fails
            // and a failure message is shown instead of the expansion scene.
            newGameButton.ButtonTap += (o, e) =>
            {
                if (internetChecker.IsConnected())
                {
                    HideRoomCode(okkButton)
                    .ContinueWith(() =>
                    {
                        if (Enum.GetValues(typeof(GameDecks)).Length > 1)
                        {
                            var screenContext = new ScreenContext("WaitingRoomScene", new ExpansionScene(0, NextSceneType.OnlinePrivate));
                            WaveServices.ScreenContextManager.Push(screenContext,
                                                    new ColorFadeTransition(Color.Black, NormalTransitionsTime));
                        }
                        else
                            modalSceneService.ShowModalScene(MessageBoxScene.GetMessageBoxScene("SOMETHING WENT WRONG", CreateJoinRoomResults.FailToCreatePrivate));
                    })
                    .Run();
                }
            };
            // Gaining focus also collapses the code area, without a connectivity check.
            newGameButton.GainFocus += (o, e) =>
            {
                HideRoomCode(okkButton).Run();
            };
            EntityManager.Add(newGameButton);

            // roomCodeEntry was built in InitScene above, so it is non-null here. It is added
            // between the two menu buttons.
            EntityManager.Add(roomCodeEntry);

            roomCodeButton = new ButtonWithLabelEntity(new Vector2(posX, posY0 + distY * i++), CustomLayers.BackAlphaLayer,
                Atlas.Common.bg_bt_multi, Atlas.Common.bg_bt_multi_pressed, scale: 1.3f, localDrawOrder: -0.01f) { Label = "ROOM CODE" };
            EntityManager.Add(roomCodeButton);
            // The entry and OK button are faded in only while the entry is disabled, so repeated
            // taps just set press states. ROOM CODE stays pressed while the area is open, and NEW
            // GAME is unpressed.
            roomCodeButton.ButtonTap += (o, e) =>
            {
                if (internetChecker.IsConnected())
                {
                    if (!roomCodeEntry.IsEnable)
                    {
                        roomCodeEntry.FadeBehavior.CreateFadeInTask().Run();

                        okkButton.IsVisible = true;
                        okkButton.FadeInTask().Run();

                        roomCodeEntry.IsEnable = true;
                    }
                    roomCodeButton.IsPressed = true;
                    newGameButton.IsPressed = false;
                    roomCodeButton.IsEnable = true;
                }
            };

            // Checks connectivity once while the scene is built. The result is not used here.
            internetChecker.IsConnected();
        }

        /// <summary>
        /// Always unpresses ROOM CODE. When the entry is enabled, it also disables the entry and
        /// then runs the fade-outs of the entry and the OK button, waiting for both. The IsEnable
        /// check is made inside the lambda passed to CreateTask.
        /// </summary>
        private ITask HideRoomCode(ButtonBaseEntity okkButton)
        {
            return TaskFactory.CreateTask(this, () =>
            {
                var task = TaskFactory.CreateActionTask(this, () =>
                {
                    roomCodeButton.IsPressed = false;
                });

                //Fade code area
                if (roomCodeEntry.IsEnable)
                {
                    // IsEnable is cleared before the fades start, so a later call finds it false
                    // and only unpresses the button.
                    task = task
                    .ContinueWith(() =>
                    {
                        roomCodeEntry.IsEnable = false;
                    })
                    .ContinueWith(
                        roomCodeEntry.FadeBehavior.CreateFadeOutTask(),
                        okkButton.FadeOutTask()
                    ).WaitAll();
                }
                return task;
            });
        }

        /// <summary>
        /// The code entry is created here at opacity 0 and disabled, so ROOM CODE can fade it in
        /// later. It is added to the scene in CreateScene, not here.
        /// </summary>
        private void InitScene()
        {
            BackgroundColor = Color.Black;

            // Room Code Entry
            roomCodeEntry = new TextEntryEntity("INSERT ROOM CODE", "ROOM CODE", new Vector2(210, 720), CustomColors.White)
            {
                CleanPlaceholderText = true
            };
            roomCodeEntry.Transform2D.Opacity = 0;
            roomCodeEntry.IsEnable = false;

            var bg = ControlsFactory.CreateBackground(Sprites.Common.multiplayer_bg);
            EntityManager.Add(bg);

            // A collider and touch gestures on the background let a tap on it take focus away from
            // the code entry.
            bg.AddComponent(new RectangleCollider2D()).AddComponent(new TouchGestures());
            bg.FindComponent<TouchGestures>(true).TouchPressed += (o, e) =>
            {
                roomCodeEntry.IsFocus = false;
            };

            smallLogo = ControlsFactory.CreateLogo(false);
            EntityManager.Add(smallLogo);

            backButton = ControlsFactory.CreateEmptyBackButton(localDrawOrder: -0.1f);
            // This back button only pops the screen, without any online service call.
            backButton.ButtonTap += (s, e) =>
            {
                WaveServices.ScreenContextManager.Pop(true);
            };

            EntityManager.Add(backButton);
        }

        /// <summary>
        /// Clears the pressed state of all four buttons on return to this menu, then swaps in a new
        /// logo, as the waiting room does.
        /// </summary>
        public override void Resume()
        {
            base.Resume();
            newGameButton.IsPressed = false;
            roomCodeButton.IsPressed = false;
            okkButton.IsPressed = false;
            backButton.IsPressed = false;
            EntityManager.Remove(smallLogo);
            smallLogo = ControlsFactory.CreateLogo(false);
            EntityManager.Add(smallLogo);
        }
    }
}
