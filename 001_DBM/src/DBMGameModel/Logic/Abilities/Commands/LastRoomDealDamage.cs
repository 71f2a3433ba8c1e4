/*
 * Makes one room of a boss's dungeon deal extra flat damage once that boss has unlocked its level
 * up. The effect lives only in GetPassiveDamage, which is evaluated on every query, so it switches
 * on as soon as IsLevelUpUnlocked becomes true. The multiplier stays 1, and Execute and Undo are
 * empty.
 */
using System;
using System.Linq;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// The first room of the boss dungeon deals extra damage once the boss level up is unlocked
    /// </summary>
    public class LastRoomDealDamage : BaseCommand,IPassiveDamageCommand
    {
        /// <summary>
        /// Target Choosen Boss.
        /// </summary>
        [RequiredTarget]
        public Boss Boss;

        /// <summary>
        /// Damage to deal
        /// </summary>
        [RequiredParameter]
        public int Number;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public LastRoomDealDamage(AbilityUnit ability)
            : base(ability)
        {

        }

        public override void SetParameters(string[] parameters)
        {
            Number = int.Parse(parameters[0]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Boss && Boss == null)
            {
                this.Boss = target as Boss;
                isTargeted = true;
            }
            return isTargeted;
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

        }

        public override string ToString()
        {
            return String.Format("Deal [{0}] to [{1}] room", Number, LogicStrings.NameOrDefault(Boss));
        }

        public int GetPassiveDamage(GameBoard gameboard, Room room)
        {
            var res = 0;
            // The room compared is the top room of the first element of Dungeon. First throws
            // InvalidOperationException on an empty dungeon, and if that slot has no room the
            // comparison is against null. For example, Number 2, level up unlocked, and the
            // queried room on that slot give 2; otherwise the result is 0.
            if (Boss != null && Boss.IsLevelUpUnlocked && room.Equals(Boss.Dungeon.First().TopRoom))
            {
                res = Number;
            }

            return res;
        }

        public int GetPassiveMultiPlier(GameBoard gameboard, Room room)
        {
            return 1;
        }
    }
}
