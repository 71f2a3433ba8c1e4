/*
 * Condition that holds when some opponent's dungeon has at least Number more rooms than the
 * owner's, with Number coming from the first text parameter.
 */
namespace DBMGameModel.Logic.Abilities.Conditions
{
    public class OpponnentDungeonSizeMoreThan : BaseCondition
    {
        [RequiredParameter]
        public int Number;

        public OpponnentDungeonSizeMoreThan(AbilityUnit ability) : base(ability)
        {
        }

        public override bool CheckCondition(GameBoard gameboard)
        {
            bool result = false;
            Boss ownerPlayer = gameboard.GetOwnerPlayer(this.ability.AbilityOwner);
            foreach (Boss current in gameboard.GetOpponents(ownerPlayer))
            {
                // Once true, the || keeps it true. With Number 2, owner size 3 and an opponent at
                // 5, the difference 2 passes. No opponents gives false.
                result = (result || current.DungeonSize - ownerPlayer.DungeonSize >= this.Number);
            }
            return result;
        }

        public override void Setup(string[] parameters)
        {
            this.Number = int.Parse(parameters[0]);
        }

        public override string ToString()
        {
            return string.Format("Opponnet has a dungeon with at least [{0}] rooms more than you", this.Number);
        }
    }
}
