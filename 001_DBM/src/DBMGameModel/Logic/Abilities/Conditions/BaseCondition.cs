/*
 * Abstract base for ability conditions: each holds the ability it belongs to, may read text
 * parameters in Setup, and answers CheckCondition against the board.
 */
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public abstract class BaseCondition
    {
        protected AbilityUnit ability;

        public virtual void Setup(string[] parameters)
        {
        }

        public BaseCondition(AbilityUnit ability)
        {
            this.ability = ability;
        }

        public abstract override string ToString();

        public abstract bool CheckCondition(GameBoard gameboard);
    }
}
