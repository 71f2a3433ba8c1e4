/*
 * Marks one boss so that it cannot die by wounds by setting a flag on the Boss when executed;
 * SetTarget accepts only the first Boss offered and Clear empties the slot.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class CannotDieByWounds : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        public CannotDieByWounds(AbilityUnit ability) : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool result = false;
            if (target is Boss && this.Target1 == null)
            {
                this.Target1 = (target as Boss);
                result = true;
            }
            return result;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
            // Execute has no guard, so Target1 must have been set through SetTarget before it
            // runs.
            this.Target1.CannotDieByWounds = true;
        }

        public override string ToString()
        {
            return string.Format("[{0}] Cannot die by wounds, for this turn", this.Target1);
        }
    }
}
