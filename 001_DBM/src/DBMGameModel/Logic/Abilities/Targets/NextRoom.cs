/*
 * Returns the top room of the slot just before the ability's own room in the owner's dungeon,
 * optionally filtered by room type. The constructor turns off NeedPlayerIteraction.
 */
using System;
using System.Collections.Generic;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class NextRoom : SingleTargetProvider
    {
        [RequiredParameter]
        public RoomTypes RoomType;

        public NextRoom(AbilityUnit ability)
            : base(ability)
        {
            this.NeedPlayerIteraction = false;
        }

        public override void SetParameters(string[] parameters)
        {
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[0]);
        }

        public override string ToString()
        {
            return String.Format("Next Room");
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
            var result = new List<Room>();
            var ownerRoom = this.Ability.AbilityOwner as Room;
            var ownerPlayer = gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);

            // The owner room is searched for anywhere in each slot's room stack, not only on top.
            // FindIndex gives -1 when the room is absent, so the check below fails both when it is
            // not found and when it is in the first slot. Example: a room in slot 3 gives slot 2's
            // top room, and a room in slot 0 gives nothing.
            var roomSlotIndex = ownerPlayer.Dungeon.FindIndex(slot => slot.RoomStack.Contains(ownerRoom));
            if (roomSlotIndex - 1 >= 0)
            {
                var roomInDungeon = ownerPlayer.Dungeon[roomSlotIndex - 1].TopRoom;

                // Room types are compared by their name text.
                if (this.RoomType == RoomTypes.Any ||
                    roomInDungeon.RoomType.ToString() == this.RoomType.ToString())
                {
                    result.Add(roomInDungeon);
                }
            }

            return result;
        }
    }
}
