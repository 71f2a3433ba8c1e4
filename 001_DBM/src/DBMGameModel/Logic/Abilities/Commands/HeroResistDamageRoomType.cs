/*
 * Adds a fixed amount to the passive damage of rooms of one type for one hero, but only when the
 * room at the hero's current slot deals damage. SetParameters reads the amount, then the room
 * type. The multiplier stays 1, and Execute and Undo are empty.
 */
using System;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using static DBMGameModel.Info.RoomInfo;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// The hero [Hero] gets a damage modifier in rooms of the given type that deal damage
    /// </summary>
    public class HeroResistDamageRoomType : BaseCommand, IPassiveDamageCommand
    {
        /// <summary>
        /// Target Choosen HERO.
        /// </summary>
        [RequiredTarget]
        public Hero Hero;

        [RequiredParameter]
        public int Number;

        [RequiredParameter]
        public RoomTypes RoomType;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public HeroResistDamageRoomType(AbilityUnit ability)
            : base(ability)
        {

        }

        public override void SetParameters(string[] parameters)
        {
            Number = int.Parse(parameters[0]);
            // Enum.Parse throws ArgumentException for a name that is not a RoomTypes member.
            RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[1]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Hero && Hero == null)
            {
                this.Hero = target as Hero;
                isTargeted = true;
            }
            return isTargeted;
        }

        public override void Clear()
        {
            Hero = null;
        }

        public override void Undo(GameBoard gameboard)
        {

        }

        public override void Execute(GameBoard gameboard)
        {

        }

        public override string ToString()
        {
            return String.Format("Heal [{0}] to [{1}], in [{2}] Rooms", Number, LogicStrings.NameOrDefault(Hero), RoomType);
        }

        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            var res = 0;
            // A hero not inside any slot returns 0 before the room is examined.
            var dungeon = Hero.InsideDungeonSlot;
            if (dungeon != null)
            {
                // Requires both a matching type on the queried room and a nonzero total damage
                // from the hero's current top room. With a matching type and top-room damage 3 the
                // result is Number; with damage 0 it is 0.
                if (room.RoomType.Equals(RoomType) && dungeon.GetTopRoomTotalDamage(gameboard) != 0)
                {
                    res = Number;
                }
            }

            return res;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            return 1;
        }
    }
}
