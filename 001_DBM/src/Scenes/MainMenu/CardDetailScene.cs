/*
 * Shows one card enlarged over the current screen as a modal layer. CreateScene builds the card at
 * CardPosition and OriginalScale, and lets a tap on either the card or the dimmed back panel close
 * the scene. Start then moves the card to the viewport centre and scales it to 1.8 over 0.2
 * seconds. A tap or a back navigation runs GoBackAnimation, which reverses the move and the scale
 * and pops the screen context once both finish. CardToShow, CardPosition and OriginalScale must be
 * set before CreateScene runs, because it reads them.
 */
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;
using DBMGameModel.Logic;
using System;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.UI;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Physics2D;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.UI;
using DBMGameModel;
using WaveEngine.Framework.Graphics;
using DBM.Scenes.GamePlay;

namespace DBM.Scenes.MainMenu
{
    public class CardDetailScene : ModalScene
    {
        private CardEntity card;

        public ILogicCard CardToShow { get; set; }
        public Vector2 CardPosition { get; set; }
        public float BackOpacity { get; set; }
        public Vector2 OriginalScale { get; set; }

        private Vector2 middle;

        public CardDetailScene()
        {
            // Only the X component is used, as a uniform scale, both when the card is created and
            // when it shrinks back. 0.85 is the default when the caller does not set one.
            OriginalScale = new Vector2(0.85f);
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // Only depth is cleared, so the screen beneath stays visible behind this modal.
            this.ClearFlags = ClearFlags.Depth;
            TouchGestures backTouchGestures = new TouchGestures();

            // The collider lets the back panel receive touches, so a tap anywhere outside the card
            // also closes the scene.
            this.blackPanel
                .AddComponent(new RectangleCollider2D())
                .AddComponent(backTouchGestures);

            this.card = CardsFactory.CreateInGameCard(CardToShow, CardPosition, CustomLayers.BackAlphaLayer, 0.1f, OriginalScale.X, true);
            this.card.TouchGestures.TouchTap += (s, e) => this.GoBackAnimation();
            this.EntityManager.Add(this.card);

            // Centre of the virtual viewport, used as the target of the opening animation in
            // Start. For example, a 1920x1080 virtual size gives (960, 540).
            this.middle = new Vector2(WaveServices.ViewportManager.VirtualWidth, WaveServices.ViewportManager.VirtualHeight) / 2.0f;

            backTouchGestures.TouchTap += (s, e) => GoBackAnimation();
        }

        private void GoBackAnimation()
        {
            // The flag makes repeated taps, or a back navigation during the closing animation,
            // start it only once, so the context is popped a single time.
            if (!isClosing)
            {
                isClosing = true;
                this.audioService.Play(Audio.Sfx.ui_button_goback, false);

                this.card.MovementBehavior
                .CreateMovementTask(this.CardPosition, TimeSpan.FromSeconds(0.2))
                .AndParallely(this.card.MovementBehavior.CreateScaleMovementTask(OriginalScale.X, TimeSpan.FromSeconds(0.2)))
                .WaitAll()
                .ContinueWith(() => WaveServices.ScreenContextManager.Pop())
                .Run();
            }
        }
        bool isClosing = false;

        protected override void Start()
        {
            base.Start();

            this.card.Attributes.BorderStyle = BorderStyles.Yellow;
            this.audioService.Play(Audio.Sfx.ui_button_select);

            // Movement and scale run in parallel, and WaitAll holds until both have finished.
            this.card.MovementBehavior
                .CreateMovementTask(this.middle, TimeSpan.FromSeconds(0.2))
                .AndParallely(this.card.MovementBehavior.CreateScaleMovementTask(1.8f, TimeSpan.FromSeconds(0.2)))
                .WaitAll()
                .Run();
        }

        public override void NavigatedBack()
        {
            this.GoBackAnimation();
        }

       
    }
}
