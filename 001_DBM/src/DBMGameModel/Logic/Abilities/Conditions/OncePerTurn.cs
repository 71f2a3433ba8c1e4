/*
 * Condition that holds until the ability's effect has been applied, read from the ability's
 * IsEffectApplied flag; it has no parameters and keeps no state of its own.
 */
using DBMGameModel.Info;
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public class OncePerTurn : BaseCondition
    {
        public OncePerTurn(AbilityUnit ability) : base(ability)
        {
        }

        public override bool CheckCondition(GameBoard gameboard)
        {
            return !this.ability.IsEffectApplied;
        }

        public override string ToString()
        {
            return string.Format("Once per turn", new object[0]);
        }
    }
}
