/*
 * Abstract base for rules that choose which boss a card is lured to. Subclasses list every boss
 * tied for the best score in GetBosses. GetBoss returns that boss only when exactly one qualifies,
 * and null on a tie or an empty list.
 */
using System.Linq;
namespace DBMGameModel.Logic.Abilities.LuredConditions
{
    public abstract class BaseLuredCondition
    {
        protected LogicCardBase cardOwner;

        public BaseLuredCondition(LogicCardBase heroOwner)
        {
            this.cardOwner = heroOwner;
        }

        public Boss GetBoss(GameBoard gameboard)
        {
            System.Collections.Generic.IEnumerable<Boss> bosses = this.GetBosses(gameboard);
            if (bosses.Count() == 1)
            {
                return bosses.Single();
            }
            return null;
        }

        public abstract override string ToString();

        protected abstract System.Collections.Generic.IEnumerable<Boss> GetBosses(GameBoard gameboard);
    }
}
