/*
 * Ability command that places a hero at a boss's scorekeeping, face down or face up. The CardState
 * parameter decides the outcome. FaceDown passes hero and boss to the game board's KillHero,
 * FaceUp passes them to HeroSurvives, and any other value does nothing. Undo makes no change.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class PlaceAtScorekeep : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        [RequiredTarget]
        public Boss Target2;
        [RequiredParameter]
        public CardStates CardState;

        public PlaceAtScorekeep(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            // parameters[0] must be a CardStates member name. An unknown name makes Enum.Parse
            // throw ArgumentException.
            this.CardState = (CardStates)Enum.Parse(typeof(CardStates), parameters[0]);
        }


        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            // Hero is checked before Boss. Each target binds only once, and further matching cards
            // return false.
            if (target is Hero)
            {
                if (Target1 == null)
                {
                    this.Target1 = target as Hero;
                    isSetted = true;
                }
            }
            else if (target is Boss && Target2 == null)
            {
                this.Target2 = target as Boss;
                isSetted = true;
            }

            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
        }
        public override void Execute(GameBoard gameboard)
        {
            if (this.CardState == CardStates.FaceDown)
            {
                gameboard.KillHero(this.Target1, this.Target2);
            }
            else if (this.CardState == CardStates.FaceUp)
            {
                gameboard.HeroSurvives(this.Target1, this.Target2);
            }
        }

        public override void Undo(GameBoard gameboard)
        {
            // No undo for now.
        }
        public override string ToString()
        {
            return string.Format("Place [{1}] [{0}] at [{2}] scorekeeping", this.CardState, this.Target1.NameOrDefault(1), this.Target2.NameOrDefault(2));
        }
    }
}
