/*
 * Logged cheat draw; the logger fills CardNumber from the drawn card and ByBoss from the player.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    public class CheatDrawToHandAction : ActionBase
    {
        public string CardNumber;

        public CheatDrawToHandAction(int nextStep, string byBoss, string cardNumber)
            : base(nextStep, byBoss)
        {
            this.CardNumber = cardNumber;
        }
    }
}
