/*
 * Shows and hides a card-choice carousel through ShowHideTaskComponent. ShowCardSelector wraps the
 * whole sequence in one task. It raises the visibility event, makes the owner visible, makes sure
 * the attached selector component matches the requested CardSelectorType, fades in, adds the
 * option cards, then chains the selector's selection task. Tutorial mode also starts an overlay
 * scene. Hiding fades every child, then the owner, and finally detaches the cards.
 */
namespace DBM.Scenes.GamePlay.Components
{
    #region Using Statements

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DBM.Common.Components;
    using DBM.Common.Entities;
    using DBM.Common.Layers;
    using DBM.Factories;
    using DBM.Scenes.GamePlay.Entities;
    using DBM.Scenes.Tutorial;

    using DBMGameModel.Logic;

    using WaveEngine.Common.Math;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Services;

    #endregion Using Statements

    public class CarouselSelectorShowComponent : ShowHideTaskComponent
    {
        [RequiredComponent]
        protected FadeBehavior fadeBehavior;

        [RequiredComponent]
        protected AddCarouselCardsBehavior addCardsBehavior;

        private readonly ButtonBaseEntity buttonEntity;

        public CarouselSelectorShowComponent(ButtonBaseEntity buttonEntity)
        {
            this.buttonEntity = buttonEntity;
        }

        public event EventHandler<bool> OnCarouselShowVisibilityChanged;

        /// <summary>
        /// ammount, canBeCanceled, text and callback go unchanged to the selector component's
        /// SetSelectionOptions.
        /// </summary>
        public void ShowCardSelector(IEnumerable<ILogicCard> optionsProvider, int ammount, bool canBeCanceled, string text, Action<List<LogicCardBase>> callback, CardSelectorType cardSelectorType)
        {
            var showTask = TaskFactory.CreateTask(this.scene, () =>
            {
                if (this.OnCarouselShowVisibilityChanged != null)
                {
                    this.OnCarouselShowVisibilityChanged(this, true);
                }

                this.Owner.IsVisible = true;

                // The cards are placed from the point at x 0 and y equal to the virtual viewport
                // height, its bottom edge.
                var cardPosition = new Vector2(0, WaveServices.ViewportManager.VirtualHeight);

                var selectorComponent = this.GetSelectorComponent(cardSelectorType);

                var isInTutorialMode = cardSelectorType.Equals(CardSelectorType.Tutorial);

                var showCards = this.fadeBehavior.CreateFadeInTask().Delay(TimeSpan.FromSeconds(0.5))
                                     .ContinueWith(() =>
                                     {
                                         // optionsProvider is cast only when this step runs, so
                                         // each item must be a LogicCardBase or the cast throws
                                         // then.
                                         var options = optionsProvider.Cast<LogicCardBase>();
                                         this.addCardsBehavior.AddCards(cardPosition, options, isInTutorialMode);
                                     });

                // SetSelectionOptions is called here while the chain is being built; only the task
                // it returns waits for the cards to be added.
                var showCardSelector = showCards.ContinueWith(selectorComponent.SetSelectionOptions(ammount, canBeCanceled, text, callback));

                if (isInTutorialMode)
                {
                    var tutorialGameplayScene =
                        WaveServices.ScreenContextManager.CurrentContext.FindScene<GamePlayTutScene>();
                    var tutorialButtonEntity = BalloonFactory.BubbleMedium("tutorialMessagesBalloon", new Vector2(0, 430), CustomLayers.CarouselLayer);
                    tutorialButtonEntity.IsVisible = false;

                    this.Owner.AddChild(tutorialButtonEntity.Entity);

                    // This chain is started on its own with Run instead of being returned, so it
                    // runs beside the selector chain, 0.9 s after the cards step.
                    showCards.Delay(TimeSpan.FromSeconds(.9))
                        .ContinueWith(
                        () => tutorialGameplayScene.CreateShowTurorialOverSceneTask(
                            new TutorialDiscardTwoCardsScene(this.Owner))).Run();
                }

                return showCardSelector;
            });

            this.Show(showTask);
        }

