/*
 * Lure rule that favors the player holding the most cards, with spells and rooms counted together.
 */
using System.Linq;
namespace DBMGameModel.Logic.Abilities.LuredConditions
{
    public class LuredByCardsInHand : BaseLuredCondition
    {
        public LuredByCardsInHand(LogicCardBase heroOwner) : base(heroOwner)
        {
        }

        public override string ToString()
        {
            return string.Format("Lured by Cards in Hand", new object[0]);
        }

        protected override System.Collections.Generic.IEnumerable<Boss> GetBosses(GameBoard gameboard)
        {
            // With hands of 4, 6 and 6 cards, two players tie at 6 and GetBoss returns null. Max
            // throws when no player is in game.
            int maxCards = gameboard.InGamePlayersPriorized.Max((Boss player) => player.SpellsInHand.Count + player.RoomsInHand.Count);
            return from player in gameboard.InGamePlayersPriorized
                   where (player.SpellsInHand.Count + player.RoomsInHand.Count) == maxCards
                   select player;
        }
    }
}
