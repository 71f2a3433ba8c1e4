/*
 * Limits card selection in the tutorial to two fixed card numbers and updates the boss hint in the
 * tutorial scene as the player picks. A right pick joins the selection and loses its hand pointer,
 * while a wrong pick only changes the hint. Once both cards are selected, the hint asks the player
 * to continue.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Entities;
    using DBM.Extensions;
    using DBM.Factories;
    using System;
    using System.Linq;
    using WaveEngine.Components.Graphics2D;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Graphics;
    using WaveEngine.Framework.Services;

      /*
     * This component overrides the Selector component in the GamePlayScene to change the text inside the boss icon, in tutorial game 
     * and do some extra animations and changes in things, like remove the hand pointer from the selected card. 
     */
    public class TutorialSelectorComponent : CardSelectorComponent
    {
        private GamePlayTutScene tutorialGameplayScene;

        private readonly string ROOM_TO_DISCARD = "BMA026";
        private readonly string SPELL_TO_DISCARD = "BMA055";

        public TutorialSelectorComponent(ButtonBaseEntity buttonEntity)
            :base(buttonEntity)
        {
        }

        protected override void ResolveDependencies()
        {
            base.ResolveDependencies();

            // Finds the tutorial scene in the current screen context; the hint updates below
            // depend on it being there.
            this.tutorialGameplayScene = WaveServices.ScreenContextManager.CurrentContext.FindScene<GamePlayTutScene>();
        }

        protected override void UpdateSelectedCards(CardEntity newSelectedCard)
        {
            if (IsOneOfTheMustDiscardsInTurial(newSelectedCard.Attributes.LogicCard.CardNumber))
            {
                // Picking a required card that is already selected skips the selection update but
                // still checks the count below.
                if (!this.selectedCards.Contains(newSelectedCard))
                {
                    base.UpdateSelectedCards(newSelectedCard);
                    this.tutorialGameplayScene.BottomDungeon.BossHint = TutorialStringFactory.RigthCardPick();
                    this.RemoveHandPointerFromCard(newSelectedCard);

                }

                if (this.selectedCards.Count == 2)
                {
                    this.tutorialGameplayScene.BottomDungeon.BossHint = TutorialStringFactory.ClickContinue();
                }
            }
            else
            {
                this.tutorialGameplayScene.BottomDungeon.BossHint = TutorialStringFactory.WrongCardPick();
            }
        }

        private void RemoveHandPointerFromCard(CardEntity newSelectedCard)
        {
            // The picked card must have a child tagged HandPointer with a FadeBehavior; the child
            // is removed only after it fades out.
            Entity handEntity = newSelectedCard.Entity.FindChildByTag("HandPointer");
            handEntity.FindComponent<FadeBehavior>().CreateFadeOutTask().ContinueWith(() => newSelectedCard.Entity.RemoveChild(handEntity)).Run();
        }

        private bool IsOneOfTheMustDiscardsInTurial(string cardNumber)
        {
            // Only these two card numbers count as correct picks.
            return cardNumber == this.ROOM_TO_DISCARD || cardNumber == this.SPELL_TO_DISCARD;
        }
    }
}
