/*
 * Logged cheat placing a hero card, by CardNumber, in town; it is built with no acting boss.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    public class CheatPutHeroInTownAction : ActionBase
    {
        public string CardNumber;

        public CheatPutHeroInTownAction(int nextStep, string cardNumber)
            : base(nextStep, string.Empty)
        {
            this.CardNumber = cardNumber;
        }
    }
}
