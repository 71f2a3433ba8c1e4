/*
 * Shows and hides a panel that slides in from the limited right edge of the viewport. ShowPanel
 * passes the appear task to the base Show: it makes the owner visible, plays the slide-down sound,
 * puts it at the right edge, then fades it in while it moves 498 units left. The disappear task
 * plays the slide-up sound, fades the panel out while it moves back to the edge, and hides the
 * owner once both end.
 */
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Framework.Animation;

using DBM.Services;
using static DBM.Resources.Audio;
using DBM.Extensions;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.GamePlay.Components{
    public class ExpandedOpponentShowComponent:ShowHideTaskComponent{

        /// <summary>
        /// How far left of the limited right edge the panel stops.
        /// </summary>
        private const float RIGHT_EDGE_MARGIN = 498;

        [RequiredComponent]
        private MovementBehavior movementBehavior;
        [RequiredComponent]
        private FadeBehavior fadeBehavior;

        private IEasingFunction easingFunction;

        private AudioService audioService;

        protected override void Initialize ()
        {
            base.Initialize ();
            // isInitialized comes from the base class and guards against creating the service and
            // easing twice.
            if (!isInitialized) {

                this.audioService = WaveServices.GetService<AudioService> ();
                this.easingFunction = new CubicEase();
            }
        }

        public void ShowPanel(){
            this.Show (CreateAppearAnimationTask());
        }

        public void HidePanel(){
            this.Hide ();
        }

        /// <summary>
        /// Both parallel animations use the fade duration, so the slide and the fade end together.
        /// </summary>
        private ITask CreateAppearAnimationTask ()
        {

            return this.scene.CreateActionTask (() => 
                {
                    this.Owner.IsVisible = true;
                    this.audioService.Play(Sfx.ui_card_slide_down, false);
                    this.transform2D.X = WaveServices.ViewportManager.LimitedRightEdge();
                })
                .ContinueWith (
                    ()=>this.fadeBehavior.CreateFadeInTask(), 
                    ()=>this.movementBehavior.CreateXMovementTask (WaveServices.ViewportManager.LimitedRightEdge() - RIGHT_EDGE_MARGIN,this.fadeBehavior.Duration,true,this.easingFunction))
                .WaitAll ();
        }

        /// <summary>
        /// The owner is hidden only after both the fade and the slide have finished.
        /// </summary>
        protected override ITask CreateDisappearAnimationTask ()
        {
            return this.scene.CreateActionTask (()=>this.audioService.Play(Sfx.ui_card_slide_up, false))
                .ContinueWith (
                    ()=>this.fadeBehavior.CreateFadeOutTask(), 
                    ()=>this.movementBehavior.CreateXMovementTask (WaveServices.ViewportManager.LimitedRightEdge(),this.fadeBehavior.Duration,true,this.easingFunction))
                .WaitAll().ContinueWith(()
                    =>{
                        this.Owner.IsVisible = false;
                    }); 
        }

        /// <summary>
        /// Only full opacity counts as visible, so a panel that is still fading reads as hidden.
        /// </summary>
        protected override bool IsVisiblePredicate ()
        {
            return this.transform2D.Opacity == 1f;
        }
    }
}
