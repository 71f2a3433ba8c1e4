/*
 * A boss-targeted command that stores a number in one of the boss's until-end-of-turn score
 * fields. SetParameters reads the number and the ScoreKeep choice from text. SetTarget takes the
 * first Boss offered, Execute writes the value, and Clear drops the target so the command can be
 * reused.
 */
using DBMGameModel.Info;
using System;
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class AddToBossScoreKeepUntilEndOfTurn : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        [RequiredParameter]
        public int Number;

        [RequiredParameter]
        public ScoreKeep ScoreKeep;

        public AddToBossScoreKeepUntilEndOfTurn(AbilityUnit ability) : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            // parameters[0] must be an integer string and parameters[1] a ScoreKeep member name;
            // int.Parse and Enum.Parse throw on anything else.
            this.Number = int.Parse(parameters[0]);
            this.ScoreKeep = (ScoreKeep)Enum.Parse(typeof(ScoreKeep), parameters[1]);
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
            // The field is assigned, not summed: two runs with Number 2 leave it at 2. Any
            // ScoreKeep other than Soul or Wound throws.
            switch (this.ScoreKeep)
            {
                case ScoreKeep.Soul:
                    this.Target1.UntilEndOfTurnSouls = this.Number;
                    return;
                case ScoreKeep.Wound:
                    this.Target1.UntilEndOfTurnWounds = this.Number;
                    return;
                default:
                    throw new ArgumentNullException("ScoreKeep cant be None");
            }
        }

        public override string ToString()
        {
            return string.Format("Adds [{0}] to [{1}] boss scorekeep until end of turn", this.Number, this.Target1);
        }
    }
}
