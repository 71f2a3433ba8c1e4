/*
 * Represents a dungeon slot as a stack of rooms built over one another, where the top room is the
 * one in effect. It also tracks accumulated ability damage and a treasure multiplier, which
 * RestoreDamageAndTreasures resets to 0 and 1. CanBuildRoom and BuildRoom share
 * CheckRoomCanBeBuilt. A successful build pushes the room and sets PendingToBeBuilt, which blocks
 * any further build until that flag is set back to false. GetHashBytes serializes the slot's
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Info;
using System;

namespace DBMGameModel.Logic
{
    public class DungeonSlot
    {
        public bool IsActive;
        public bool PendingToBeBuilt;
        public Stack<Room> RoomStack;
        public Room TopRoom
        {
            get
            {
                if (RoomStack.Count > 0)
                {
                    return RoomStack.Peek();
                }

                return null;
            }
        }
        public int TreasuresMultiplier { get; set; }
        public int AbilityDamage { get; private set; }

        public bool IsEmpty { get { return TopRoom == null; } }

        public DungeonSlot()
        {
            this.IsActive = true;
            this.RoomStack = new Stack<Room>();

            RestoreDamageAndTreasures();
        }

        public void Deal(int damage)
        {
            // Damage accumulates until RestoreDamageAndTreasures is called, so Deal(2) followed by
            // Deal(3) leaves 5.
            this.AbilityDamage += damage;
        }

        public void RestoreDamageAndTreasures()
        {
            this.AbilityDamage = 0;
            this.TreasuresMultiplier = 1;
        }

        public bool CanBuildRoom(Room roomToBeBuilt)
        {
            string errorMessage;

            return CheckRoomCanBeBuilt(roomToBeBuilt, out errorMessage);
        }

        public int GetTopRoomTotalDamage(GameBoard gameboard)
        {
            int damage = 0;
            if (this.TopRoom != null)
            {
                // The owner's total damage is negated, so a total of 4 is returned as -4.
                damage = -gameboard.GetOwnerPlayer(this.TopRoom).GetTotalDamage(gameboard, this, null);
            }

            return damage;
        }

        internal void BuildRoom(Room roomToBeBuilt)
        {
            string errorMessage;
            if (!CheckRoomCanBeBuilt(roomToBeBuilt, out errorMessage))
            {
                throw new InvalidOperationException(errorMessage);
            }

            this.RoomStack.Push(roomToBeBuilt);
            this.PendingToBeBuilt = true;
        }

        private bool CheckRoomCanBeBuilt(Room roomToBeBuilt, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (this.PendingToBeBuilt)
            {
                errorMessage = "Can not build over a pending to built slot";
                return false;
            }

            // Because this rejects an empty stack for advanced rooms, TopRoom is non-null by the
            // time the advanced-room treasure check runs.
            if (roomToBeBuilt.IsAdvanced && this.RoomStack.Count == 0)
            {
                errorMessage = "Advanced Rooms can only be build on builded dungeon slots";
                return false;
            }

            if (TopRoom != null && TopRoom.Ability != null)
            {
                // Every ability unit on the current top room can veto the new room, and the first
                // veto ends the check.
                foreach (AbilityUnit unit in TopRoom.Ability.AbilityUnits)
                {
                    if (!unit.CheckBuildRestriction(roomToBeBuilt))
                    {
                        errorMessage = "You can't built this room over a restricted room";
                        return false;
                    }
                }
            }

            // At least one of the new room's treasures must also be among the top room's
            // treasures.
            if (roomToBeBuilt.IsAdvanced && !roomToBeBuilt.Treasures.Any(treasure => TopRoom.Treasures.Contains(treasure)))
            {
                errorMessage = "You must build an Advanced Room on an ordinary or Advanced Room that matches its treasure type";
                return false;
            }

            return true;
        }

        public DungeonSlot ShallowCopy()
        {
            // MemberwiseClone copies the reference to RoomStack, so the copy and the original push
            // onto and pop from the same stack.
            return (DungeonSlot)this.MemberwiseClone();
        }

        internal byte[] GetHashBytes()
        {
            List<byte> result = new List<byte>();

            // Fields are written in a fixed order, and reordering them changes the resulting
            // bytes.
            result.AddRange(BitConverter.GetBytes(this.IsActive));
            result.AddRange(BitConverter.GetBytes(this.PendingToBeBuilt));
            result.AddRange(BitConverter.GetBytes(this.TreasuresMultiplier));
            result.AddRange(BitConverter.GetBytes(this.AbilityDamage));

            // A Stack enumerates from the top room down to the bottom one.
            foreach (Room room in this.RoomStack)
            {
                result.AddRange(room.GetHashBytes());
            }
            return result.ToArray();
        }
    }
}
