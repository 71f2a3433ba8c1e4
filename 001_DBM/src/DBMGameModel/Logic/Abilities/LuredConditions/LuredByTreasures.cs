/*
 * Lure rule that favors the player whose dungeon holds the most treasures matching the owner
 * card's treasure types; ties leave GetBoss with null.
 */
using DBMGameModel.Info;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.LuredConditions
{
    public class LuredByTreasures : BaseLuredCondition
    {
        public LuredByTreasures(LogicCardBase heroOwner) : base(heroOwner)
        {
        }

        public override string ToString()
        {
            string text = (this.cardOwner != null) ? string.Join(",", this.cardOwner.Treasures) : string.Empty;
            return string.Format("Lured by Treasure: [{0}]", text);
        }

        protected override System.Collections.Generic.IEnumerable<Boss> GetBosses(GameBoard gameboard)
        {
            int maxTreasuresCount = gameboard.InGamePlayersPriorized.Max((Boss p) => this.GetValidTreasuresCount(p));
            return from p in gameboard.InGamePlayersPriorized
                   where this.GetValidTreasuresCount(p) == maxTreasuresCount
                   select p;
        }

        /// <summary>
        /// For each treasure type on the owner card, counts the equal entries in the boss's dungeon
        /// treasures. With owner types A and B and dungeon treasures A, A, C, the total is 2. A
        /// type listed twice on the card is counted twice.
        /// </summary>
        private int GetValidTreasuresCount(Boss boss)
        {
            int num = 0;
            CardInfo.TreasureTypes[] treasures = this.cardOwner.Treasures;
            for (int i = 0; i < treasures.Length; i++)
            {
                CardInfo.TreasureTypes treasure = treasures[i];
                num += (from t in boss.DungeonTreasures(null, null)
                        where t == treasure
                        select t).Count();
            }
            return num;
        }
    }
}
