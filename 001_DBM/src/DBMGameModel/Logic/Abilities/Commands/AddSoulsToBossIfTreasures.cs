/*
 * Grants a boss extra souls only while its hero pile covers a set of treasures. Parameters give
 * the soul count followed by treasure names, and SetTarget picks the boss. SoulBuff re-checks the
 * boss's SoulsHeroes on every call, so the bonus appears or disappears as those heroes change.
 * Execute and Undo do nothing.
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
    /// Otorga x almas adicionales al boss [Target1] si entre sus héroes hay alguno con cada uno de los tesoros indicados.
    /// </summary>
    public class AddSoulsToBossIfTreasures : BaseCommand, IPassiveScorekeepCommand, IUntilEndOfGameCommand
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
        /// Each of these treasures must be held by at least one hero in the boss's SoulsHeroes;
        /// SetParameters fills it from the second parameter on.
        /// </summary>
        [RequiredParameter]
        public TreasureTypes[] Treausures;


        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public AddSoulsToBossIfTreasures(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            Number = int.Parse(parameters[0]);
            List<TreasureTypes> temp = new List<TreasureTypes>();
            // Starts at index 1 because index 0 holds Number. A name that Enum.TryParse cannot
            // read leaves t at default(TreasureTypes), and that default is still added.
            for (int i = 1; i < parameters.Length; i++)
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
            return String.Format("Adds souls [{0}] to [{1}] boss if contains hero of types[{2}]", Number, Target1,
                Treausures != null ? String.Join(",", Treausures) : String.Empty);
        }

        /// <summary>
        /// Different treasures may be satisfied by different heroes: with two listed treasures, one
        /// hero holding the first and another holding the second yields Number. One unmatched
        /// treasure stops the loop and yields 0, and an empty list yields Number.
        /// </summary>
        public int SoulBuff()
        {
            bool isGood = true;
            int buff = 0;
            foreach (var item in Treausures)
            {
                if (Target1.SoulsHeroes.FirstOrDefault(h => h.Treasures.Contains(item)) == null)
                {
                    isGood = false;
                    break;
                }
            }
            

            if (isGood)
            {
                buff = Number;
            }
            return buff;
        }

        public int WoundBuff()
        {
            return 0;
        }
    }
}
