/*
 * Ability command that swaps the dungeon slots holding two rooms. Execute takes the owner of
 * Target1 and finds the slot whose room stack contains each room. It then exchanges those two
 * slots in the owner's Dungeon list and records both indices. Undo swaps them back if the first
 * recorded slot no longer has Target1 on top.
 */
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class SwapSlotInDungeon : BaseCommand
    {
        [RequiredTarget]
        public Room Target1;

        [RequiredTarget]
        public Room Target2;

        /// <summary>
        /// Indices found by the last Execute. Clear sets both to -1, and FindIndex gives -1 for a
        /// room it does not find.
        /// </summary>
        private int target1SlotIndex;
        private int target2SlotIndex;

        public SwapSlotInDungeon(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            
        }
        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            if (target is Room)
            {
                if (Target1 == null)
                {
                    this.Target1 = target as Room;
                    isSetted = true;
                }
                else if (Target2 == null)
                {
                    this.Target2 = target as Room;
                    isSetted = true;
                }
            }

            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
            this.target1SlotIndex = -1;
            this.target2SlotIndex = -1;
        }
        public override void Undo(GameBoard gameboard)
        {
            var owner = gameboard.GetOwnerPlayer(this.Target1);
            var slot1 = owner.Dungeon[target1SlotIndex];
            // After a swap, the first index holds Target2's old slot, so a top room other than
            // Target1 shows the swap took place. For example, if A in slot 0 and B in slot 2
            // become B and A, Undo sees B at slot 0 and swaps them back.
            if (slot1.TopRoom != this.Target1)
            {
                owner.Dungeon[target1SlotIndex] = owner.Dungeon[target2SlotIndex];
                owner.Dungeon[target2SlotIndex] = slot1;
            }
        }
        public override void Execute(GameBoard gameboard)
        {
            if (this.Target1 != null && this.Target2 != null)
            {
                var owner = gameboard.GetOwnerPlayer(this.Target1);
                // Both rooms are searched in Target1's owner's dungeon only. A Target2 that is not
                // found there gives -1, and no swap is made.
                target1SlotIndex = owner.Dungeon.FindIndex(slot => slot.RoomStack.Contains(this.Target1));
                target2SlotIndex = owner.Dungeon.FindIndex(slot => slot.RoomStack.Contains(this.Target2));
                if (target1SlotIndex >= 0 && target2SlotIndex >= 0)
                {
                    var room1 = owner.Dungeon[target1SlotIndex];
                    owner.Dungeon[target1SlotIndex] = owner.Dungeon[target2SlotIndex];
                    owner.Dungeon[target2SlotIndex] = room1;
                }
            }
        }


        public override string ToString()
        {
            return string.Format("Swap the placement of the Rooms {0} and {1}",
                            this.Target1.NameOrDefault(1),
                            this.Target2.NameOrDefault(2)
                            );
        }
    }
}
