/*
 * Attach rule that picks the first hero in the town queue who has no item, or null when there is
 * none; the owner card's treasures appear only in its description.
 */
using System.Linq;
namespace DBMGameModel.Logic.Abilities.LuredConditions
{
    public class AttachedByFirstUnAttached : BaseAttachCondition
    {
        public AttachedByFirstUnAttached(LogicCardBase cardOwner) : base(cardOwner)
        {
        }

        public override string ToString()
        {
            string text = (this.cardOwner != null) ? string.Join(",", this.cardOwner.Treasures) : string.Empty;
            return string.Format("Attach by first un attached: [{0}]", text);
        }

        public override Hero GetHero(GameBoard gameboard)
        {
            return base.GetUnAttachedHeroes(gameboard).FirstOrDefault();
        }
    }
}
