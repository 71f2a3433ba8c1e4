/*
 * Locks the ability of one targeted room. SetTarget takes the first Room offered, and Execute sets
 * IsLocked on that room's ability; the command takes no parameters.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DeactivateRoomAbility : BaseCommand
    {
        [RequiredTarget]
        public Room Target1;

        public DeactivateRoomAbility(AbilityUnit ability) : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool result = false;
            // Any card that is not a Room, or any Room once one is held, is refused with false.
            if (target is Room && this.Target1 == null)
            {
                this.Target1 = (target as Room);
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
            // A room without an ability is left as is, so targeting such a room does nothing
            // rather than failing.
            if (this.Target1.Ability != null)
            {
                this.Target1.Ability.IsLocked = true;
            }
        }

        public override string ToString()
        {
            return string.Format("Deactivate [{0}] Ability", LogicStrings.NameOrDefault(this.Target1, 0));
        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
