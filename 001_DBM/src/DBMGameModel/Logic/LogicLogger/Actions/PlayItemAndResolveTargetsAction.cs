/*
 * Logged item play wrapping the PlayCardAbilityModel that the logger's PlayItem receives, with the
 * step and boss.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.OnlineModels;

    public class PlayItemAction : ActionBase
    {
        public PlayCardAbilityModel ItemCardModel;

        public PlayItemAction(int nextStep, string byBoss, PlayCardAbilityModel itemCardModel)
            : base(nextStep, byBoss)
        {
            this.ItemCardModel = itemCardModel;
        }
    }
}
