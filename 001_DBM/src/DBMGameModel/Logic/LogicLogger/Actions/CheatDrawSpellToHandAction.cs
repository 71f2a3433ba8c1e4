/*
 * Logged cheat record holding a boss and a Quantity of spell cards to draw into hand.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    public class CheatDrawSpellsToHandAction : ActionBase
    {
        public int Quantity;

        public CheatDrawSpellsToHandAction(int nextStep, string byBoss, int quantity)
            : base(nextStep, byBoss)
        {
            this.Quantity = quantity;
        }
    }
}
