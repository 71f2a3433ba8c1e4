/*
 * Builds in-game card entities for a carousel from a list of logic cards and hands each one to the
 * card manager on the same entity. AddCards stores the tutorial flag in a field, which the private
 * hand helper reads. For each card it creates the entity with touch input turned off and then
 * applies an optional decorator. Without a decorator map it instead disables discarded items, and
 * it attaches each card last. DetachAll clears every card through the same manager.
 */
using System;
using System.Collections.Generic;
using DBM.Common;
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Common.Layers;
using DBM.Factories;
using DBM.Resources;

using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Components.Gestures;
using WaveEngine.Components.Graphics2D;
using WaveEngine.Framework;
using WaveEngine.Framework.Animation;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using WaveEngine.Framework.Sound;
using WaveEngine.Framework.UI;
using WaveEngine.Extensions.ITasks;
using DBMGameModel.Logic.Abilities;
using DBM.Extensions;


namespace DBM.Scenes.GamePlay.Components
{
    public class AddCarouselCardsBehavior: Component
    {
        //Attached to card manager

        [RequiredComponent]
        CardManagerComponent cardManagerComponent;

        /// <summary>
        /// Last tutorial flag passed to AddCards, kept so the hand helper can read it for each
        /// card.
        /// </summary>
        private bool isInTutorialMode;

        public AddCarouselCardsBehavior()
        {
        }

        public void AddCards(Vector2 position, IEnumerable<DBMGameModel.Logic.LogicCardBase> logicCardList, bool isInTutorialMode = false, bool disableAutoSort = false, Dictionary<DBMGameModel.Logic.LogicCardBase, CardDecorator> decoratorDic = null)
        {
            // Must be set before the loop because InTutorialModeAddHandsToDiscardCards reads this
            // field rather than a parameter.
            this.isInTutorialMode = isInTutorialMode;
            var gameScene = this.Owner.Scene as GamePlayBaseScene;
            var gameboard = gameScene.gameboard;
            foreach (var newLogicCard in logicCardList)
            {
                var newCard = CardsFactory.CreateInGameCard(newLogicCard, position,
                                                   CustomLayers.CarouselLayer, 0.1f, 0.4f);

                // The carousel takes the touches on its cards
                newCard.TouchGestures.IsActive = false;

                this.InTutorialModeAddHandsToDiscardCards(newCard);

                // A supplied map decides alone: a card missing from a non-null map gets no
                // decoration and no discard check, while a null map falls through to the discard
                // rule below.
                if (decoratorDic != null && decoratorDic.ContainsKey(newLogicCard))
                {
                    var dec = decoratorDic[newLogicCard];
                    switch (dec)
                    {
                        case CardDecorator.Disable:
                            newCard.Attributes.IsCardEnabled = false;
                            break;
                        case CardDecorator.Activable:
                            // Activable cards get the scene's zoom-and-play-ability behavior
                            // added; any other decorator value leaves the card untouched.
                            var behavior = gameScene.CreateZoomCardPlayAbilityBehavior();
                            newCard.Entity.AddComponent(behavior);
                            break;
                        default:
                            break;
                    }
                }
                else if (decoratorDic == null)
                {
                    var owner = gameboard.GetOwnerPlayer(newLogicCard);
                    // Only items that the owning player holds in DiscardItems are disabled;
                    // non-items and cards with no owner stay enabled.
                    if (owner != null && newLogicCard is DBMGameModel.Logic.Item && owner.DiscardItems.Contains(newLogicCard as DBMGameModel.Logic.Item))
                    {
                        newCard.Attributes.IsCardEnabled = false;
                    }
                }

                // Each card is attached inside the loop once its decoration is done, and
                // disableAutoSort is passed through unchanged.
                this.cardManagerComponent.Attach(newCard, disableAutoSort: disableAutoSort);
            }
        }

        public void DetachAll()
        {
            this.cardManagerComponent.RemoveAllCards();
        }

        private void InTutorialModeAddHandsToDiscardCards(CardEntity card)
        {
            if (this.isInTutorialMode)
            {
                // Only these two card numbers get the pointing hand, and only while tutorial mode
                // is on.
                if (card.Attributes.LogicCard.CardNumber == "BMA026" || card.Attributes.LogicCard.CardNumber == "BMA055")
                {
                    // The hand becomes a child of the card, so the (-50, 400) position and the
                    // -PiOver2 rotation are relative to the card entity.
                    var tutorialArrow = TutorialFactory.CreateTutorialHand(new Vector2(-50, 400),
                                                          CustomLayers.CarouselLayer,
                                                          -MathHelper.PiOver2,
                                                          false,
                                                          -0.00001f);
                    // A 0.5 s fade behavior is added, and the jumping behavior that comes from the
                    // factory is started before the hand is parented to the card.
                    tutorialArrow.AddComponent(new WaveEngine.Extensions.Behaviors.FadeBehavior(TimeSpan.FromSeconds(0.5)));
                    var jumpingBehavior = tutorialArrow.FindComponent<WaveEngine.Extensions.Behaviors.JumpingBehavior>();
                    jumpingBehavior.DoEffect();
                    card.Entity.AddChild(tutorialArrow);               
                }
            }
        }       
    }
}
