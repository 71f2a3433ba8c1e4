/*
 * Applies to a hero an amount equal to the number of active rooms, filtered by level and type, in
 * the dungeon of the hero's owner. Execute deals the negated count and Undo deals the count. The
 * count is worked out afresh on each call rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DealRoomsCountToHero : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        [RequiredParameter]
        public RoomLevels RoomLevel;

        [RequiredParameter]
        public RoomTypes RoomType;

        public DealRoomsCountToHero(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            this.RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[0]);
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[1]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Hero && this.Target1 == null)
            {
                this.Target1 = target as Hero;
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }

        /// <summary>
        /// Because the count is recomputed, Undo matches Execute only if the matching active rooms
        /// did not change in between. For example, 3 rooms at Execute give Deal(-3). If one is lost
        /// before Undo, Undo gives Deal(2), leaving a net -1.
        /// </summary>
        public override void Undo(GameBoard gameboard)
        {
            int roomsCount = this.CalculateRoomsCount(gameboard);
            this.Target1.Deal(roomsCount);
        }

        public override void Execute(GameBoard gameboard)
        {
            int roomsCount = this.CalculateRoomsCount(gameboard);
            this.Target1.Deal(-1 * roomsCount);
        }

        public override string ToString()
        {
            return string.Format("Deal -Count([{0}] [{1}] rooms in dungeon) to [{2}] health.", this.RoomLevel, this.RoomType, LogicStrings.NameOrDefault(this.Target1, 1));
        }

        /// <summary>
        /// Starts from the owner's DungeonActiveRooms. A filter set to Any is skipped.
        /// </summary>
        private int CalculateRoomsCount(GameBoard gameboard)
        {
            IEnumerable<Room> rooms = gameboard.GetOwnerPlayer(this.Target1).DungeonActiveRooms;
            if (this.RoomLevel != RoomLevels.Any)
            {
                // Advanced keeps rooms with IsAdvanced true. Any other level that is not Any keeps
                // rooms with IsAdvanced false.
                bool advancedValue = this.RoomLevel == RoomLevels.Advanced;
                rooms = rooms.Where(room => room.IsAdvanced == advancedValue);
            }

            if (this.RoomType != RoomTypes.Any)
            {
                // Compares type names as strings, so Room.RoomType only needs a value with the
                // same name, not the same enum.
                rooms = rooms.Where(room => room.RoomType.ToString() == this.RoomType.ToString());
            }

            // The Where filters are deferred and run only when Count enumerates them.
            return rooms.Count();
        }
    }
}
