/*
 * Grants a boss extra souls as a passive score bonus: the command takes one boss target and one
 * integer, does nothing when executed or undone, and instead reports the integer through SoulBuff
 * and zero through WoundBuff whenever score is tallied.
 */
using System;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Otorga x almas adicionales al boss [Target1].
    /// </summary>
    public class AddSoulsToBoss : BaseCommand, IPassiveScorekeepCommand,IUntilEndOfGameCommand
    {
        /// <summary>
        /// Target Choosen BOSS.
        /// </summary>
        [RequiredTarget]
        public Boss Target1;

        /// <summary>
        /// Puntos adicionales
        /// </summary>
        [RequiredParameter]
        public int Number;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public AddSoulsToBoss(AbilityUnit ability)
            : base(ability)
        {
        }

        /// <summary>
        /// Reads only the first parameter; a non-numeric value makes int.Parse throw
        /// FormatException, and an empty array throws IndexOutOfRangeException.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            Number = int.Parse(parameters[0]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            // Accepts only the first boss offered; later bosses and any other card return false
            // and leave Target1 unchanged.
            if (target is Boss && Target1 == null)
            {
                Target1 = target as Boss;
                isTargeted = true;
            }
            return isTargeted;
        }

        public override void Clear()
        {
            Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {

        }

        public override void Execute(GameBoard gameboard)
        {
            
        }

        public override string ToString()
        {
            return String.Format("Adds souls [{0}] to [{1}] boss", Number, Target1);
        }

        public int SoulBuff()
        {
            return Number;
        }

        /// <summary>
        /// Always zero, since this command adds souls only.
        /// </summary>
        public int WoundBuff()
        {
            return 0;
        }
    }
}
