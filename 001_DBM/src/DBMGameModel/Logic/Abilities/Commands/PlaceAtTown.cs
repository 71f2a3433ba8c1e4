/*
 * Ability command that removes a hero from the game through the game board and then adds it to the
 * board's town queue. Undo only removes the hero from that queue and does not return it to where
 * it was before Execute.
 */
using System.Collections.Generic;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class PlaceAtTown : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        public PlaceAtTown(AbilityUnit ability)
            : base(ability)
        {
        }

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
            // If the hero is no longer in the town queue, Undo places it nowhere else.
            gameboard.HeroesInTownQueue.Remove(this.Target1);
        }
        public override void Execute(GameBoard gameboard)
        {

            gameboard.RemoveHeroFromGame(this.Target1, true);
            gameboard.HeroesInTownQueue.Add(this.Target1);

        }


        public override string ToString()
        {
            return string.Format("Place [{0}] at Town", this.Target1.NameOrDefault());
        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
