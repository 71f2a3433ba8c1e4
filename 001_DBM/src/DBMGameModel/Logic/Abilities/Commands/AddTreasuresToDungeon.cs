/*
 * Adds treasures to a boss's dungeon as a passive effect. SetParameters turns every parameter into
 * a treasure type, SetTarget takes the first boss offered, and TreasureBuff hands the list to
 * whatever tallies dungeon treasures. Execute and Undo are empty, so running the command changes
 * nothing on the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Añade los tesoros indicados a la dungeon del boss [Target1].
    /// </summary>
    public class AddTreasuresToDungeon : BaseCommand, IPassiveTreasureCommand, IUntilEndOfGameCommand
    {
        /// <summary>
        /// Target Choosen BOSS.
        /// </summary>
        [RequiredTarget]
        public Boss Target1;

        /// <summary>
        /// Tesoros adicionales
        /// </summary>
        [RequiredParameter]
        public TreasureTypes[] Treausures;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public AddTreasuresToDungeon(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            List<TreasureTypes> temp = new List<TreasureTypes>();
            // Every parameter is a treasure, so duplicates count separately. An unreadable name
            // still adds default(TreasureTypes) because the result of TryParse is ignored.
            for (int i = 0; i < parameters.Length; i++)
            {
                TreasureTypes t;
                Enum.TryParse<TreasureTypes>(parameters[i], out t);
                temp.Add(t);
            }
            Treausures = temp.ToArray();
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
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
            // A null treasure array prints as an empty list instead of throwing.
            return String.Format("Adds [{0}]treasure to [{1}] boss", Treausures != null ? string.Join(",", Treausures) : string.Empty, Target1);
        }

        public IEnumerable<TreasureTypes> TreasureBuff()
        {
            // Returns the stored array itself rather than a copy.
            return Treausures;
        }
    }
}
