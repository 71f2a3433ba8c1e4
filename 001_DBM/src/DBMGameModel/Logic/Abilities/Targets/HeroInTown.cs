/*
 * Offers the heroes in the town queue as targets, optionally narrowed by hero type. With Any the
 * queue is returned unfiltered. Otherwise a deferred filter is applied, so the town is read when
 * the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class HeroInTown : SingleTargetProvider
    {
        [RequiredParameter]
        public HeroTypes HeroType;

        public HeroInTown(AbilityUnit ability) : base(ability)
        {
            this.HasOnboardVisibleTargets = true;
        }

        public override void SetParameters(string[] parameters)
        {
            this.HeroType = (HeroTypes)Enum.Parse(typeof(HeroTypes), parameters[0]);
        }

        public override string ToString()
        {
            return String.Format("[{0}] Hero in Town", this.HeroType);
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
            IEnumerable<Hero> result = gameBoard.HeroesInTownQueue;

            if (this.HeroType != HeroTypes.Any)
            {
                // Types are matched by their name text.
                result = result.Where(h => h.HeroType.ToString() == this.HeroType.ToString());
            }

            return result;
        }
    }
}
