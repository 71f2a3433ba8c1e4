/*
 * Condition that holds when some opponent has at least Number more cards of the chosen type in
 * hand than the owner. Setup reads Number, then a CardTypes name.
 */
using DBMGameModel.Info;
using System;
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public class OpponnentHasMoreThanInHand : BaseCondition
    {
        [RequiredParameter]
        public int Number;

        [RequiredParameter]
        public CardTypes CardType;

        public OpponnentHasMoreThanInHand(AbilityUnit ability) : base(ability)
        {
        }

        public override bool CheckCondition(GameBoard gameboard)
        {
            bool result = false;
            Boss ownerPlayer = gameboard.GetOwnerPlayer(base.ability.AbilityOwner);
            foreach (Boss current in gameboard.GetOpponents(ownerPlayer))
            {
                // Any tests rooms and spells separately, not their sum. An opponent with 3 rooms
                // and 2 spells against an owner with 1 and 1, at Number 3, fails, since the
                // differences 2 and 1 are both below 3. A CardType other than Any, Room or Spell
                // never passes.
                if (this.CardType == CardTypes.Any || this.CardType == CardTypes.Room)
                {
                    result = (result || current.RoomsInHand.Count - ownerPlayer.RoomsInHand.Count >= this.Number);
                }
                if (this.CardType == CardTypes.Any || this.CardType == CardTypes.Spell)
                {
                    result = (result || current.SpellsInHand.Count - ownerPlayer.SpellsInHand.Count >= this.Number);
                }
            }
            return result;
        }

        public override void Setup(string[] parameters)
        {
            this.Number = int.Parse(parameters[0]);
            this.CardType = (CardTypes)Enum.Parse(typeof(CardTypes), parameters[1]);
        }

        public override string ToString()
        {
            return string.Format("Opponnet has at least [{0}] [{1}] cards more than you", this.Number, this.CardType);
        }
    }
}
