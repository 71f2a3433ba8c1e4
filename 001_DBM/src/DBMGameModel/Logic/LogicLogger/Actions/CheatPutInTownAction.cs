/*
 * Logged cheat placing a card in town; the logger passes its CardNumber, and no acting boss is
 * recorded.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    public class CheatPutInTownAction : ActionBase
    {
        public string CardNumber;

        public CheatPutInTownAction(int nextStep, string cardNumber)
            : base(nextStep, string.Empty)
        {
            this.CardNumber = cardNumber;
        }
    }
}
