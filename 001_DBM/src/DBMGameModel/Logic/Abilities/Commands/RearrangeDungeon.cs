/*
 * Reorders a boss's dungeon slots so their top rooms follow the order in which the rooms were
 * given as targets. Targets collect in a list, and HasCollectionTargets reports it as a collection
 * target. Execute requires the list to cover the whole dungeon and swaps slots into place. Undo
 * does nothing, so the new order stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class RearrangeDungeon : BaseCommand
    {
        [RequiredTarget]
        public List<Room> Target1;

        #region Constructor

        public RearrangeDungeon(AbilityUnit ability)
            : base(ability)
        {
            // The list is created once here, because SetTarget appends to it and Clear empties it
            // rather than replacing it. ShallowCopy leaves copies sharing this list.
            this.Target1 = new List<Room>();
            this.HasCollectionTargets = true;
        }

        #endregion

        #region Public Methods

        public override void SetParameters(string[] parameters)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            Room setTarget = target as Room;
            // Any Room not already in the list is appended, and its position sets its final slot.
            // A repeated room or a non-Room card returns false.
            if (setTarget != null && !this.Target1.Contains(setTarget))
            {
                this.Target1.Add(setTarget);
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1.Clear();
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
            // The owning boss comes from the first selected room alone.
            Boss boss = gameboard.GetOwnerPlayer(this.Target1.FirstOrDefault());
            if (this.Target1.Count == boss.DungeonSize)
            {
                // For each position i, the slot whose top room is the i-th target is swapped into
                // i, and earlier positions are never touched again. For example, tops [A,B,C] with
                // targets [C,A,B]: i=0 swaps 0 and 2 to give [C,B,A], i=1 swaps 1 and 2 to give
                // [C,A,B], and i=2 is already in place.
                for (int i = 0; i < this.Target1.Count; i++)
                {
                    Room currentRoom = this.Target1[i];
                    // FindIndex returns -1 when no slot has this room on top. Dungeon[-1] then
                    // throws ArgumentOutOfRangeException.
                    int currentIndex = boss.Dungeon.FindIndex(slot => slot.TopRoom == currentRoom);

                    if (i != currentIndex)
                    {
                        DungeonSlot auxSlot = boss.Dungeon[i];
                        boss.Dungeon[i] = boss.Dungeon[currentIndex];
                        boss.Dungeon[currentIndex] = auxSlot;
                    }
                }    
            }
            else
            {
                // Thrown when the count of selected rooms differs from DungeonSize, so a partial
                // selection changes nothing.
                throw new InvalidOperationException("Dungeon size must be equal to selected rooms");
            }
        }

        public override string ToString()
        {
            // string.Join formats each room with its own ToString.
            return string.Format("New Order the placement of the Rooms: [{0}]", string.Join(",", this.Target1));
        }

        #endregion
    }
}
