/*
 * Holds a build restriction made of a room level and a room type, both parsed from parameters.
 * CanRoomBeBuilt reports whether a given room matches both. The command takes no targets, and
 * Execute, Undo and Clear do nothing, so its whole effect lies in that check.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class CanBuildRoom : BaseCommand, IBuildRestrictionCommand
    {
        [RequiredParameter]
        public RoomLevels RoomLevel;

        [RequiredParameter]
        public RoomTypes RoomType;

        #region Constructor

        public CanBuildRoom(AbilityUnit ability)
            : base(ability)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Expects the level name at index 0 and the type name at index 1. Enum.Parse throws on a
        /// name it does not know. The Any/Any pair is rejected because it would not restrict
        /// anything.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            this.RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[0]);
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[1]);
            if (this.RoomLevel == RoomLevels.Any && this.RoomType == RoomTypes.Any)
            {
                throw new ArgumentException("The command is not restrictive");
            }
        }

        public override bool SetTarget(ILogicCard target)
        {
            return false;
        }

        public bool CanRoomBeBuilt(Room roomToBuild)
        {
            // Both checks must pass for the room to match.
            return roomToBuild.Check(this.RoomLevel) && roomToBuild.Check(this.RoomType);
        }

        public override void Clear()
        {
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
        }

        public override string ToString()
        {
            return string.Format("[{0}] [{1}] Rooms cannot be built over this Room.", this.RoomLevel, this.RoomType);
        }

        #endregion
    }
}
