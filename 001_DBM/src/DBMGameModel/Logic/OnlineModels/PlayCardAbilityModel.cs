/*
 * Message saying which card a boss played and which step comes next.
 */
namespace DBMGameModel.Logic.OnlineModels
{
    public class PlayCardAbilityModel : MessageBaseModel
    {
        public int PlayedCardID;
        public int NextStep;

        public PlayCardAbilityModel()
        {
        }

        /// <summary>
        /// Sets only ByBoss and PlayedCardID; NextStep stays zero unless it is assigned afterwards.
        /// </summary>
        public PlayCardAbilityModel(Boss boss, int cardId)
        {
            ByBoss = boss.UniqueID;
            PlayedCardID = cardId;
        }

        public override string ToString()
        {
            return string.Format("PlayedCardID: {0}, NextStep: {1}", PlayedCardID, NextStep);
        }
    }
}
