/*
 * Logged cheat record holding a boss and a Quantity of room cards to draw into hand.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    public class CheatDrawRoomsToHandAction : ActionBase
    {
        public int Quantity;

        public CheatDrawRoomsToHandAction(int nextStep, string byBoss, int quantity)
            : base(nextStep, byBoss)
        {
            this.Quantity = quantity;
        }
    }
}
