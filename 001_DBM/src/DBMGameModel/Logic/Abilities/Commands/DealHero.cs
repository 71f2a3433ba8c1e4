/*
 * Changes a hero through Deal and AddBuff by the same amount. Execute passes -Number to both and
 * Undo passes +Number. For example, with Number 2, Execute calls Deal(-2) and AddBuff(-2), and
 * Undo calls Deal(2) and AddBuff(2), netting zero.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DealHero : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;
        [RequiredParameter]
        public int Number;

        public DealHero(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            // parameters[0] must be an integer string, otherwise int.Parse throws.
            this.Number = int.Parse(parameters[0]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Hero && this.Target1 == null)
            {
                this.Target1 = target as Hero;
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            this.Target1.Deal(this.Number);
            this.Target1.AddBuff(this.Number);
        }

        public override void Execute(GameBoard gameboard)
        {
            this.Target1.Deal(-this.Number);
            this.Target1.AddBuff(-this.Number);
        }

        public override string ToString()
        {
            return string.Format("Deal [{0}] to [{1}] health", this.Number, LogicStrings.NameOrDefault(this.Target1));
        }
    }
}
