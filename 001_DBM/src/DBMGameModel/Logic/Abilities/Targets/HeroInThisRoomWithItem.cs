/*
 * Narrows the heroes from HeroInThisRoom by whether they hold an item, using the ItemState read
 * from the first parameter; any other state leaves the list unfiltered.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets {
    public class HeroInThisRoomWithItem : HeroInThisRoom {
        [RequiredParameter]
        public ItemStates ItemState;

        public HeroInThisRoomWithItem(AbilityUnit ability)
            : base(ability) {
        }

        public override void SetParameters(string[] parameters) {
            // Enum.Parse throws ArgumentException when parameters[0] names no ItemStates value;
            // the base SetParameters is not called.
            ItemState = (ItemStates)Enum.Parse(typeof(ItemStates), parameters[0]);
        }

        public override string ToString() {
            return string.Format("Hero in this room with [{0}] item", ItemState);
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard) {
            // Base targets are cast to Hero lazily, and HasItem is read only when the caller
            // enumerates the result.
            var allHeroes = base.GetAvailableTargets(gameBoard).Cast<Hero>().AsEnumerable();
            if (ItemState == ItemStates.Attached) {
                allHeroes = allHeroes.Where(hero => hero.HasItem);
            } else if (ItemState == ItemStates.UnAttached) {
                allHeroes = allHeroes.Where(hero => !hero.HasItem);
            }
            return allHeroes;
        }
    }
}
