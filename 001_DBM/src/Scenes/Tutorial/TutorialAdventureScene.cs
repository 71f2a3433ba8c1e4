/*
 * Shows one adventure-phase tutorial page, chosen by a TutorialEnum value from page22 to page29,
 * over entities handed in by the caller. The constructor stores the page and attaches the optional
 * entities. CreateFlowTask places a balloon and a pointing hand for that page, then builds a task
 * chain: reset the shared visibility state, write the first message page, optionally write the
 * second page, place the hands, then wait for a back tap. Hand and mask settings are computed
 * first into locals and are copied into the base-class fields only after the text has been
 * written.
 */
using System;
using System.Collections.Generic;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Extensions;
using DBM.Factories;
using static DBM.Resources.Sprites;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.Tutorial;
using DBM.Scenes.Tutorial.Behaviors;
using DBM.Scenes.Tutorial.Components;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Extensions.Behaviors;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace DBM.Scenes.Tutorial
{
    public class TutorialAdventureScene : TutorialBaseScene
    {
        /// <summary>
        /// Created in CreateFlowTask for the current page; its writing behavior animates both
        /// message pages.
        /// </summary>
        BalloonEntity balloon;
        TutorialEnum pageEnum;
        /// <summary>
        /// When true, each text animation is started with the full length of its text instead of
        /// the count already shown.
        /// </summary>
        Boolean isReinforcement;
        /// <summary>
        /// Read only on page23, where the balloon and hand are placed relative to its position.
        /// </summary>
        SlotRoomCardEntity roomCard;

        Entity entity1;
        /// <summary>
        /// Its Transform2D position anchors the balloon and hand on page25 and page26.
        /// </summary>
        Entity entity2;

        /// <summary>
        /// Each optional argument is attached only when non-null; the time bar is attached but not
        /// kept in a field.
        /// </summary>
        public TutorialAdventureScene(TutorialEnum pageEnum,
                                      Entity entity1 = null, Entity entity2 = null,
                                      SlotRoomCardEntity thirdRoom = null,
                                      Boolean isReinforcement = true,
                                      ProgressBarEntity adventureTimeBar=null)
            : base()
        {
            this.pageEnum = pageEnum;
            this.isReinforcement = isReinforcement;

            if (entity1 != null)
            {
                this.entity1 = entity1;
                this.AttachEntity(entity1);
            }
            if (entity2 != null)
            {
                this.entity2 = entity2;
                this.AttachEntity(entity2);
            }

            if (thirdRoom != null)
            {
                this.roomCard = thirdRoom;
                this.AttachEntity(thirdRoom.Entity);
            }
            if (adventureTimeBar != null)
            {
                this.AttachEntity(adventureTimeBar.Entity);
            }
        }

        protected override ITask CreateFlowTask()
        {
            
            Vector2 nextHand1Position = Vector2.Zero;
            Vector2 nextHand2Position = Vector2.Zero;
            Vector2 nextBackgroundMaskPosition = Vector2.Zero;

            BackgroundMask nextBackgroundMask = BackgroundMask.mascara_black;

            Boolean nextHand1Flip = false;
            Boolean nextHand2Flip = false;
            Boolean nextHand2Vertical = false;
            Boolean nextHand1Vertical = false;

            // The first message page is indexed directly, so the factory must return at least one
            // page; any pages after the second are ignored.
            List<String> messagePages = TutorialStringFactory.Message(this.pageEnum);
            String firstText = messagePages[0];
            String secondText = string.Empty;

            if(messagePages.Count > 1){
				secondText = messagePages[1];
			}

            // Centre of the virtual screen, used as the default anchor; page25 and page26 replace
            // it with entity2's position.
            Vector2 dialogPosition = new Vector2(WaveEngine.Framework.Services.WaveServices.ViewportManager.VirtualWidth, WaveEngine.Framework.Services.WaveServices.ViewportManager.VirtualHeight) * 0.5f;

            switch (this.pageEnum)
            {
                case TutorialEnum.page22:
                    {
                        this.balloon = BalloonFactory.BubbleLarge(new Vector2(600, 250));

                    	EntityManager.Add(this.balloon);
                        nextHand1Position = new Vector2(320, 700);
                        // Only this page sets a second hand, placed 710 units in from the limited
                        // right edge and flipped.
                        nextHand2Position = new Vector2(WaveEngine.Framework.Services.WaveServices.ViewportManager.LimitedRightEdge() - 710, 490);
						nextHand2Flip = true;
                        break;
                    }

                case TutorialEnum.page23:
                    {
                        // Requires the thirdRoom argument: the balloon sits 350 units above the
                        // card and the hand 250 units to its left.
                        Vector2 cardPosition = this.roomCard.Transform2D.Position;
                        this.balloon = BalloonFactory.BubbleMedium(cardPosition + new Vector2(0, -350));
                        EntityManager.Add(this.balloon);
                        nextHand1Position = cardPosition + new Vector2(-250, 0);

                        break;
                    }

                case TutorialEnum.page24:
                    {
                        this.balloon = BalloonFactory.BubbleLong(dialogPosition + new Vector2(0, -350));
                        EntityManager.Add(this.balloon);

                        // On a 1280x720 virtual screen the centre is (640, 360), which puts the
                        // balloon at (640, 10) and the hand at (340, 520).
                        nextHand1Position = dialogPosition + new Vector2(-300, 160);
                        
                        break;
                    }
                case TutorialEnum.page25:
                    {
						// Requires entity2 to carry a Transform2D: the balloon is 550 units left
						// of it and the hand 200 units left of it.
						dialogPosition = entity2.FindComponent<Transform2D>().Position;
                        this.balloon = BalloonFactory.BubbleMedium(dialogPosition + new Vector2(-550, 100));
                        EntityManager.Add(this.balloon);

                        nextHand1Position = dialogPosition + new Vector2(-200, 50);
                        break;
                    }
                case TutorialEnum.page26:
                    {
                        // Same anchoring as page25, with the balloon and hand each 100 units
                        // lower.
                        dialogPosition = entity2.FindComponent<Transform2D>().Position;
                        this.balloon = BalloonFactory.BubbleMedium(dialogPosition + new Vector2(-550, 200));
                        EntityManager.Add(this.balloon);

                        nextHand1Position = dialogPosition + new Vector2(-200, 150);
                        break;
                    }
                case TutorialEnum.page27:
                    {
						this.balloon = BalloonFactory.BubbleLong(dialogPosition + new Vector2(dialogPosition.X, 750));
                        EntityManager.Add(this.balloon);

						nextHand1Position = new Vector2(475, 466);
                        break;
                    }
                case TutorialEnum.page28:
                    {
						this.balloon = BalloonFactory.BubbleLong(dialogPosition - new Vector2(0 ,400));
                        EntityManager.Add(this.balloon);

                        nextHand1Position = new Vector2(440, 320);
                        break;
                    }
                case TutorialEnum.page29:
                    {
						// Balloon at 1.2 times the centre X near the top; this is the only page
						// that makes the first hand vertical.
						this.balloon = BalloonFactory.BubbleLong(new Vector2(dialogPosition.X * 1.2f, 150));
						nextHand1Position = new Vector2(200, 350);
                        nextHand1Vertical = true;
                        EntityManager.Add(this.balloon);
                        break;
                    }
            }

            // Read here, so the switch must have created a balloon for the page.
            AnimatedWritingBehavior writingBehavior = this.balloon.AnimatedWritingBehavior;
            // With isReinforcement true, each write starts at its full length, e.g. 30 for a
            // 30-character first page. Otherwise the first write starts at 0 and the combined
            // write starts at the first page's length. Everything up to the 0.2 s delay is made
            // skippable, and the second write is appended only when a second page exists.
            return TaskFactory.CreateActionTask(this,
                                                () =>
                                                {
                                                    // Resets the shared state before the page is drawn;
                                                    // in this scene the mask is always black at
                                                    // Vector2.Zero.
                                                    ClearCommonVisibility();
                                                    this.UpdateCommonVisibility();

                                                    Vector2 nextPosition = nextBackgroundMaskPosition;
                                                    this.backgroundMaskPosition = nextPosition;
                                                    this.backgroundMask = nextBackgroundMask;
                                                })
                                            .ContinueWith(() => writingBehavior.CreateAnimationTask(firstText, this.isReinforcement ? firstText.Length : 0))
                                            .Delay(TimeSpan.FromSeconds(0.2f))
                                            .AsSkippableTask()
                                            .ContinueIfCondition(() => !String.IsNullOrEmpty(secondText), writingBehavior.CreateAnimationTask(firstText + secondText, this.isReinforcement ? (firstText + secondText).Length : firstText.Length))
                                            .ContinueWith(() => 
                                                          {
                                                              // Hands are set only after the text is written;
                                                              // UpdateCommonVisibility is then called again with
                                                              // the new values.
                                                              this.hand1Position = nextHand1Position;
                                                              this.hand2Position = nextHand2Position;

											                  this.hand1Flip = nextHand1Flip;
											                  this.hand2Flip = nextHand2Flip;
                                                              this.hand2Vertical = nextHand2Vertical;
                                                              this.hand1Vertical = nextHand1Vertical;

											                  this.UpdateCommonVisibility();
                                                          })
                                            .ContinueWith(this.CreateBackTapTask());
        }
    	
    }
}
