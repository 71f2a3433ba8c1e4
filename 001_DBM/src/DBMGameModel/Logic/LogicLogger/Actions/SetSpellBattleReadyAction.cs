/*
 * Payload-free action recording only the step and boss, logged by SetSpellBattleReady.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    public class SetSpellBattleReadyAction : ActionBase
    {
        public SetSpellBattleReadyAction(int nextStep, string byBoss)
            : base(nextStep, byBoss)
        {
        }
    }
}
