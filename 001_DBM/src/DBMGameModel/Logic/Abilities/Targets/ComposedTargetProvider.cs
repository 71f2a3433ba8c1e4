/*
 * Base for target providers that group candidate cards by Boss. Subclasses supply the raw map, and
 * GetAvailableTargets drops bosses with fewer cards than MinTargetsAmount. Both autoresolve paths
 * use that cleaned map and take a boss's cards without player choice when they fit within
 * TargetsAmount.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets {
    public abstract class ComposedTargetProvider : BaseTargetProvider {
        public ComposedTargetProvider(AbilityUnit ability)
            : base(ability) {
        }

        protected abstract IDictionary<Boss, IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard);

        private void CleanEmptyValues(ref IDictionary<Boss, IEnumerable<ILogicCard>> availableTargets) {
            var minAmount = MinTargetsAmount;
            // Keys are copied with ToList so entries can be removed during the loop. The map from
            // InternalGetAvailableTargets must therefore be mutable.
            foreach (var key in availableTargets.Keys.ToList()) {
                if (availableTargets[key].Count() < minAmount) {
                    availableTargets.Remove(key);
                }
            }
        }

        public IDictionary<Boss, IEnumerable<ILogicCard>> GetAvailableTargets(GameBoard gameBoard) {
            var availableTargets = InternalGetAvailableTargets(gameBoard);
            CleanEmptyValues(ref availableTargets);
            return availableTargets;
        }

        protected override bool InternalTryToAutoresolve(GameBoard gameboard, out IEnumerable<ILogicCard> selectedTargets) {
            var autoResolved = false;
            selectedTargets = Enumerable.Empty<ILogicCard>();
            var availableTargets = GetAvailableTargets(gameboard);
            // This counts bosses, not cards.
            var availableAmount = availableTargets.Count();

            if (availableAmount == 0) {
                throw new InvalidOperationException(string.Format("No available targets in {0}", GetType().Name));
            }

            // Example: one boss with 2 cards and TargetsAmount 3 resolves to both cards. With two
            // or more bosses, nothing is auto-resolved.
            if (availableAmount == 1) {
                var onlyValue = availableTargets.Values.First();
                if (!NeedPlayerIteraction || onlyValue.Count() <= TargetsAmount) {
                    selectedTargets = onlyValue;
                    autoResolved = true;
                }
            }
            return autoResolved;
        }

        public bool TryToAutoresolve(GameBoard gameboard, Boss selectedKey, out IEnumerable<ILogicCard> selectedTargetsValues) {
            var autoResolved = false;
            selectedTargetsValues = Enumerable.Empty<ILogicCard>();
            // selectedKey must still be present after cleaning, or the indexer throws
            // KeyNotFoundException. This path does not check NeedPlayerIteraction.
            if (!IsSpecialCardTarget()) {
                var availableTargets = GetAvailableTargets(gameboard);
                var valuesForKey = availableTargets[selectedKey];
                if (valuesForKey.Count() <= TargetsAmount) {
                    selectedTargetsValues = valuesForKey;
                    autoResolved = true;
                }
            }
            return autoResolved;
        }
    }
}
