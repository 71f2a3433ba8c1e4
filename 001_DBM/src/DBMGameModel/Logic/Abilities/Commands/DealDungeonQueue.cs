/*
 * Applies a fixed amount to every hero waiting in a boss's entrance queue. The amount comes from
 * parameters[0] and the boss from the first Boss passed to SetTarget. Execute calls Deal and then
 * AddBuff with that same amount on each hero in the queue.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DealDungeonQueue : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        [RequiredParameter]
        public int Number;

        public DealDungeonQueue(AbilityUnit ability) : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            this.Number = int.Parse(parameters[0]);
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
            // An empty entrance queue leaves Execute with nothing to do; with Number 3 and two
            // queued heroes, each gets Deal(3) and AddBuff(3).
            foreach (Hero current in this.Target1.EntranceQueue)
            {
                current.Deal(this.Number);
                current.AddBuff(this.Number);
            }
        }

        public override string ToString()
        {
            return string.Format("Deal [{0}] to [{1}] Entrance", this.Number, LogicStrings.NameOrDefault(this.Target1, 0));
        }
    }
}
