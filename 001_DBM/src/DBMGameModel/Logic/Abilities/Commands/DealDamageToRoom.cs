/*
 * Holds a damage amount tied to one room and uses it in one of two ways. When the ability belongs
 * to a Spell, Execute applies the amount to the room and Undo applies its negative. For any other
 * owner both methods do nothing, and the amount is reported instead through the
 * IPassiveDamageCommand queries.
 */
using DBMGameModel.Logic.Abilities.Commands.Interfaces;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DealDamageToRoom : BaseCommand, IPassiveDamageCommand
    {
        [RequiredTarget]
        public Room Room;

        [RequiredParameter]
        public int Number;

        #region Constructors

        public DealDamageToRoom(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        #region Public Methods

        public override void SetParameters(string[] parameters)
        {
            this.Number = int.Parse(parameters[0]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Room && this.Room == null)
            {
                this.Room = target as Room;
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Room = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // Uses the same owner test as Execute, so an Undo only reverses an Execute that
            // actually dealt damage.
            if (this.Ability.AbilityOwner is Spell)
            {
                this.Room.Deal(-this.Number);
            }
        }

        public override void Execute(GameBoard gameboard)
        {
            if (this.Ability.AbilityOwner is Spell)
            {
                this.Room.Deal(this.Number);
            }
        }

        public override string ToString()
        {
            return string.Format("Deal [{0}] to [{1}] room", this.Number, LogicStrings.NameOrDefault(this.Room));
        }

        /// <summary>
        /// Returns Number only for the target room and 0 for any other room or for null. For
        /// example, with Number 3 the target room gives 3 and any other room gives 0.
        /// </summary>
        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            if (room != null && this.Room == room)
            {
                return this.Number;
            }

            return 0;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            // A multiplier of 1 leaves the passive damage unchanged.
            return 1;
        }

        #endregion
    }
}
