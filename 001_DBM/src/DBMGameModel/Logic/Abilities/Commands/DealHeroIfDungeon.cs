/*
 * Applies an amount to one hero, scaled by how many active rooms of a given type and level a
 * boss's dungeon holds. SetTarget fills a Hero slot and a Boss slot, and SetParameters reads the
 * per-room amount, room type and room level. Execute counts matching rooms into roomCounter and
 * applies the product to the hero, and Undo applies its negative. Clear resets the slots and the
 * counter.
 */
using DBMGameModel.Info;
using System;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DealHeroIfDungeon : BaseCommand
    {
        /// <summary>
        /// Matching-room count kept from Execute so Undo can reverse the same total; only Clear
        /// sets it back to 0.
        /// </summary>
        private int roomCounter;

        [RequiredTarget]
        public Hero Target1;

        [RequiredTarget]
        public Boss Target2;

        [RequiredParameter]
        public int Number;

        [RequiredParameter]
        public RoomTypes RoomType;

        [RequiredParameter]
        public RoomLevels RoomLevel;

        public DealHeroIfDungeon(AbilityUnit ability) : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            this.Number = int.Parse(parameters[0]);
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[1]);
            this.RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[2]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool result = false;
            if (target is Hero && this.Target1 == null)
            {
                this.Target1 = (target as Hero);
                result = true;
            }
            if (target is Boss && this.Target2 == null)
            {
                this.Target2 = (target as Boss);
                result = true;
            }
            return result;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
            this.roomCounter = 0;
        }

        public override void Undo(GameBoard gameboard)
        {
            this.Target1.Deal(-(this.roomCounter * this.Number));
            this.Target1.AddBuff(-(this.roomCounter * this.Number));
        }

        public override void Execute(GameBoard gameboard)
        {
            foreach (Room current in this.Target2.DungeonActiveRooms)
            {
                // Null entries in DungeonActiveRooms are skipped; a room counts only if it passes
                // both the type check and the level check.
                if (current != null && current.Check(this.RoomType) && current.Check(this.RoomLevel))
                {
                    this.roomCounter++;
                }
            }
            // With Number 2 and three matching rooms, the hero gets Deal(6) and AddBuff(6), and
            // Undo later calls both with -6.
            this.Target1.Deal(this.roomCounter * this.Number);
            this.Target1.AddBuff(this.roomCounter * this.Number);
        }

        public override string ToString()
        {
            return string.Format("Deal [{0}] to [{1}] health from room [{2} {3}], in dungeon", new object[]
            {
                this.Number,
                LogicStrings.NameOrDefault(this.Target1, 0),
                this.RoomType,
                this.RoomLevel
            });
        }
    }
}
