/*
 * Lists the active items of heroes in the chosen player's dungeon, grouped by boss. It reuses a
 * HeroInDungeon provider set to any hero type, then swaps each boss's heroes for the items of
 * those carrying one. GetAvailableTargets later drops bosses left with too few items.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace DBMGameModel.Logic.Abilities.Targets {
    public class ItemInDungeon : ComposedTargetProvider {
        [RequiredParameter]
        public PlayerTypes PlayerType;

        public ItemInDungeon(AbilityUnit ability)
            : base(ability) {
        }

        public override void SetParameters(string[] parameters) {
            PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[0]);
        }

        public override string ToString() {
            return string.Format("Item in [{0}] dungeon", PlayerType);
        }

        protected override IDictionary<Boss, IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard) {
            var heroesInDungeon = new HeroInDungeon(Ability) {
                PlayerType = PlayerType,
                HeroType = HeroTypes.Any
            };

            var availableTargets = heroesInDungeon.GetAvailableTargets(gameBoard);
            // Keys are copied with ToList so values can be replaced during the loop.
            foreach (var key in availableTargets.Keys.ToList()) {
                var availableHeroes = availableTargets[key].Cast<Hero>();
                // Heroes without an item are skipped, so a boss can end up with an empty sequence
                // here.
                availableTargets[key] = availableHeroes.Where(hero => hero.HasItem).Select(hero => hero.ActiveItem);
            }
            return availableTargets;
        }
    }
}
