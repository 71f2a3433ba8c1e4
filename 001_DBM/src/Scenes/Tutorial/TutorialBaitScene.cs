/*
 * Runs two tutorial pages in one balloon next to an attached side panel. During page20 a row of
 * four class icons fades in, and the first step of page21 removes them. CreateScene builds the
 * large balloon that CreateShowTextTask reads while building each page's chain, so the scene must
 * be created before the flow is built. For each page the chain resets the mask, writes the text,
 * optionally runs an extra task, writes a second message page if there is one, points a flipped
 * hand at the left side, and waits for a back tap.
 */
using System;
using System.Collections.Generic;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using static DBM.Resources.Atlas;
using static DBM.Resources.Sprites;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.Tutorial;
using DBM.Scenes.Tutorial.Behaviors;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.Components;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.Tutorial
{
    public class TutorialBaitScene : TutorialBaseScene
    {
        /// <summary>
        /// Icon row created by CreateShowDetailTask; null when no row is shown.
        /// </summary>
        Entity detail;
        BalloonEntity balloon;

        public TutorialBaitScene(Entity sidePanel){
            this.AttachEntity(sidePanel);
        }

        protected override ITask CreateFlowTask()
        {
			// The page21 chain is built inside a lambda, so it is created only when the chain
			// reaches that step after page20.
			return 
                    this.CreateShowTextTask(TutorialEnum.page20, this.CreateShowDetailTask())
					.ContinueWith(() => this.CreateShowTextTask(TutorialEnum.page21));
        }

        protected override void CreateScene()
        {
			base.CreateScene();

			// Fixed position in virtual coordinates; both pages reuse this one balloon.
			this.balloon = BalloonFactory.BubbleLarge(new Vector2(800, 350));

            EntityManager.Add(this.balloon);
        }


        /// <summary>
        /// When given, finishTask runs after the first message page and before the second.
        /// </summary>
        private ITask CreateShowTextTask(TutorialEnum pageEnum, ITask finishTask = null)
        {
			// The hand sits 200 units in from the limited left edge at height 320, and is flipped.
			Vector2 nextHand1Position = new Vector2(WaveEngine.Framework.Services.WaveServices.ViewportManager.LimitedLeftEdge() + 200, 320);

            Vector2 nextBackgroundMaskPosition = Vector2.Zero;

            BackgroundMask nextBackgroundMask = BackgroundMask.mascara_black;

            Boolean handFlip = true;


			List<String> messagePages = TutorialStringFactory.Message(pageEnum);
			String firstText = messagePages[0];
			String secondText = string.Empty;

			if(messagePages.Count > 1){
				secondText = messagePages[1];
			}

			AnimatedWritingBehavior writingBehavior = this.balloon.AnimatedWritingBehavior;

            return
                    TaskFactory.CreateActionTask(this,
                                                  () =>
                                                  {
                                                      // This removal is how page21 clears the icons left
                                                      // by page20; nulling the field lets later checks see
                                                      // the row is gone.
                                                      if (this.detail != null)
                                                      {
                                                          EntityManager.Remove(this.detail);
                                                          this.detail = null;
                                                      }

                                                      ClearCommonVisibility();
                                                      backgroundMaskPosition = nextBackgroundMaskPosition;
                                                      backgroundMask = nextBackgroundMask;
                                                      this.UpdateCommonVisibility();
                                                  })
                             .ContinueWith(() => writingBehavior.CreateAnimationTask(firstText))
                             .Delay(TimeSpan.FromSeconds(0.2f))
                             .AsSkippableTask()
                             // Wait until detail was shown
                             .ContinueIfCondition(() => finishTask != null, finishTask)
							 .ContinueIfCondition(() => !String.IsNullOrEmpty(secondText), writingBehavior.CreateAnimationTask(firstText + secondText, firstText.Length))
                             .ContinueWith(() =>
                                       {
										this.hand1Position = nextHand1Position;
										this.hand1Flip = handFlip;
										this.UpdateCommonVisibility();
                                    })
                              .ContinueWith(this.CreateBackTapTask());
        }


        /// <summary>
        /// The icons are built inside a task, so nothing is created until the chain reaches this
        /// step.
        /// </summary>
        private ITask CreateShowDetailTask()
        {
            return TaskFactory.CreateTask(this, () =>
            {
                // The row starts 240 units left of and 60 units below the balloon's position,
                // fully transparent, at draw order -15.
                Vector2 pos = this.balloon.Entity.FindComponent<Transform2D>().Position +
                                            new Vector2(-240, 60);
                this.detail = new Entity()
                              .AddComponent(new Transform2D { Opacity = 0, DrawOrder = -15, Position = pos})
                              .AddComponent(new FadeBehavior(TimeSpan.FromSeconds(0.5f)));

                EntityManager.Add(this.detail);

                Int32 count = 0;
                Int32 spacing = 160;
                // One Y offset per icon, indexed by count, so the list needs an entry for every
                // icon. With spacing 160 the four icons land at X 0, 160, 320 and 480 and at Y 3,
                // 6, 0 and 6.
                var yposs = new List<Single>{3f, 6f, 0f, 6f};

				var enums = new List<System.Enum>{

					TutorialGUI.icon_fighter,
					TutorialGUI.icon_thief,
					TutorialGUI.icon_cleric,
					TutorialGUI.icon_mage,
				};

                foreach (var enu in enums)
                {
                    Entity icon = new Entity()
                                       .AddComponent(new Transform2D { Origin = Vector2.Center, 
                                                                       LocalX = spacing* count, 
                                                                       LocalY = yposs[count] })
                                       .AddComponent(new SpriteAtlasEnum(enu))
                                       .AddComponent(new SpriteAtlasRenderer(CustomLayers.SidePanelLayer, AddressMode.PointClamp));

                    this.detail.AddChild(icon);

                    count++;
                }

                // The fade can be skipped, so the follow-up sets opacity to 1 to leave the row
                // fully visible; the null check covers the case where the row was already removed.
                return this.detail.FindComponent<FadeBehavior>().CreateFadeInTask()
                                  .AsSkippableTask()
                                  .ContinueWith(() =>
                                                   {
                    if (this.detail != null)
                    {
                        this.detail.FindComponent<Transform2D>().Opacity = 1.0f;
                    }
                });

            });
        }

    }
}
