/*
 * Logged room ability activation, identified only by the integer card id that PlayRoomAbility
 * receives.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.OnlineModels;

    public class PlayRoomAbilityAction : ActionBase
    {
        public int CardId;

        public PlayRoomAbilityAction(int nextStep, string byBoss, int cardID)
            : base(nextStep, byBoss)
        {
            this.CardId = cardID;
        }
    }
}
