/*
 * Logged cheat record holding a single card number and the boss it was drawn for.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    public class CheatDrawRoomOrSpellToHandAction : ActionBase
    {
        public string CardNumber;

        public CheatDrawRoomOrSpellToHandAction(int nextStep, string byBoss, string cardNumber)
            : base(nextStep, byBoss)
        {
            this.CardNumber = cardNumber;
        }
    }
}
