/*
 * Offers the Spell cards in the board's spell battle cards that belong to any player other than
 * the owner, and takes no parameters. The owner is the boss given to the constructor or, if none
 * was given, is looked up from the ability owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class SpellCardJustPlayed : SingleTargetProvider
    {
        private Boss bossOwner;

        public SpellCardJustPlayed(Boss bossOwner, AbilityUnit ability)
            : this(ability)
        {
            this.bossOwner = bossOwner;
        }

        public SpellCardJustPlayed(AbilityUnit ability)
            : base(ability)
        {
            this.HasOnboardVisibleTargets = true;
        }

        public override void SetParameters(string[] parameters)
        {
            
        }

        public override string ToString()
        {
            return String.Format("Spell Card Just Played");
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
            var ownerPlayer = this.bossOwner ?? gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);
            // The owner's own spells are excluded. The query is deferred, so ownership is checked
            // when the result is enumerated.
            var result = gameBoard.SpellBattleCards.Where(card => card is Spell).Where(spell => gameBoard.GetOwnerPlayer(spell) != ownerPlayer);

            return result;
        }
    }
}
