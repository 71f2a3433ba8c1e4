/*
 * Modal dialog with an optional gold title, a message and one or two buttons. The constructor
 * chosen sets the mode: the single-action forms give only an OK button, and the two-action forms
 * add a second button whose action is kept in cancelAction. CreateScene places the entities at
 * fractions of the virtual viewport. It wires each button to pop the current screen context and
 * then invoke its action. The labels come from OkButtonText and CancelButtonText, which default to
 * "OK" and "Cancel" and only take effect if changed before CreateScene runs.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using static DBM.Resources.Atlas;
using DBM.Scenes.GamePlay;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.MainMenu
{
    public class ConfirmationBoxScene : ModalScene
    {
        protected bool isInfoType;

        public string OkButtonText { get; set; }
        public string CancelButtonText { get; set; }

        protected string title;
        protected string message;

        /// <summary>
        /// In the two-action constructors this field receives the parameter named cancelAction, and
        /// cancelAction receives quitAction. The left-hand OK button always runs this field.
        /// </summary>
        protected Action okActionn = null;
        protected Action cancelAction = null;

        /// <summary>
        /// Sets the default button labels. Every other constructor chains here through this(title,
        /// message).
        /// </summary>
        protected ConfirmationBoxScene()
        {
            this.OkButtonText = "OK";
            this.CancelButtonText = "Cancel";
        }

        protected ConfirmationBoxScene(string title, string message)
            : this()
        {
            this.title = title;
            this.message = message;
        }

        public ConfirmationBoxScene(string title, string message, Action okAction)
            :this(title, message)
        {
            this.isInfoType = true;
            this.okActionn = okAction;
        }

        /// <summary>
        /// Passes a null title, which CreateScene treats like an empty one, so no title banner is
        /// drawn.
        /// </summary>
        public ConfirmationBoxScene(string message, Action okAction)
           : this(null, message, okAction)
        {
        }

        public ConfirmationBoxScene(string title, string message, Action cancelAction, Action quitAction)
            : this(title, message)
        {
            this.isInfoType = false;
            this.okActionn = cancelAction;
            this.cancelAction = quitAction;
        }

        public ConfirmationBoxScene(string message, Action cancelAction, Action quitAction)
            : this(null, message, cancelAction, quitAction)
        {
        }


        protected override void CreateScene()
        {
            base.CreateScene();
            this.ClearFlags = ClearFlags.Depth;

            #region Build scene entities

            // The title banner is built only for a non-null, non-empty title, placed at 7% of the
            // viewport height with the text coloured gold.
            if (title != null && title != string.Empty)
            {
                var label = new LabelAndBackground(
                    new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, WaveServices.ViewportManager.VirtualHeight * 0.07f),
                    CustomLayers.BackAlphaLayer, Gradients.bg_txt, 2.0f)
                {
                    Label = CustomColors.GetRTFColorString(title, CustomColors.GoldColor),
                };

                this.EntityManager.Add(label);
            }

            var buttonsPanel = ControlsFactory.CreateBackPanel();
            this.EntityManager.Add(buttonsPanel);


            var question = new LabelAndBackground(
                new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, WaveServices.ViewportManager.VirtualHeight * 0.445f),
                CustomLayers.BackAlphaLayer, null, 1.5f, -0.01f, false)
            {
                Label = message,
            };

            this.EntityManager.Add(question);


            // The OK button sits at 35% of the width and the cancel button at 65%, both at 56% of
            // the height. With a single button, OK therefore stays left of centre.
            var okButton = new ButtonWithLabelEntity(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.35f, WaveServices.ViewportManager.VirtualHeight * 0.56f),
                CustomLayers.BackAlphaLayer, InGameGUI.bt_apply_effects, InGameGUI.bt_apply_effects_pressed, null, 1.5f, -0.01f, 0.3f, true, false)
            {
                Label = CustomColors.GetRTFColorString(OkButtonText, CustomColors.White),
            };

            // With a null OK action the tap does nothing and the dialog stays open. Pop runs
            // before the action, so any context change the action makes happens after this dialog
            // has been removed.
            okButton.ButtonTap += (o, e) => 
            {
                if (this.okActionn != null)
                {
                    WaveServices.ScreenContextManager.Pop();
                    this.okActionn();
                }
            };

            this.EntityManager.Add(okButton);

            // The second button exists only when a second action was given, which the
            // single-action constructors never supply.
            if (this.cancelAction != null)
            {
                var cancelButton = new ButtonWithLabelEntity
                    (new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.65f, WaveServices.ViewportManager.VirtualHeight * 0.56f),
                    CustomLayers.BackAlphaLayer, InGameGUI.bt_apply_effects, InGameGUI.bt_apply_effects_pressed, null, 1.5f, -0.01f, 0.3f, true, false)
                {
                    Label = CustomColors.GetRTFColorString(CancelButtonText, CustomColors.White),
                };
                cancelButton.ButtonTap += (o, e) =>
                     {
                         if (this.cancelAction != null)
                         {
                             WaveServices.ScreenContextManager.Pop();
                             this.cancelAction();
                         }


                     };
                this.EntityManager.Add(cancelButton);
            }
            #endregion
        }
    }
}
