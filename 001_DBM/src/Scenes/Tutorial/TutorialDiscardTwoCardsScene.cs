/*
 * Asks the player to discard two cards. A medium balloon on the side panel layer writes the text
 * from TutorialStringFactory.DiscardTwoCards, then a vertical pointing hand appears and the scene
 * waits for a back tap.
 */
using System;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.Tutorial.Behaviors;
using DBM.Scenes.Tutorial.Components;
using static DBM.Resources.Sprites;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using DBM.Scenes.GamePlay;

namespace DBM.Scenes.Tutorial
{
    public class TutorialDiscardTwoCardsScene : TutorialBaseScene
    {
        private BalloonEntity balloon;

        public TutorialDiscardTwoCardsScene(Entity carousell)
        {
        }

        protected override void CreateScene()
        {
			base.CreateScene();

			var x = WaveServices.ViewportManager.VirtualWidth * .5f;
            // Horizontally centred, 200 units from the top.
            this.balloon = BalloonFactory.BubbleMedium(new Vector2(x, 200), CustomLayers.SidePanelLayer);

            EntityManager.Add(this.balloon);
        }

        protected override ITask CreateFlowTask()
        {
			// Unlike the paged scenes, this text comes as one string with no second page.
			String text = DBM.Factories.TutorialStringFactory.DiscardTwoCards();

			AnimatedWritingBehavior writingBehavior = this.balloon.AnimatedWritingBehavior;
            return TaskFactory.CreateActionTask(this,
                                              () =>
                                              {
                                                  ClearCommonVisibility();
                                                  this.UpdateCommonVisibility();
												  this.backgroundMask = BackgroundMask.mascara_black;
                                              })
              .ContinueWith(() => writingBehavior.CreateAnimationTask(text))
              .ContinueWith(() =>
              {
                  // The hand is vertical and not flipped, and it is placed only after the text is
                  // written.
                  this.hand1Vertical = true;
                  this.hand1Flip = false;

				  var x = WaveServices.ViewportManager.VirtualWidth * .5f;
				  // Y is also derived from the virtual width; for a width of 1280 the hand lands
				  // at (640, 512).
				  var y = WaveServices.ViewportManager.VirtualWidth * .4f;
                  this.hand1Position = new Vector2(x, y);

                  this.UpdateCommonVisibility();
              })
              .ContinueWith(this.CreateBackTapTask());
        }
    }
}
