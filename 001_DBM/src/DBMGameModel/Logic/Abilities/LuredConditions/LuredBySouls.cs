/*
 * Lure rule that selects every in-game player sharing the highest Souls value; for Souls of 3, 5
 * and 5 it returns both players at 5, leaving GetBoss with null.
 */
using System.Linq;
namespace DBMGameModel.Logic.Abilities.LuredConditions
{
    public class LuredBySouls : BaseLuredCondition
    {
        public LuredBySouls(LogicCardBase heroOwner) : base(heroOwner)
        {
        }

        public override string ToString()
        {
            return string.Format("Lured by Wounds", new object[0]);
        }

        protected override System.Collections.Generic.IEnumerable<Boss> GetBosses(GameBoard gameboard)
        {
            int maxSouls = gameboard.InGamePlayersPriorized.Max((Boss p) => p.Souls);
            return from p in gameboard.InGamePlayersPriorized
                   where p.Souls == maxSouls
                   select p;
        }
    }
}
