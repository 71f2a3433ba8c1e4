/*
 * Tutorial step that points at the done button. The button entity is moved into the overlay
 * through AttachEntity and its own touch is switched off while the overlay is shown. A long
 * balloon at the top center writes one message. Then a vertical hand points at the button and a
 * tap closes the overlay, and End turns the button's touch back on.
 */
namespace DBM.Scenes.Tutorial
{
    using DBM.Factories;
    using DBM.Scenes.GamePlay.Entities;
    using System;
    using System.Linq;
    using WaveEngine.Common.Math;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework.Services;

    public class TutorialDoneButtonScene : TutorialBaseScene
    {
        private BalloonEntity balloon;
        /// <summary>
        /// When true, the whole text length is passed as the start offset to the writing animation.
        /// This is the same kind of offset the other tutorial pages use to continue after text that
        /// is already shown.
        /// </summary>
        private bool isReinforcement;
        private DoneButtonEntity doneButton;
        private bool firstMessage;
        private TutorialEnum page;

        /// <summary>
        /// The page message is used only when firstMessage is true. Otherwise the balloon shows the
        /// hit-done-button text.
        /// </summary>
        public TutorialDoneButtonScene(DoneButtonEntity doneButton, bool firstMessage, bool isReinforcement = false, TutorialEnum page = TutorialEnum.page18)
        {
            this.doneButton = doneButton;
            this.firstMessage = firstMessage;
            this.isReinforcement = isReinforcement;
            this.page = page;

            this.AttachEntity(doneButton.Entity);
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            // Switched off so the button ignores taps while the overlay runs. End switches it back
            // on.
            this.doneButton.TouchGestures.IsActive = false;

            float middleScreen = WaveServices.ViewportManager.VirtualWidth * 0.5f;

            // Centered horizontally on the virtual width, for example x 640 for a 1280-wide
            // viewport, at a fixed y of 226.
            this.balloon = BalloonFactory.BubbleLong(new Vector2(middleScreen, 226));
            this.EntityManager.Add(this.balloon);
        }

        protected override void End()
        {
            this.doneButton.TouchGestures.IsActive = true;

            base.End();
        }

        /// <summary>
        /// Sequence: reset the visuals and write the text as a step that can be skipped after a 0.2
        /// s delay. Next, place the hand on the button. Finally, wait for a tap.
        /// </summary>
        protected override ITask CreateFlowTask()
        {
            string firstText;
            var writingBehavior = this.balloon.AnimatedWritingBehavior;

            if (this.firstMessage)
            {
                // Only the first string of the page's message list is used.
                firstText = TutorialStringFactory.Message(this.page).First();
            }
            else
            {
                firstText = TutorialStringFactory.HitDoneButton();
            }

            return TaskFactory
                    .ContinueWith(
                        TaskFactory
                            .ContinueWith(
                                TaskFactory
                                    .AsSkippableTask(
                                        TaskFactory
                                            .Delay(
                                                TaskFactory
                                                    .ContinueWith(
                                                        TaskFactory.CreateActionTask(this, () =>
                                                        {
                                                            this.ClearCommonVisibility();
                                                            this.UpdateCommonVisibility();
                                                        }),
                                                        () => writingBehavior.CreateAnimationTask(firstText, this.isReinforcement ? firstText.Length : 0)),
                                                TimeSpan
                                                    .FromSeconds(0.2))),
                                () =>
                                {
                                    // The button's position is read when this step runs, not when
                                    // the flow is built. A button at (1000, 900) puts the hand at
                                    // (950, 690).
                                    Vector2 doneButtonPosition = this.doneButton.Transform2D.Position;

                                    this.hand1Vertical = true;
                                    this.hand1Flip = true;
                                    this.hand1Position = doneButtonPosition + new Vector2(-50, -210);
                                    this.UpdateCommonVisibility();
                                }),
                        this.CreateBackTapTask());
        }
    }
}
