/*
 * Holds two passive commands that cancel room damage against heroes by returning a multiplier of
 * zero. DisableDamageFromFirstRooms zeroes the room a hero currently stands in when that room is
 * among the last Number built slots of the owner's dungeon list. DisableDamageFromDungeon zeroes
 * any room matching a given type and level. Neither adds flat damage, and both leave Execute and
 * Undo empty, so their effect comes only from being queried.
 */
using DBMGameModel.Info;
using static DBMGameModel.Info.RoomInfo;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{    
    /// <summary>
    /// Su primera habitación no tendrá ningún efecto sobre el héroe designado como objetivo. 
    /// </summary>
    public class DisableDamageFromFirstRooms : BaseCommand, IPassiveDamageCommand
    {
        /// <summary>
        /// Target Choosen HERO.
        /// </summary>
        [RequiredTarget]
        public Hero Target1;

        /// <summary>
        /// Count of built slots, taken from the end of the dungeon list, in which the hero is
        /// protected.
        /// </summary>
        [RequiredParameter]
        public int Number;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public DisableDamageFromFirstRooms(AbilityUnit ability)
            : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Hero && this.Target1 == null)
            {
                this.Target1 = target as Hero;
                isTargeted = true;
            }
            return isTargeted;
        }

        public override void Execute(GameBoard gameboard)
        {
            
        }

        public override void Undo(GameBoard gameboard)
        {
       
        }

        public override string ToString()
        {
            return String.Format("Hero {0} takes no damage from first [{1}] rooms", LogicStrings.NameOrDefault(Target1), Number);
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void SetParameters(string[] parameters)
        {
            Number = int.Parse(parameters[0]);
        }

        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            return 0;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            int multi = 1;

            // A hero outside every dungeon slot gets the neutral multiplier 1.
            if (Target1 != null && Target1.InsideDungeonSlot != null)
            {
                var lastRoom = Target1.InsideDungeonSlot.TopRoom;
                Boss bossOwner = gameboard.GetOwnerPlayer(lastRoom);

                // Slots without a room are dropped first, so Number counts built rooms only. For
                // example, five built slots at indexes 0 to 4 with Number 2 give the slots at 4
                // and 3.
                var lastRoomsPassed = bossOwner.Dungeon
                    .Where(s => s.TopRoom != null)
                    .Reverse()
                    .Take(Number);
                // The queried room must be the hero's current room and must also sit in one of
                // those slots. In the example above, a hero standing at index 2 keeps multiplier
                // 1.
                if (room == lastRoom && lastRoomsPassed.Any(s => s.TopRoom == room) )
                {
                    multi = 0;
                }
            }

            return multi;
        }
    }

    /// <summary>
    /// Los héroes que detienen sus pasos en la dungeon de rival no sufrirán los efectos de daño de x tipo de habitación de y nivel.
    /// </summary>
    public class DisableDamageFromDungeon : BaseCommand, IPassiveDamageCommand
    {
        /// <summary>
        /// Target Choosen HERO.
        /// </summary>
        [RequiredTarget]
        public Hero Target1;

        [RequiredParameter]
        public RoomTypes RoomType;

        [RequiredParameter]
        public RoomLevels RoomLevel;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public DisableDamageFromDungeon(AbilityUnit ability)
            : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Hero && this.Target1 == null)
            {
                this.Target1 = target as Hero;
                isTargeted = true;
            }
            return isTargeted;
        }

        public override void Execute(GameBoard gameboard)
        {

        }

        public override void Undo(GameBoard gameboard)
        {

        }

        public override string ToString()
        {
            return String.Format("Hero {0} takes no damage from room [{1} {2}] ", LogicStrings.NameOrDefault(Target1), RoomType, RoomLevel);
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        public override void SetParameters(string[] parameters)
        {
            // Enum.Parse throws on an unknown name, so both parameters must match the enum member
            // names; the type comes first, then the level.
            RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[0]);
            RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[1]);
        }

        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            return 0;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            int multi = 1;
            // Target1 is not consulted here, so the result depends only on the room: any room
            // passing both Check calls returns 0, and a null room returns 1.
            if (room != null && room.Check(RoomType) && room.Check(RoomLevel))
            {
                multi = 0;
            }

            return multi;
        }
    }
}
