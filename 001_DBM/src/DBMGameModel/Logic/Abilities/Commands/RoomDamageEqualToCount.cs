/*
 * Passive-damage command that gives one room damage equal to the number of active rooms of a
 * chosen type in a boss's dungeon. Execute and Undo do nothing, so the effect comes only through
 * the IPassiveDamageCommand methods. GetPassiveDamage does the counting, and GetPassiveMultiPlier
 * always returns 1.
 */
using System;
using System.Linq;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class RoomDamageEqualToCount : BaseCommand, IPassiveDamageCommand
    {
        [RequiredTarget]
        public Room Target1;

        [RequiredTarget]
        public Boss Target2;

        [RequiredParameter]
        public RoomTypes RoomType;

        public RoomDamageEqualToCount(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            // parameters[0] must name a RoomTypes member. The value Any makes every room type
            // count.
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[0]);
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
            }
            else if (target is Boss && Target2 == null)
            {
                this.Target2 = target as Boss;
                isSetted = true;
            }

            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
        }
        public override void Undo(GameBoard gameboard)
        {

        }
        public override void Execute(GameBoard gameboard)
        {

        }


        public override string ToString()
        {
            return string.Format("[{1}] Damage is equal to [{2}] Count([{0}]) Rooms)",
                            this.RoomType,
                            this.Target1.NameOrDefault(1),
                                        this.Target2.NameOrDefault(1)
                            );
        }


        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            var whatLevel = 0;
            // Only the bound room gets the damage. A null room, or any other room, gets 0.
            if (room != null && this.Target1 == room)
            {

                var owner = this.Target2;
                // A slot counts only when it is active and its room stack is non-empty, and only
                // the top room of each stack is checked.
                var dungeonRooms = owner.Dungeon.Where(slot => slot.IsActive && slot.RoomStack.Count > 0);
                foreach (var item in dungeonRooms)
                {
                    var checkRoom = item.RoomStack.Peek();
                    // Types are compared as strings. For example, with three active non-empty
                    // slots of which two have a top room of the chosen type, the damage is 2, and
                    // with Any it is 3.
                    if (this.RoomType != RoomTypes.Any && checkRoom.RoomType.ToString() != this.RoomType.ToString())
                    {
                        continue;
                    }
                    whatLevel++;
                }
            }
            return whatLevel;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            return 1;
        }
    }
}
