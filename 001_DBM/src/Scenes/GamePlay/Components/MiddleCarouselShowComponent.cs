/*
 * Front end for the middle carousel. It drives a card slideshow and a card selector found on named
 * child entities, together with the shared open/close animation and a touch-out behavior. A
 * slideshow request is ignored while locked or while the selector is open. A selector request
 * closes any slideshow first and needs only the lock to be off. Each show opens the animated band,
 * and each hide closes it.
 */
using DBM.Common;
using DBM.Common.Entities;
using DBM.Factories;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using System;
using System.Collections.Generic;
using WaveEngine.Framework;
using WaveEngine.Framework.Physics2D;

namespace DBM.Scenes.GamePlay.Components
{
    public class MiddleCarouselShowComponent : Component
    {
        [RequiredComponent] protected TouchOutBehavior touchOutBehavior;
        [RequiredComponent] protected MiddleCarouselAnimationBehavior middleCarouselAnimationBehavior;
        protected CarouselShowComponent carouselShowComponent;
        protected CarouselSelectorShowComponent carouselSelectorShowComponent;

        //Properties
        public bool IsLocked;
        public bool IsCarouselShowVisible
        {
            get
            {
                return this.carouselShowComponent.IsVisible;
            }
        }

        public bool IsCarouselSelectorVisible
        {
            get
            {
                return this.carouselSelectorShowComponent.IsVisible;
            }
        }

        //Events
        public event EventHandler<bool> OnCarouselShowVisibilityChanged
        {
            // Forwards subscriptions to the slideshow component, so it only works once
            // ResolveDependencies has found that child.
            add
            {
                this.carouselShowComponent.OnCarouselShowVisibilityChanged += value;
            }
            remove
            {
                this.carouselShowComponent.OnCarouselShowVisibilityChanged -= value;
            }
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            // Both child entities must exist under these names.
            Entity carouselShowEntity = this.Owner.FindChild("CarouselShowEntity");
            Entity carouselSelectorEntity = this.Owner.FindChild("CarouselSelectorEntity");

            this.carouselShowComponent = carouselShowEntity.FindComponent<CarouselShowComponent>();
            this.carouselSelectorShowComponent = carouselSelectorEntity.FindComponent<CarouselSelectorShowComponent>();
        }

        public void ShowSlideShow(List<LogicCardBase> cardInfos, Entity buttonEntity = null, bool disableAutoSort = false, Dictionary<LogicCardBase, CardDecorator> decoratorDic = null)
        {
            if (this.IsLocked || this.IsCarouselSelectorVisible)
            {
                // Ignored without notice, so callers cannot tell that the slideshow did not open.
                return;
            }

            if (buttonEntity != null)
            {
                RectangleCollider2D collider = buttonEntity.FindComponent<RectangleCollider2D>();
                // Replaces the touch-out colliders with the button's collider. Without a button,
                // the earlier colliders stay.
                this.touchOutBehavior.ResetColliders().AddCollider(collider);
            }

            this.touchOutBehavior.IsActive = true;
            this.middleCarouselAnimationBehavior.IsHidden = false;
            this.carouselShowComponent.ShowSlideShow(cardInfos, disableAutoSort, decoratorDic);
        }

        public void HideSlideShow()
        {
            this.middleCarouselAnimationBehavior.IsHidden = true;
            this.carouselShowComponent.HideSlideShow();
        }

        public void ShowCardSelector(IEnumerable<ILogicCard> optionsProvider, int ammount, bool canBeCanceled, string text, Action<List<LogicCardBase>> callback, CardSelectorType cardSelectorType)
        {
            if (this.IsLocked)
            {
                return;
            }

            this.carouselShowComponent.HideSlideShow();
            // Touch-out is enabled only for selections that can be cancelled.
            this.touchOutBehavior.IsActive = canBeCanceled;
            this.middleCarouselAnimationBehavior.IsHidden = false;
            // The caller's callback runs first, and then the selector and the band are closed.
            Action<List<LogicCardBase>> resultCallback = new Action<List<LogicCardBase>>((result) =>
            {
                callback(result);
                this.HideCardSelector();
            });
            this.carouselSelectorShowComponent.ShowCardSelector(optionsProvider, ammount, canBeCanceled, text, resultCallback, cardSelectorType);
        }

        /// <summary>
        /// Closes the band and the selector together.
        /// </summary>
        public void HideCardSelector()
        {
            this.middleCarouselAnimationBehavior.IsHidden = true;
            this.carouselSelectorShowComponent.HideCardSelector();
        }
    }
}
