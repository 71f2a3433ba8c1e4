/*
 * Message carrying the card types chosen to draw from. ToString prints them comma-separated, or
 * nothing when the array is null.
 */
using DBMGameModel.Logic.Abilities;

namespace DBMGameModel.Logic.OnlineModels
{
    public class ChooseDeckToDrawModel : MessageBaseModel
    {
        public CardTypes[] CardTypes;

        public override string ToString()
        {
            return string.Format("SelectedDeck: {0}", CardTypes != null ? string.Join(",", CardTypes) : null);
        }
    }
}
