/*
 * Shows a caller-supplied message in a long balloon on the carousel layer over a black background
 * mask, then waits for a back tap.
 */
using System;
using DBM.Common.Layers;
using DBM.Factories;
using static DBM.Resources.Sprites;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.Tutorial;
using WaveEngine.Common.Math;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.Tutorial
{
    public class TutorialBossMessage : TutorialBaseScene
    {
        BalloonEntity balloon;
        String message;

        public TutorialBossMessage(String message)
        {
            this.message = message;
        }

        protected override void CreateScene()
        {
			base.CreateScene();

            // Both coordinates scale with the virtual width; for a width of 1000 the balloon is
            // placed at (500, 600).
            var x = WaveServices.ViewportManager.VirtualWidth * .5f;
            var y = WaveServices.ViewportManager.VirtualWidth * .6f;
            this.balloon = BalloonFactory.BubbleLong(new Vector2(x, y), CustomLayers.CarouselLayer);

            EntityManager.Add(balloon);
        }

        protected override ITask CreateFlowTask()
        {
			// The balloon is read when the flow is built, so CreateScene must already have run.
			var writingBehavior = this.balloon.AnimatedWritingBehavior;

            // No hand is placed, and the message is written as a single page without a skippable
            // wrapper.
            return
                  TaskFactory.CreateActionTask(this,
                                               () =>
                                               {
                                                   ClearCommonVisibility();
                                                   this.UpdateCommonVisibility();
                                                   this.backgroundMask = BackgroundMask.mascara_black;
                                               })
                      .ContinueWith(writingBehavior.CreateAnimationTask(this.message))
                      .ContinueWith(this.CreateBackTapTask());
        }
    }
}
