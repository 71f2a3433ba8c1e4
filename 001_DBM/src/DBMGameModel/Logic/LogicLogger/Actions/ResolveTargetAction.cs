/*
 * Logged target resolution; the model holds the provider's UniqueID, the ability owner's UniqueID
 * and the selected UniqueIDs or null.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.OnlineModels;

    public class ResolverTargetAction : ActionBase
    {
        public ResolvedTargetModel ResolvedTarget;

        public ResolverTargetAction(int nextStep, string byBoss, ResolvedTargetModel ResolvedTarget)
            : base(nextStep, byBoss)
        {
            this.ResolvedTarget = ResolvedTarget;
        }
    }
}
