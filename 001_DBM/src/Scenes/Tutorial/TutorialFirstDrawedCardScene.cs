/*
 * Guides the player through the first drawn card. The constructor finds one specific card in the
 * given hand, turns off hover for the hand and move handling for that card, and attaches the hand
 * entity. CreateScene enables that card and adds a balloon. The flow writes the page19_a text and
 * then points a hand at the card area. End reverses these changes: it disables the card and turns
 * hover and movement back on.
 */
using System.Linq;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.Tutorial.Behaviors;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.Tutorial
{
    public class TutorialFirstDrawedCardScene : TutorialBaseScene
    {
        private BalloonEntity balloon;
        private CardEntity entityCard;
		private HandEntity hand;

		private DBM.Scenes.GamePlay.Components.CardMoveBehavior cardMoveBehavior;

        public TutorialFirstDrawedCardScene(HandEntity hand)
        {
			this.hand = hand;
			// Takes the first card whose logic card number equals the given code; the result is
			// used directly below, so the hand must contain such a card.
			this.entityCard = hand.CardManagerComponent.AllCards.FirstOrDefault(c => c.Attributes.LogicCard.CardNumber == "BMA022");
			hand.CardHoverBehavior.IsActive = false;

			this.cardMoveBehavior = this.entityCard.Entity.FindComponent<DBM.Scenes.GamePlay.Components.CardMoveBehavior>();
			// Adds a move behavior when the card has none, so End always has one to re-enable.
			if (this.cardMoveBehavior == null)
			{
				this.cardMoveBehavior = new DBM.Scenes.GamePlay.Components.CardMoveBehavior();
                this.entityCard.Entity.AddComponent(this.cardMoveBehavior);
			}
			this.cardMoveBehavior.IsActive = false;
			this.AttachEntity(hand.Entity);
        }

        protected override void CreateScene()
        {
			base.CreateScene();
            // Enabled for this tutorial only; End sets it back to false.
            this.entityCard.Attributes.IsCardEnabled = true;

			var x = WaveServices.ViewportManager.VirtualWidth * .5f;
			var y = WaveServices.ViewportManager.VirtualHeight * .15f;
            this.balloon = BalloonFactory.BubbleMedium(new Vector2(x, y), CustomLayers.SidePanelLayer);

            EntityManager.Add(this.balloon);
        }

        protected override void End()
        {
            this.entityCard.Attributes.IsCardEnabled = false;
            this.hand.CardHoverBehavior.IsActive = true;
			this.cardMoveBehavior.IsActive = true;

            base.End();
        }

        protected override ITask CreateFlowTask()
        {
			AnimatedWritingBehavior writingBehavior = this.balloon.AnimatedWritingBehavior;

            // Only the first message page of page19_a is used.
            var text = DBM.Factories.TutorialStringFactory.Message(TutorialEnum.page19_a).First();

            // The whole chain up to and including the hand placement is made skippable, and the
            // back tap follows it.
            return   
                TaskFactory.CreateActionTask(this,
                                              () =>
                                              {
                                                  ClearCommonVisibility();
                                                  this.UpdateCommonVisibility();
                                              })
			          .ContinueWith(
			                        () => writingBehavior.CreateAnimationTask(text))
			          .ContinueWith(() =>
			                           {
                                             this.hand1Vertical = true;
											 this.hand1Flip = true;

											 // On a 1280x720 virtual screen the hand lands at
											 // (832, 252).
											 var x = WaveServices.ViewportManager.VirtualWidth * 0.65f;
											 var y = WaveServices.ViewportManager.VirtualHeight * 0.35f;
											 this.hand1Position = new Vector2(x, y);

											 this.hand1Flip = true;
											 this.hand1Vertical = false;
											 UpdateCommonVisibility();
			                           })
			          .AsSkippableTask()
			          .ContinueWith(this.CreateBackTapTask());
        }
    }
}
