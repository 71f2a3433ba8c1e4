/*
 * Logged choice of an active item; the logger's model carries only the chosen item's UniqueID.
 */
namespace DBMGameModel.Logic.LogicLogger.Actions
{
    using DBMGameModel.Logic.OnlineModels;

    public class ChooseActiveItemAction : ActionBase
    {
        public ChooseItemModel ItemModel;

        public ChooseActiveItemAction(int nextStep, string byBoss, ChooseItemModel model)
            : base(nextStep, byBoss)
        {
            this.ItemModel = model;
        }
    }
}
