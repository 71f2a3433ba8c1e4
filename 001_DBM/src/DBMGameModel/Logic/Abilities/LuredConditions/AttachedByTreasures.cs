/*
 * Attach rule that picks the first item-less hero in the town queue who shares at least one
 * treasure type with the owner card, or null when no such hero exists.
 */
using DBMGameModel.Info;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.LuredConditions
{
    public class AttachedByTreasures : BaseAttachCondition
    {
        public AttachedByTreasures(LogicCardBase cardOwner) : base(cardOwner)
        {
        }

        public override string ToString()
        {
            string text = (this.cardOwner != null) ? string.Join(",", this.cardOwner.Treasures) : string.Empty;
            return string.Format("Attach by Treasure: [{0}]", text);
        }

        public override Hero GetHero(GameBoard gameboard)
        {
            return base.GetUnAttachedHeroes(gameboard).FirstOrDefault((Hero h) => h.Treasures.Intersect(this.cardOwner.Treasures).Any());
        }
    }
}
