/*
 * Offers heroes from the board's town queue, filtered by whether they hold an item according to
 * ItemState. States other than Attached and UnAttached keep every queued hero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets {
    public class HeroInTownWithItem : SingleTargetProvider {
        [RequiredParameter]
        public ItemStates ItemState;

        public HeroInTownWithItem(AbilityUnit ability)
            : base(ability) {
        }

        public override void SetParameters(string[] parameters) {
            // Reads ItemState by name from the first parameter; an unknown name makes Enum.Parse
            // throw ArgumentException.
            ItemState = (ItemStates)Enum.Parse(typeof(ItemStates), parameters[0]);
        }

        public override string ToString() {
            return string.Format("Hero in town with [{0}] item", ItemState);
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard) {
            // The filter is deferred, so item state is checked when the sequence is enumerated,
            // not here.
            IEnumerable<Hero> availableTargets = gameBoard.HeroesInTownQueue;
            if (ItemState == ItemStates.Attached) {
                availableTargets = availableTargets.Where(hero => hero.HasItem);
            } else if (ItemState == ItemStates.UnAttached) {
                availableTargets = availableTargets.Where(hero => !hero.HasItem);
            }
            return availableTargets;
        }
    }
}
