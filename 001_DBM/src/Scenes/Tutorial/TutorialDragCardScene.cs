/*
 * Drives one tutorial step about dragging a card. The constructor finds the card entity in the
 * hand that holds the given logic card. CreateScene adds a balloon and, when asked, a looping drag
 * hand that starts hidden. CreateFlowTask then writes the message into the balloon, points the
 * common tutorial hand above the card, reveals the drag hand and waits for a back tap. The hand's
 * card hover is switched off while the scene is built and switched back on in End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.Tutorial.Behaviors;
using DBM.Scenes.Tutorial.Components;
using DBMGameModel.Logic;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.Tutorial
{
    /// <summary>
    /// Points at the card of the hand the player has to drag (a room to a dungeon slot, a spell to a hero)
    /// and, if asked, shows a hand dragging it up (to the hero when there is one).
    /// </summary>
    public class TutorialDragCardScene : TutorialBaseScene
    {
        private BalloonEntity balloon;
        private Entity dragHand;
        private HandEntity hand;
        private CardEntity entityCard;
        private HeroCardEntity hero;
        private TutorialEnum page;
        private bool showDraggingHandCardUp;

        public TutorialDragCardScene(HandEntity hand, ILogicCard card, TutorialEnum page, HeroCardEntity hero = null, bool showDraggingHandCardUp = false)
        {
            this.hand = hand;
            this.page = page;
            this.hero = hero;
            this.showDraggingHandCardUp = showDraggingHandCardUp;
            // Null when no card in the hand holds this logic card; CardPosition then falls back to
            // the hand's own position.
            this.entityCard = hand.CardManagerComponent.AllCards.FirstOrDefault(c => c.Attributes.LogicCard == card);

            this.AttachEntity(hand.Entity);
            if (hero != null)
            {
                this.AttachEntity(hero.Entity);
            }
        }

        protected override void CreateScene()
        {
            base.CreateScene();
            // Turned back on in End, so these two must stay paired.
            this.hand.CardHoverBehavior.IsActive = false;

            var x = WaveServices.ViewportManager.VirtualWidth * .5f;
            // With a hero the balloon sits lower, at 55% of the virtual height (550 of 1000)
            // instead of 30% (300).
            var y = WaveServices.ViewportManager.VirtualHeight * (this.hero != null ? .55f : .3f);
            this.balloon = BalloonFactory.BubbleLong(new Vector2(x, y));
            this.EntityManager.Add(this.balloon);

            if (this.showDraggingHandCardUp)
            {
                Vector2 from = this.CardPosition();
                // With no hero the drag hand goes straight up, 450 units above the card.
                Vector2 to = this.hero != null ? this.hero.Transform2D.Position : from - new Vector2(0, 450);
                this.dragHand = TutorialFactory.CreateTutorialHand(from, CustomLayers.SidePanelLayer, 0.0, false, -100)
                                               .AddComponent(new DragHandBehavior(from, to));
                // Kept hidden until the last step of the flow shows it.
                this.dragHand.IsVisible = false;
                this.EntityManager.Add(this.dragHand);
            }
        }

        protected override void End()
        {
            this.hand.CardHoverBehavior.IsActive = true;

            base.End();
        }

        protected override ITask CreateFlowTask()
        {
            List<string> messagePages = TutorialStringFactory.Message(this.page);
            // The message needs at least one page; an empty list throws here.
            string firstText = messagePages[0];
            string secondText = messagePages.Count > 1 ? messagePages[1] : string.Empty;

            AnimatedWritingBehavior writingBehavior = this.balloon.AnimatedWritingBehavior;

            return TaskFactory.CreateActionTask(this,
                                                () =>
                                                {
                                                    ClearCommonVisibility();
                                                    this.UpdateCommonVisibility();
                                                })
                              .ContinueWith(() => writingBehavior.CreateAnimationTask(firstText))
                              .Delay(TimeSpan.FromSeconds(0.2f))
                              .AsSkippableTask()
                              .ContinueIfCondition(() => !string.IsNullOrEmpty(secondText), writingBehavior.CreateAnimationTask(firstText + secondText, firstText.Length))
                              .ContinueWith(() =>
                              {
                                  this.hand1Vertical = true;
                                  this.hand1Flip = true;
                                  // Points the common hand 220 units above the card, or above the
                                  // hand when the card was not found.
                                  this.hand1Position = this.CardPosition() + new Vector2(0, -220);
                                  this.UpdateCommonVisibility();

                                  if (this.dragHand != null)
                                  {
                                      this.dragHand.IsVisible = true;
                                  }
                              })
                              .ContinueWith(this.CreateBackTapTask());
        }

        private Vector2 CardPosition()
        {
            return this.entityCard != null ? this.entityCard.Transform2D.Position : this.hand.Transform2D.Position;
        }
    }
}
