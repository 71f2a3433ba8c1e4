/*
 * Base for logged actions: NextStep holds the board's step when the action was logged, and ByBoss
 * holds the acting boss.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    public abstract class ActionBase
    {
        public int NextStep;

        public string ByBoss;

        public ActionBase(int nextStep, string byBoss)
        {
            this.NextStep = nextStep;
            this.ByBoss = byBoss;
        }
    }
}
