/*
 * Ability command that kills one hero by handing it to the game board's KillHero. It binds only
 * the first Hero offered and takes no parameters. Undo throws NotSupportedException, so the
 * command cannot reverse its own effect.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class KillHero : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        public KillHero(AbilityUnit ability)
            : base(ability)
        {
        }

        /// <summary>
        /// Returns false for non-Hero targets and once a hero is bound, so the first Hero offered
        /// wins.
        /// </summary>
        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            if (target is Hero && Target1 == null)
            {
                this.Target1 = target as Hero;
                isSetted = true;
            }
            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }
        public override void Undo(GameBoard gameboard)
        {
            throw new System.NotSupportedException();
        }
        public override void Execute(GameBoard gameboard)
        {

            gameboard.KillHero(this.Target1);
        }


        public override string ToString()
        {

            return string.Format("Kill [{0}]",
                this.Target1.NameOrDefault());

        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
