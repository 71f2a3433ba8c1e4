/*
 * Lure rule that selects every in-game player sharing the lowest Wounds value; with Wounds of 1, 1
 * and 4, both players at 1 qualify, so GetBoss returns null.
 */
using System.Linq;
namespace DBMGameModel.Logic.Abilities.LuredConditions
{
    public class LuredByWounds : BaseLuredCondition
    {
        public LuredByWounds(LogicCardBase heroOwner) : base(heroOwner)
        {
        }

        public override string ToString()
        {
            return string.Format("Lured by Wounds", new object[0]);
        }

        protected override System.Collections.Generic.IEnumerable<Boss> GetBosses(GameBoard gameboard)
        {
            int minWounds = gameboard.InGamePlayersPriorized.Min((Boss p) => p.Wounds);
            return from p in gameboard.InGamePlayersPriorized
                   where p.Wounds == minWounds
                   select p;
        }
    }
}
