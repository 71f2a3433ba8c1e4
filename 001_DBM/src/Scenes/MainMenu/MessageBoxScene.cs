/*
 * Shows a modal dialog with an optional gold title, a message and either one OK button (info type)
 * or CANCEL and QUIT buttons. The constructors chain from the protected empty one through title
 * and message to two variants: one sets isInfoType and okAction, the other sets cancelAction and
 * quitAction. CreateScene only reads these fields, so they must be set before the scene is built.
 * A subclass can therefore use the empty constructor and fill the fields itself.
 * GetMessageBoxScene turns a room create or join result into an info box, and NavigatedBack runs
 * the first callback that is set, or closes the box.
 */
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Resources;
using DBM.Services.Online;
using DBM.Scenes.GamePlay;

namespace DBM.Scenes.MainMenu
{
    public class MessageBoxScene : ModalScene
    {
        /// <summary>
        /// Picks the button layout in CreateScene: true gives one centred OK button, false gives
        /// CANCEL and QUIT buttons.
        /// </summary>
        protected bool isInfoType;
        protected string title;
        protected string message;
        protected Action okAction;
        protected Action cancelAction;
        protected Action quitAction;

        protected MessageBoxScene()
        {
        }

        protected MessageBoxScene(string title, string message)
            : this()
        {
            this.title = title;
            this.message = message;
        }

        public MessageBoxScene(string title, string message, Action okAction)
            : this(title, message)
        {
            // An info box with a null okAction is allowed; tapping OK then goes through
            // NavigatedBack instead.
            this.isInfoType = true;
            this.okAction = okAction;
        }

        public MessageBoxScene(string message, Action okAction)
            : this(null, message, okAction)
        {
        }

        public MessageBoxScene(string title, string message, Action cancelAction, Action quitAction) : this(title, message)
        {
            // Either callback may be null; a tap on a button whose callback is null does nothing.
            this.isInfoType = false;
            this.cancelAction = cancelAction;
            this.quitAction = quitAction;
        }

        public MessageBoxScene(string message, Action cancelAction, Action quitAction) : this(null, message, cancelAction, quitAction)
        {
        }       

        /// <summary>
        /// Builds an info box whose text is chosen from the result value, and changes the behavior
        /// of the current screen context as a side effect.
        /// </summary>
        public static MessageBoxScene GetMessageBoxScene(string title, CreateJoinRoomResults message)
        {
            // Sets DrawInBackground on the context that is current when the box is built, so the
            // screen under the box keeps drawing behind it.
            WaveServices.ScreenContextManager.CurrentContext.Behavior = ScreenContextBehaviors.DrawInBackground;

            string errorMessage = string.Empty;
            switch (message)
            {                
                case CreateJoinRoomResults.NotFound:
                    errorMessage = "Invalid Code";
                    break;
                case CreateJoinRoomResults.RoomIsFull:
                    errorMessage = "Room is full";
                    break;
                case CreateJoinRoomResults.ExpansionsNotMatch:
                    errorMessage = "Expansions not match";
                    break;
                case CreateJoinRoomResults.FailToCreatePublic:
                    errorMessage = "Unable to create public room";
                    break;
                case CreateJoinRoomResults.FailToCreatePrivate:
                    errorMessage = "Unable to create private room";
                    break;
                case CreateJoinRoomResults.FailToJoinPrivate:
                    errorMessage = "Unable to join private room";
                    break;
                case CreateJoinRoomResults.FailToJoinPublic:
                    errorMessage = "Unable to join public room";
                    break;
                case CreateJoinRoomResults.NoInternetConnection:
                    errorMessage = "There is no internet connection";
                    break;
                default:
                    // Values without their own case fall through to here. Enum concatenation uses
                    // the member name, or the number for a value that has no name.
                    errorMessage = "Unexpected Error " + message;
                    break;
            }

            // Passing a null okAction makes the OK tap call NavigatedBack. With both okAction and
            // cancelAction null, that calls CloseScene.
            MessageBoxScene box = new MessageBoxScene(title, errorMessage, null);
            // Only boxes built by this factory set PauseBaseScene; the public constructors leave
            // it as ModalScene sets it.
            box.PauseBaseScene = true;
            return box;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // Clearing only depth keeps the colour of the scene underneath, so the box draws as an
            // overlay.
            this.ClearFlags = ClearFlags.Depth;

            //title
            if(!string.IsNullOrEmpty(this.title))
            {
                // Placement uses fractions of the virtual viewport: 50% across and 7% down for the
                // title. On a viewport 1000 units high that is y = 70.
                LabelAndBackground lblTitle = new LabelAndBackground(
                    new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.50f, WaveServices.ViewportManager.VirtualHeight * 0.07f),
                    typeof(AlphaLayer), Atlas.Gradients.bg_txt, 2f, -0.01f, false
                );
                lblTitle.Label = CustomColors.GetRTFColorString(this.title, CustomColors.GoldColor);
                this.EntityManager.Add(lblTitle);
            }
            
