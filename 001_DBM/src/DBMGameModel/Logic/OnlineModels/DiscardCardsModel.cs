/*
 * Message listing the IDs of discarded cards. ToString wraps them in braces, e.g. {4,7}, so the
 * array must be set before logging.
 */
namespace DBMGameModel.Logic.OnlineModels
{
    public class DiscardCardsModel : MessageBaseModel
    {
        public int[] DiscardedCardsIDs;

        public DiscardCardsModel()
        {
        }

        public override string ToString()
        {
            return string.Format("DiscardedCardsIDs: {{{0}}}", string.Join(",", DiscardedCardsIDs));
        }
    }
}
