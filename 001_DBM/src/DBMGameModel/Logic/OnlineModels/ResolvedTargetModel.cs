using System.Linq;

namespace DBMGameModel.Logic.OnlineModels
{
    /// <summary>
    ///  Object sent when a target has been resolved in order to send it to the opponent
    /// </summary>
    public class ResolvedTargetModel : MessageBaseModel
    {
        public int AbilityOwnerID;
        public int TargetID;
        public int[] SelectedCards;

        public override string ToString()
        {
            // A null SelectedCards becomes an empty value, so it prints as {}.
            string result = this.SelectedCards != null ? string.Join(",", this.SelectedCards) : null;
            return string.Format("AbilityOwnerID: {0}, TargetID: {1}, SelectedCards: {{{2}}}", this.AbilityOwnerID, this.TargetID, result);
        }
    }
}