            //message
            LabelAndBackground lblMessage = new LabelAndBackground(
                new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.50f, WaveServices.ViewportManager.VirtualHeight * 0.445f),
                CustomLayers.BackAlphaLayer, null, 1.5f, -0.01f, false
            );
            // The message is used as given and is not coloured, so callers may embed their own
            // colour markup, as QuitGameScene does.
            lblMessage.Label = this.message;
            this.EntityManager.Add(lblMessage);

            if (this.isInfoType)
            {
                //OK button
                ButtonWithLabelEntity btnLater = new ButtonWithLabelEntity(
                    new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.50f, WaveServices.ViewportManager.VirtualHeight * 0.56f),
                    CustomLayers.BackAlphaLayer, Atlas.InGameGUI.bt_apply_effects, Atlas.InGameGUI.bt_apply_effects_pressed, null, 1.5f, -0.01f, 0.3f, true);
                btnLater.Label = CustomColors.GetRTFColorString("OK", CustomColors.White);
                btnLater.ButtonTap += (o, e) =>
                {
                    // With no okAction the tap falls back to NavigatedBack, which tries
                    // cancelAction and then CloseScene.
                    if (this.okAction != null)
                        this.okAction();
                    else
                        this.NavigatedBack();
                };
                this.EntityManager.Add(btnLater);
            }
            else
            {
                // CANCEL and QUIT sit at 35% and 65% across, placed evenly around the centre line.
                ButtonWithLabelEntity btnLater = new ButtonWithLabelEntity(
                    new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.35f, WaveServices.ViewportManager.VirtualHeight * 0.56f),
                    CustomLayers.BackAlphaLayer, Atlas.InGameGUI.bt_apply_effects, Atlas.InGameGUI.bt_apply_effects_pressed, null, 1.5f, -0.01f, 0.3f, true);
                btnLater.Label = CustomColors.GetRTFColorString("CANCEL", CustomColors.White);
                btnLater.ButtonTap += (o, e) =>
                {
                    if (this.cancelAction != null)
                        this.cancelAction();
                };
                this.EntityManager.Add(btnLater);

                ButtonWithLabelEntity btnQuit = new ButtonWithLabelEntity(
                    new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.65f, WaveServices.ViewportManager.VirtualHeight * 0.56f),
                    CustomLayers.BackAlphaLayer, Atlas.InGameGUI.bt_apply_effects, Atlas.InGameGUI.bt_apply_effects_pressed, null, 1.5f, -0.01f, 0.3f, true);
                btnQuit.Label = CustomColors.GetRTFColorString("QUIT", CustomColors.White);
                btnQuit.ButtonTap += (o, e) =>
                {
                    if (this.quitAction != null)
                        this.quitAction();
                };
                this.EntityManager.Add(btnQuit);
            }
        }

        /// <summary>
        /// Used for the back gesture. okAction wins over cancelAction, so an info box never reaches
        /// cancel, and a box with neither callback just closes.
        /// </summary>
        public override void NavigatedBack()
        {
            if (this.okAction != null)
                this.okAction();
            else if (this.cancelAction != null)
                this.cancelAction();
            else
                this.CloseScene();
        }
    }
}
