/*
 * Ability command that removes one hero from the game by calling the game board's
 * RemoveHeroFromGame with true as the second argument. It binds the first Hero offered and takes
 * no parameters. Undo throws NotSupportedException.
 */
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class RemoveHeroFromTheGame : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        public RemoveHeroFromTheGame(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {

        }

        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            // Non-Hero targets, and any hero after the first, return false.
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
            throw new NotSupportedException();
        }
        public override void Execute(GameBoard gameboard)
        {
            gameboard.RemoveHeroFromGame(this.Target1, true);
        }


        public override string ToString()
        {
            return string.Format("Remove Target<Hero> from the game",
                this.Target1.NameOrDefault());
        }
    }
}
