/*
 * Abstract condition that adds only a fixed description to BaseCondition, leaving CheckCondition
 * to subclasses.
 */
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public abstract class HeroHasAtachedItem : BaseCondition
    {
        public HeroHasAtachedItem(AbilityUnit ability) : base(ability)
        {
        }

        public override string ToString()
        {
            return string.Format("Hero has and attached Item", new object[0]);
        }
    }
}
