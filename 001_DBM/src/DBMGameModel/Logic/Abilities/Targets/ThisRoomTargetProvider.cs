/*
 * Target provider that offers the room owning the ability, but only while that room lies on top of
 * an active slot in its owner's dungeon; otherwise the list is empty. No player choice is needed,
 * and the target is shown on the board.
 */
using System.Collections.Generic;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.Targets
{
    public class ThisRoom : SingleTargetProvider
    {
        public ThisRoom(AbilityUnit ability) : base(ability)
        {
            base.NeedPlayerIteraction = false;
            base.HasOnboardVisibleTargets = true;
        }

        public override void SetParameters(string[] parameters)
        {
        }

        public override string ToString()
        {
            return string.Format("This Room", new object[0]);
        }

        public override System.Collections.Generic.IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
            List<Room> list = new List<Room>();
            Room ownerRoom = this.Ability.AbilityOwner as Room;
            // Slots are matched by reference to TopRoom, so a room that is not the top room of any
            // slot yields no target.
            DungeonSlot dungeonSlot = gameBoard.GetOwnerPlayer(ownerRoom).Dungeon.FirstOrDefault((DungeonSlot slot) => slot.TopRoom == ownerRoom);
            if (dungeonSlot != null && dungeonSlot.IsActive)
            {
                list.Add(ownerRoom);
            }
            return list;
        }
    }
}
