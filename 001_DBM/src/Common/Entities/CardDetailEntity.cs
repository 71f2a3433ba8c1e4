/*
 * Shows an enlarged copy of a card over a darkened backdrop, then animates it back and removes
 * itself. The constructor builds a black panel, a copy of the card at the original's position and
 * scale, and a back button. It then schedules Start on a 0.1-second timer, which moves the copy to
 * the viewport centre, scales it to 1.8 and fades the panel in. A tap on the entity or the button
 * runs GoBackAnimation once, reversing those animations. It then raises Finished, whose handler
 * removes the entity from the scene.
 */
using DBM.Common.Components;
using DBM.Factories;
using static DBM.Resources.Audio;
using DBM.Services;
using System;
using System.Collections.Generic;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;

namespace DBM.Common.Entities
{
    public class CardDetailEntity : BaseDecorator
    {
        /// <summary>
        /// Raised once the closing animations complete; the constructor's handler removes this
        /// entity.
        /// </summary>
        public event System.EventHandler Finished;
        private CardEntity card;
        /// <summary>
        /// Set on the first close so repeated taps cannot restart the animation or raise Finished
        /// twice.
        /// </summary>
        private bool isClosing;

        private Vector2 middle;
        private Vector2 originPosition;
        /// <summary>
        /// Captured from the source card and restored by GoBackAnimation.
        /// </summary>
        private Vector2 originScale;

        private AudioService audioService;

        private FadeBehavior backPanelFade;

        private bool isSelected;

        public CardDetailEntity(CardEntity card)
        {
            // Half the virtual viewport size. For example, 1280x720 gives (640, 360).
            this.middle = new Vector2(WaveServices.ViewportManager.VirtualWidth, WaveServices.ViewportManager.VirtualHeight) / 2;
            audioService = WaveServices.GetService<AudioService>();

            var backPanel = ControlsFactory.CreateBlackBack(Common.Layers.CustomLayers.TopCardsLayer, 0.7f, 0.05f);
            this.backPanelFade = new FadeBehavior(TimeSpan.FromSeconds(0.1));
            backPanel.AddComponent(backPanelFade);
            // Starts transparent so the fade-in in Start reveals it.
            backPanel.FindComponent<Transform2D>().Opacity = 0.0f;

            this.entity = new Entity()
                .AddComponent(new Transform2D() { DrawOrder = -50 })
                .AddComponent(new RectangleCollider2D())
                .AddComponent(new TouchGestures());

            // Taken from the source card's scene, so that card must already be in a scene. The
            // Finished handler later uses it to remove this entity.
            var manager = card.Entity.Scene.EntityManager;
            this.entity.AddChild(backPanel);

            this.originScale = card.Transform2D.Scale;
            this.originPosition = card.Transform2D.Position;

            // The copy is created with the same logic card, position and X scale, so only the X
            // component of the original scale is used.
            this.isSelected = card.Attributes.BorderStyle != BorderStyles.None;

            this.card = CardsFactory.CreateInGameCard(card.Attributes.LogicCard, card.Transform2D.Position,
                Common.Layers.CustomLayers.TopCardsLayer,
                0.1f,
                this.originScale.X, true);

            this.entity.AddChild(this.card.Entity);

            var Backbutton = ControlsFactory.CreateEmptyBackButton(Common.Layers.CustomLayers.TopCardsLayer, 300, 150, -0.1f);

            this.entity.AddChild(Backbutton.Entity);
           
            
            // Both overloads of GoBack funnel the entity tap and the button tap into
            // GoBackAnimation.
            this.entity.FindComponent<TouchGestures>().TouchTap += GoBack;
            Backbutton.ButtonTap += GoBack;
            
            // The card copy and the button share one draw order, separate from the backdrop's.
            Backbutton.Transform2D.DrawOrder = -42.0f;
            this.card.Transform2D.DrawOrder = -42.0f;
            backPanel.FindComponent<Transform2D>().DrawOrder = -40.0f;

            this.Finished += (o, e) =>
            {
                manager.Remove(this);
            };

            // Start reads this.entity.Scene, so the entity must have been added to a scene before
            // this timer fires.
            WaveServices.TimerFactory.CreateTimer("showDetail", TimeSpan.FromSeconds(0.1d), Start);

            
        }

        private void GoBack(object sender, GestureEventArgs e)
        {
            this.GoBackAnimation();
        }

        private void GoBack(object sender, EventArgs e)
        {
            this.GoBackAnimation();
        }

        public void GoBackAnimation()
        {
            if (!isClosing)
            {
                isClosing = true;
                this.audioService.Play(Sfx.ui_button_goback, false);
                // Position and scale run over 0.2 s alongside the panel's 0.1 s fade-out. Finished
                // is raised only after all three complete.
                TaskFactory.CreateParallelTasks(this.entity.Scene,
                    this.card.MovementBehavior.CreateMovementTask(originPosition, TimeSpan.FromSeconds(0.2), false),
                    this.card.MovementBehavior.CreateScaleMovementTask(originScale.X, TimeSpan.FromSeconds(0.2), null),
                    this.backPanelFade.CreateFadeOutTask()
                    ).WaitAll()
                    .ContinueWith(() =>
                    {
                        if (Finished != null)
                        {
                            Finished(this, EventArgs.Empty);
                        }
                    }).Run();
            }
        }

        public void Start()
        {
            // Marks the enlarged copy with a yellow border.
            this.card.Attributes.BorderStyle = BorderStyles.Yellow;
            this.audioService.Play(Sfx.ui_button_select, false);
            // Mirrors GoBackAnimation: move to the centre and scale up over 0.2 s while the
            // backdrop fades in.
            TaskFactory.CreateParallelTasks(this.entity.Scene,
                this.card.MovementBehavior.CreateMovementTask(middle, TimeSpan.FromSeconds(0.2), false),
                this.card.MovementBehavior.CreateScaleMovementTask(1.8f, TimeSpan.FromSeconds(0.2), null),
                this.backPanelFade.CreateFadeInTask()).WaitAll().Run();
        }
    }
}
