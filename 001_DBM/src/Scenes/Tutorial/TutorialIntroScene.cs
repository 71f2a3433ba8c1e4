/*
 * Introductory tutorial that shows the King Croak sprite next to a large globe balloon. The first
 * part runs pages 01 to 03. The second part runs page 04, then page 05 with a soul loading
 * animation, then page 08 with a wound loading animation. Each page comes from CreateShowTextTask:
 * reset the visuals, write the text, optionally run an extra animation, optionally write more
 * text, then show the hand and wait for a tap.
 */
namespace DBM.Scenes.Tutorial
{
    using DBM.Common.Layers;
    using DBM.Extensions;
    using DBM.Factories;
    using DBM.Resources;
    using static DBM.Resources.Sprites;
    using DBM.Scenes.GamePlay.Components;
    using DBM.Scenes.GamePlay.Entities;
    using System;
    using WaveEngine.Common.Graphics;
    using WaveEngine.Common.Math;
    using WaveEngine.Components.Animation;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.Components;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;

    public class TutorialIntroScene : TutorialBaseScene
    {
        private Entity detail;
        private BalloonEntity balloon;
        private bool isFirstPart;

        /// <summary>
        /// isFirstPart chooses between the two page sequences in CreateFlowTask.
        /// </summary>
        public TutorialIntroScene(bool isFirstPart)
        {
            this.isFirstPart = isFirstPart;
        }

        protected override ITask CreateFlowTask()
        {
            ITask task;

            // Each later page is built inside a continuation lambda, so its task is created only
            // after the previous page has finished.
            if (this.isFirstPart)
            {
                task = TaskFactory
                           .ContinueWith(
                               TaskFactory
                                   .ContinueWith(
                                       this.CreateShowTextTask(TutorialEnum.page01),
                                       () => this.CreateShowTextTask(TutorialEnum.page02)),
                           () => this.CreateShowTextTask(TutorialEnum.page03));
            }
            else
            {
                task = TaskFactory
                            .ContinueWith(
                                TaskFactory.ContinueWith(
                                    this.CreateShowTextTask(TutorialEnum.page04),
                                    () => this.CreateShowTextTask(TutorialEnum.page05, this.CreateSoulLoadingTask())),
                           () => this.CreateShowTextTask(TutorialEnum.page08, this.CreateWoundLoadingTask()));
            }

            return task;
        }

        protected override void CreateScene()
        {
            base.CreateScene();

            this.balloon = BalloonFactory.BubbleGlobeLarge(new Vector2(900, 350));
            this.EntityManager.Add(this.balloon);

            Entity king = this.CreateKingCroack();
            
            this.EntityManager.Add(king);
        }

        /// <summary>
        /// Defaults to a hand at (800, 485) and a black mask at the origin. Pages 05 and 08 instead
        /// place the hand and a cut-out mask relative to the limited right edge. With that edge at
        /// 1280, page 05 puts the hand at (885, 640) and the mask at (841, 528).
        /// </summary>
        private ITask CreateShowTextTask(TutorialEnum pageEnum, ITask finishTask = null)
        {
            Vector2 nextHand1Position = new Vector2(800, 485);
            Vector2 nextBackgroundMaskPosition = Vector2.Zero;
            BackgroundMask nextBackgroundMask = BackgroundMask.mascara_black;

            var texts = TutorialStringFactory.Message(pageEnum);
            string firstText = texts[0];
            // A message may have one or two strings. The second stays empty when only one exists,
            // which skips the extra writing step below.
            string secondText = string.Empty;
            if (texts.Count > 1)
            {
                secondText = texts[1];
            }

            switch (pageEnum)
            {
                case TutorialEnum.page05:
                    nextHand1Position = new Vector2(ViewportManagerExtensions.LimitedRightEdge(WaveServices.ViewportManager) - 395, 640);
                    nextBackgroundMask = BackgroundMask.mascara_00;
                    nextBackgroundMaskPosition = new Vector2(ViewportManagerExtensions.LimitedRightEdge(WaveServices.ViewportManager) - 439, 528);
                    break;

                case TutorialEnum.page08:
                    nextHand1Position = new Vector2(ViewportManagerExtensions.LimitedRightEdge(WaveServices.ViewportManager) - 395, 580);
                    nextBackgroundMaskPosition = new Vector2(ViewportManagerExtensions.LimitedRightEdge(WaveServices.ViewportManager) - 439, 442);
                    nextBackgroundMask = BackgroundMask.mascara_00;
                    break;
            }

            var writingBehavior = this.balloon.AnimatedWritingBehavior;
            // The optional step and the second writing task are built here together with the page.
            // The conditions decide later whether they run, depending on whether finishTask is
            // non-null and whether secondText is non-empty.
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
                                                                // Removes the loading animation left by the previous
                                                                // page, so it disappears when the next page starts.
                                                                if (this.detail != null)
                                                                {
                                                                    this.EntityManager.Remove(this.detail);
                                                                    this.detail = null;
                                                                }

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
                            // The hand appears only after all the text and any extra animation are
                            // done, just before the wait for a tap.
                            this.hand1Position = nextHand1Position;
                            this.UpdateCommonVisibility();
                        }),
                    this.CreateBackTapTask());
        }

        /// <summary>
        /// The entity is created inside the delegate given to CreateTask, so it appears only when
        /// the task factory invokes it. The task returned is the component's own animation.
        /// </summary>
        private ITask CreateSoulLoadingTask()
        {
            return TaskFactory.CreateTask(this, () =>
            {
                var gp = new SoulLoadingComponent(10);

                // Stored in detail so the next page's reset step can remove it.
                this.detail = new Entity("DetailEntity")
                                .AddComponent(new Transform2D()
                                {
                                    Origin = Vector2.Center,
                                    Position = new Vector2(690, 385),
                                    DrawOrder = -26f
                                })
                                .AddComponent(gp);
                this.EntityManager.Add(this.detail);

                return gp.CreateAnimationTask();
            });
        }

        /// <summary>
        /// Follows the same pattern as CreateSoulLoadingTask, with a different component and
        /// position. It also stores the entity in detail.
        /// </summary>
        private ITask CreateWoundLoadingTask()
        {
            return TaskFactory.CreateTask(this, () =>
            {
                var wp = new WoundLoadingComponent(5);

                this.detail = new Entity("DetailEntity")
                    .AddComponent(new Transform2D()
                        {
                            Origin = Vector2.Center,
                            Position = new Vector2(750, 347),
                            DrawOrder = -26f
                        })
                    .AddComponent(wp);
                this.EntityManager.Add(this.detail);

                return wp.CreateAnimationTask();
            });
        }

        /// <summary>
        /// Builds a large, mirrored, idle-animated sprite. PointClamp sampling keeps pixels sharp
        /// when the sprite is scaled up by 8.7.
        /// </summary>
        private Entity CreateKingCroack()
        {
            var king = new Entity()
                .AddComponent(new Transform2D()
                {
                    Position = new Vector2(100, 343),
                    LocalDrawOrder = -0.5f,
                    Scale = new Vector2(8.7f),
                    Effect = SpriteEffects.FlipHorizontally
                })
                .AddComponent(new SpriteAtlasEnum(DBM.Resources.Atlas.KingcroakAnim.frame_01));

            var king_animation = new Animation2D();
            king_animation.CurrentAnimation = "Idle";
            king_animation.PlayAutomatically = true;

            return king.AddComponent(king_animation)
                       .AddComponent(new SpriteAtlasRenderer(CustomLayers.BackAlphaLayer, AddressMode.PointClamp));
        }
    }
}
