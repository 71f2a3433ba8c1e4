/*
 * Lists the heroes in the board's hero deck as selectable targets, optionally narrowed to one hero
 * type. The only parameter is the hero type name.
 */
using System;
using System.Collections.Generic;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class HeroInDeck : SingleTargetProvider
    {
        [RequiredParameter]
        public HeroTypes HeroType;

        public HeroInDeck(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            HeroType = (HeroTypes)Enum.Parse(typeof(HeroTypes), parameters[0]);
        }

        public override string ToString()
        {
            return String.Format("[{0}] Hero available in Hero Deck", HeroType);
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
            var result = new List<Hero>();
            // The heroes are copied into a local list so that RemoveAll filters them without
            // touching gameBoard.DeckHeroes.
            result.AddRange(gameBoard.DeckHeroes);

            if (this.HeroType != HeroTypes.Any)
            {
                // Keeps only the heroes whose type name equals the configured one.
                result.RemoveAll(hero => hero.HeroType.ToString() != this.HeroType.ToString());
            }

            return result;
        }
    }
}
