/*
 * Applies a damage amount to each top room in a boss's dungeon that matches a room type and a room
 * level. The amount, type and level come from parameters. Undo does nothing, so the damage stays.
 */
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DealDamageToDungeon : BaseCommand
    {
        [RequiredTarget]
        public Boss Boss;

        [RequiredParameter]
        public int Number;

        [RequiredParameter]
        public RoomTypes RoomType;

        [RequiredParameter]
        public RoomLevels RoomLevel;

        #region Constructors

        public DealDamageToDungeon(AbilityUnit ability)
            : base(ability)
        {
        }

        #endregion

        #region Public Methods
        public override void SetParameters(string[] parameters)
        {
            // The order is amount at index 0, RoomTypes name at index 1 and RoomLevels name at
            // index 2. CanBuildRoom reads level before type instead.
            this.Number = int.Parse(parameters[0]);
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[1]);
            this.RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[2]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Boss && this.Boss == null)
            {
                this.Boss = target as Boss;
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Boss = null;
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
            // Only each slot's TopRoom is considered, and slots with no top room are skipped. For
            // example, with Number 2 and three slots of which two top rooms match, each of those
            // two receives Deal(2).
            foreach (Room room in this.Boss.Dungeon.Select(r => r.TopRoom))
            {
                if (room != null && room.Check(this.RoomType) && room.Check(this.RoomLevel))
                {
                    room.Deal(this.Number);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Deal [{0}] to [{1}] dungeon", this.Number, LogicStrings.NameOrDefault(this.Boss));
        }
        #endregion
    }
}
