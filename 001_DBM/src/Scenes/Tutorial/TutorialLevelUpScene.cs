/*
 * Level-up tutorial. It moves the boss character and the level-up button into the overlay and
 * shows page 30 and then page 31, each with its own long balloon and its own hand layout. The
 * balloon is created while each page's task is being built. Page 31 is built in a continuation
 * after page 30 has finished, so it can remove the balloon that page 30 added. When the overlay
 * closes, both attached entities go back to where they came from.
 */
namespace DBM.Scenes.Tutorial
{
    using DBM.Extensions;
    using DBM.Factories;
    using DBM.Scenes.GamePlay.Entities;
    using System;
    using WaveEngine.Common.Math;
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Services;

    public class TutorialLevelUpScene : TutorialBaseScene
    {
        private BalloonEntity balloon;

        /// <summary>
        /// Both entities are recorded here, before Start moves them.
        /// </summary>
        public TutorialLevelUpScene(Entity bossCharacter, Entity levelUpButton)
        {
            this.AttachEntity(bossCharacter);
            this.AttachEntity(levelUpButton);
        }

        protected override void CreateScene()
        {
            base.CreateScene();
        }

        protected override ITask CreateFlowTask()
        {
            // Page 30 is built right away, in Start. Page 31 is built only after page 30 has
            // finished.
            return TaskFactory
                            .ContinueWith(
                                this.CreateShowTextTask(TutorialEnum.page30),
                            () => this.CreateShowTextTask(TutorialEnum.page31));
        }

        /// <summary>
        /// Unlike the intro pages, both hands default to Zero, meaning hidden, so a hand shows only
        /// where a case sets it.
        /// </summary>
        private ITask CreateShowTextTask(TutorialEnum pageEnum, ITask finishTask = null)
        {
            Vector2 nextHand1Position = Vector2.Zero;
            Vector2 nextHand2Position = Vector2.Zero;
            Vector2 nextBackgroundMaskPosition = Vector2.Zero;
            DBM.Resources.Sprites.BackgroundMask nextBackgroundMask = DBM.Resources.Sprites.BackgroundMask.mascara_black;

            var texts = TutorialStringFactory.Message(pageEnum);
            string firstText = texts[0];
            string secondText = string.Empty;
            if (texts.Count > 1)
            {
                secondText = texts[1];
            }

            switch (pageEnum)
            {
                case TutorialEnum.page30:
                    // The balloon is created and added while the task is being built, not when the
                    // step runs, so it is visible before its text is written.
                    this.balloon = BalloonFactory.BubbleLong(new Vector2(WaveServices.ViewportManager.VirtualWidth * 0.5f, 400));
                    this.EntityManager.Add(this.balloon);

                    // Only one hand is used for this page, placed 150 units in from the limited
                    // left edge at y 640.
                    nextHand1Position = new Vector2(ViewportManagerExtensions.LimitedLeftEdge(WaveServices.ViewportManager) + 150, 640);
                    break;
                case TutorialEnum.page31:
                    // The balloon from page 30 is removed and replaced. writingBehavior below is
                    // read from the new balloon.
                    this.EntityManager.Remove(this.balloon);
                    // Uses the plain LeftEdge: with LeftEdge at 0 the balloon goes to (500, 580).
                    // With a limited right edge of 1280, the hands go to (885, 950) and (730,
                    // 780).
                    this.balloon = BalloonFactory.BubbleLong(new Vector2(WaveServices.ViewportManager.LeftEdge + 500, 580));
                    this.EntityManager.Add(this.balloon);
                    nextHand1Position = new Vector2(ViewportManagerExtensions.LimitedRightEdge(WaveServices.ViewportManager) - 395, 950);
                    nextHand2Position = new Vector2(ViewportManagerExtensions.LimitedRightEdge(WaveServices.ViewportManager) - 550, 780);
                    break;
            }

            var writingBehavior = this.balloon.AnimatedWritingBehavior;
            return TaskFactory
                    .ContinueWith(
                        TaskFactory.ContinueWith(
                            TaskFactory.ContinueIfCondition(
                                TaskFactory.ContinueIfCondition(
                                    TaskFactory
                                        .AsSkippableTask(
                                            TaskFactory
                                                .Delay(
                                                    TaskFactory.ContinueWith(
                                                        TaskFactory
                                                            .CreateActionTask(this, () =>
                                                            {
                                                                this.ClearCommonVisibility();
                                                                this.backgroundMaskPosition = nextBackgroundMaskPosition;
                                                                this.backgroundMask = nextBackgroundMask;
                                                                this.UpdateCommonVisibility();
                                                            }),
                                                        () => writingBehavior.CreateAnimationTask(firstText, 0)),
                                                    TimeSpan.FromSeconds(0.2))),
                                    () => finishTask != null,
                                    finishTask),
                                () => !string.IsNullOrEmpty(secondText),
                                writingBehavior.CreateAnimationTask(firstText + secondText, firstText.Length)),
                        () =>
                        {
                            // Both hands are applied together. On page 30 hand2 stays Zero and is
                            // therefore hidden.
                            this.hand1Position = nextHand1Position;
                            this.hand2Position = nextHand2Position;
                            this.UpdateCommonVisibility();
                        }),
                    this.CreateBackTapTask());
        }
    }
}
