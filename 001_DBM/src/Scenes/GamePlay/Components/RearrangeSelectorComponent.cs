/*
 * Lets the player reorder cards by picking two, which are swapped at once. The result returned is
 * every card in the manager, in reverse order.
 */
namespace DBM.Scenes.GamePlay.Components
{
    using DBM.Common.Entities;
    using WaveEngine.Framework.Services;
    using System.Linq;
    using DBMGameModel.Logic;
    using System.Collections.Generic;
    using System;
    using DBM.Common.Components;
    using WaveEngine.Components.Gestures;

    public class RearrangeSelectorComponent : CardSelectorComponent
    {
        public RearrangeSelectorComponent(ButtonBaseEntity buttonEntity) : base(buttonEntity)
        {
        }

        protected override void UpdateSelectedCards(CardEntity newSelectedCard)
        {
            base.UpdateSelectedCards(newSelectedCard);

            // After the second pick the two cards are swapped, hover is turned off, borders are
            // cleared and the selection is emptied, so the next pick starts a new pair.
            if (this.selectedCards.Count == 2)
            {
                this.cardManagerComponent.SwapCards(this.selectedCards[0], this.selectedCards[1]);
                this.cardHoverBehavior.IsHoverActive = false;

                foreach (CardEntity card in this.selectedCards)
                {
                    card.Attributes.BorderStyle = BorderStyles.None;
                }

                this.selectedCards.Clear();
            }
        }

        protected override void TouchGestures_TouchTap(object sender, GestureEventArgs e)
        {
            base.TouchGestures_TouchTap(sender, e);
            // Turns hover back on after the base tap handling, since a swap turns it off.
            this.cardHoverBehavior.IsHoverActive = true;
        }

        protected override List<LogicCardBase> GetSelectedCards()
        {
            // Returns all cards, not only the picked ones; Cast throws if a logic card is not a
            // LogicCardBase.
            return this.cardManagerComponent.Cards.Select(c => c.Attributes.LogicCard).Cast<LogicCardBase>().Reverse().ToList();
        }

        protected override bool IsContinueButtonVisible()
        {
            // The continue button stays visible even when no pair has been picked.
            return true;
        }
    }
}
