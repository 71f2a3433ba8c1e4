/*
 * Switches off the dungeon slot that holds a target room. Execute sets the slot's IsActive to
 * false and Undo sets it to true.
 */
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DeactivateRoom : BaseCommand
    {
        [RequiredTarget]
        public Room Target1;

        #region Constructors

        public DeactivateRoom(AbilityUnit ability)
            : base(ability)
        {
        }
        #endregion

        #region Public Methods

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Room && this.Target1 == null)
            {
                this.Target1 = target as Room;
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
            // Finds the owner through the board, then the first slot whose RoomStack contains the
            // room. The room need not be the top room, so a buried room still matches its slot.
            // First throws if no slot contains it. Undo always sets true, whatever the slot's
            // state was before Execute.
            gameboard.GetOwnerPlayer(this.Target1).Dungeon.First(slot => slot.RoomStack.Contains(this.Target1)).IsActive = true;
        }

        public override void Execute(GameBoard gameboard)
        {
            gameboard.GetOwnerPlayer(this.Target1).Dungeon.First(slot => slot.RoomStack.Contains(this.Target1)).IsActive = false;
        }

        public override string ToString()
        {
            return string.Format("Deactivate [{0}]", LogicStrings.NameOrDefault(this.Target1));
        }

        #region Neccessary Declaration
        public override void SetParameters(string[] parameters)
        {
        }
        #endregion
        #endregion
    }
}