        private CardSelectorComponent GetSelectorComponent(CardSelectorType cardSelectorType)
        {
            CardSelectorComponent carouselComponent;
            // Passing false to FindComponent allows a subclass match, so a Rearrange, Blind or
            // Tutorial selector is found as well as the base type.
            carouselComponent = this.Owner.FindComponent<CardSelectorComponent>(false);

            if (carouselComponent != null)
            {
                var currentType = carouselComponent.GetType();
                if (this.GetSeletorFromType(currentType) != cardSelectorType)
                {
                    // A mismatching selector is removed by its type and replaced by a new one
                    // built from the requested enum value.
                    carouselComponent = this.CreateSelectorFromEnum(cardSelectorType);

                    this.Owner.RemoveComponent(currentType).AddComponent(carouselComponent).RefreshDependencies();
                }
            }

            return carouselComponent;
        }

        private CardSelectorType GetSeletorFromType(Type selectorType)
        {
            CardSelectorType cardSelectorType;
            // Types are matched exactly; any type not listed, such as TutorialSelectorComponent,
            // maps to Tutorial.
            if (selectorType == typeof(CardSelectorComponent))
            {
                cardSelectorType = CardSelectorType.Default;
            }
            else if (selectorType == typeof(RearrangeSelectorComponent))
            {
                cardSelectorType = CardSelectorType.Rearrange;
            }
            else if (selectorType == typeof(BlindSelectorComponent))
            {
                cardSelectorType = CardSelectorType.Blind;
            }
            else
            {
                cardSelectorType = CardSelectorType.Tutorial;
            }

            return cardSelectorType;
        }

        private CardSelectorComponent CreateSelectorFromEnum(CardSelectorType cardSelectorType)
        {
            CardSelectorComponent carouselComponent;
            switch (cardSelectorType)
            {
                case CardSelectorType.Default:
                    carouselComponent = new CardSelectorComponent(this.buttonEntity);
                    break;
                case CardSelectorType.Rearrange:
                    carouselComponent = new RearrangeSelectorComponent(this.buttonEntity);
                    break;
                case CardSelectorType.Blind:
                    carouselComponent = new BlindSelectorComponent(this.buttonEntity);
                    break;
                case CardSelectorType.Tutorial:
                    carouselComponent = new TutorialSelectorComponent(this.buttonEntity);
                    break;
                // An enum value without its own case gets the base CardSelectorComponent.
                default:
                    carouselComponent = new CardSelectorComponent(this.buttonEntity);
                    break;
            }

            return carouselComponent;
        }

        public void HideCardSelector()
        {
            // Listeners hear about hiding before the hide animation starts, while on show they
            // hear when the show task begins.
            if (this.OnCarouselShowVisibilityChanged != null)
            {
                this.OnCarouselShowVisibilityChanged(this, false);
            }

            this.Hide();
        }

        protected override ITask CreateDisappearAnimationTask()
        {
            return TaskFactory.CreateTask(this.Owner.Scene, () =>
            {
                // Every child must carry a FadeBehavior; all children fade out in parallel and the
                // chain waits for all of them before the owner fades.
                var list = new List<ITask>();
                foreach (var child in this.Owner.ChildEntities)
                {
                    list.Add(
                        child.FindComponent<FadeBehavior>(true)
                            .CreateFadeOutTask());
                }

                return TaskFactory.CreateParallelTasks(this.Owner.Scene, list).WaitAll();
            }).ContinueWith(() =>
                            {
                return this.fadeBehavior.CreateFadeOutTask();
            }).ContinueWith(() =>
                            {
                // Only after both fades is the owner hidden and its cards detached.
                this.Owner.IsVisible = false;
                this.addCardsBehavior.DetachAll();
            });
        }

        protected override bool IsVisiblePredicate()
        {
            return this.Owner.IsVisible;
        }
    }
}
