/*
 * Condition that holds when the owner has strictly fewer cards of the chosen type in hand than at
 * least one opponent; Setup reads the CardTypes name from the first parameter.
 */
using DBMGameModel.Info;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public class OwnerHasFewerThanOpponent : BaseCondition
    {
        [RequiredParameter]
        public CardTypes CardType;

        public OwnerHasFewerThanOpponent(AbilityUnit ability) : base(ability)
        {
        }

        public override bool CheckCondition(GameBoard gameboard)
        {
            bool result = false;
            Boss ownerPlayer = gameboard.GetOwnerPlayer(this.ability.AbilityOwner);
            IEnumerable<Boss> opponents = gameboard.GetOpponents(ownerPlayer);
            foreach (Boss current in opponents)
            {
                // Each opponent is compared on its own, and Any checks rooms and spells
                // separately. An owner with 2 rooms and 5 spells against an opponent with 3 and 1
                // passes on rooms. Equal counts never pass.
                if (this.CardType == CardTypes.Any || this.CardType == CardTypes.Room)
                {
                    result = (result || ownerPlayer.RoomsInHand.Count < current.RoomsInHand.Count);
                }
                if (this.CardType == CardTypes.Any || this.CardType == CardTypes.Spell)
                {
                    result = (result || ownerPlayer.SpellsInHand.Count < current.SpellsInHand.Count);
                }
            }
            return result;
        }

        public override void Setup(string[] parameters)
        {
            this.CardType = (CardTypes)Enum.Parse(typeof(CardTypes), parameters[0]);
        }

        public override string ToString()
        {
            return string.Format("Owner have fewer [{0}] than an opponent", this.CardType);
        }
    }
}
