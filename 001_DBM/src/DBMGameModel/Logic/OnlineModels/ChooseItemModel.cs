/*
 * Message naming a chosen item by its ID. The parameterless constructor leaves ItemID at zero
 * until it is assigned.
 */
namespace DBMGameModel.Logic.OnlineModels
{
    public class ChooseItemModel : MessageBaseModel
    {
        public int ItemID;

        public ChooseItemModel()
        {
        }

        public override string ToString()
        {
            return string.Format("Choosed Item: {0}", ItemID);
        }
    }
}
