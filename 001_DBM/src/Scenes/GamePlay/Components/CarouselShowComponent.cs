/*
 * Shows and hides a slide show of cards through ShowHideTaskComponent. Showing makes the owner
 * visible, raises the visibility event, fades in and then adds the cards. Hiding fades out, hides
 * the owner, detaches the cards and raises the event again.
 */
using System;
using System.Collections.Generic;

using DBM.Extensions;

using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;

using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.Components
{
    public class CarouselShowComponent : ShowHideTaskComponent
    {
        [RequiredComponent]
        protected WaveEngine.Extensions.Behaviors.FadeBehavior fadeBehavior;

        [RequiredComponent]
        protected AddCarouselCardsBehavior addCardsBehavior;

        public event EventHandler<bool> OnCarouselShowVisibilityChanged;

        /// <summary>
        /// disableAutoSort and decoratorDic are passed to AddCards unchanged; the cards are added
        /// right after the fade-in, with no extra delay.
        /// </summary>
        public void ShowSlideShow(List<LogicCardBase> cardInfos, bool disableAutoSort = false,
                                  Dictionary<LogicCardBase, CardDecorator> decoratorDic = null)
        {
            var showTask = TaskFactory.CreateTask(this.scene, () =>
            {
                this.Owner.IsVisible = true;

                var cardPosition = new Vector2(0, WaveServices.ViewportManager.VirtualHeight);

                this.RaiseVisibilityChange();

                return this.fadeBehavior.CreateFadeInTask().ContinueWith(() =>
                       {
                           this.addCardsBehavior.AddCards(cardPosition, cardInfos, false, disableAutoSort, decoratorDic);
                       });
            });

            this.Show(showTask);
        }

        public void HideSlideShow()
        {
            this.Hide();
        }

        protected override ITask CreateDisappearAnimationTask()
        {
            return this.fadeBehavior.CreateFadeOutTask().ContinueWith(() =>
                   {
                       this.Owner.IsVisible = false;
                       this.addCardsBehavior.DetachAll();
                       // The event is raised only after the owner is hidden, so on hide it follows
                       // the fade-out rather than preceding it.
                       this.RaiseVisibilityChange();
                   });
        }

        protected override bool IsVisiblePredicate()
        {
            return this.Owner.IsVisible;
        }

        private void RaiseVisibilityChange()
        {
            if (this.OnCarouselShowVisibilityChanged != null)
            {
                // The event carries the base component's IsVisible value at the moment it is
                // raised.
                this.OnCarouselShowVisibilityChanged(this, this.IsVisible);
            }
        }
    }
}
