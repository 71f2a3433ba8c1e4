/*
 * Builds the AI's working record for one chosen ability on a given board. The constructor fetches
 * the possible targets from AIHelper, grouped by effect and then by target provider. It then
 * builds selectedTargets with the same shape, but with every card list empty. SetSelectedTargets
 * fills that record by position, and GetSelectedTargets reads it back by provider.
 */
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;
using System;
using System.Collections.Generic;

namespace DBM.AI
{
    public class AbilitySelectedInformation
    {
        public GameBoard GameState { get; private set; }
        public Ability Ability { get; private set; }
        public List<Tuple<Effect, List<Tuple<BaseTargetProvider, List<ILogicCard>>>>> PossibleAbilityTargets { get; private set; }
        /// <summary>
        /// Keeps the same effects and providers in the same order as PossibleAbilityTargets, so the
        /// indices of the two lists line up. It is null when no possible targets were returned.
        /// </summary>
        List<Tuple<Effect, List<Tuple<BaseTargetProvider, List<ILogicCard>>>>> selectedTargets;

        public AbilitySelectedInformation(GameBoard gameState, Ability selectedAbility)
        {
            this.GameState = gameState;
            this.Ability = selectedAbility;
            this.SetPossibleTargets(AIHelper.Instance.GetAbilityTargets(gameState, selectedAbility));
        }

        /// <summary>
        /// The indices follow the order of PossibleAbilityTargets. For example, (0, 1) adds to the
        /// second provider of the first effect. Cards are appended, so repeated calls add up and
        /// keep duplicates.
        /// </summary>
        public void SetSelectedTargets(int effectIndex, int targetIndex, IEnumerable<ILogicCard> targetCards)
        {
            this.selectedTargets[effectIndex].Item2[targetIndex].Item2.AddRange(targetCards);
        }

        public IEnumerable<ILogicCard> GetSelectedTargets(BaseTargetProvider activeTarget)
        {
            for (int i = 0; i < this.selectedTargets.Count; i++)
            {
                for (int j = 0; j < this.selectedTargets[i].Item2.Count; j++)
                {
                    // The casts to object force a reference comparison, so any == overload on the
                    // provider type is bypassed. The first matching provider in effect order wins.
                    if ((object)this.selectedTargets[i].Item2[j].Item1 == (object)activeTarget)
                    {
                        return this.selectedTargets[i].Item2[j].Item2;
                    }
                }
            }
            // Reached when no provider in any effect is the same instance as activeTarget.
            return null;
        }

        void SetPossibleTargets(List<Tuple<Effect, List<Tuple<BaseTargetProvider, List<ILogicCard>>>>> possibleAbilityTargets)
        {
            this.PossibleAbilityTargets = possibleAbilityTargets;

            if (this.PossibleAbilityTargets == null)
            {
                this.selectedTargets = null;
                return;
            }

            this.selectedTargets = new List<Tuple<Effect, List<Tuple<BaseTargetProvider, List<ILogicCard>>>>>();

            for (int i = 0; i < this.PossibleAbilityTargets.Count; i++)
            {
                // Reuses the effect and provider references from the possible targets, so identity
                // lookups in GetSelectedTargets match them.
                var newElement = Tuple.Create(this.PossibleAbilityTargets[i].Item1, new List<Tuple<BaseTargetProvider, List<ILogicCard>>>());

                for (int j = 0; j < this.PossibleAbilityTargets[i].Item2.Count; j++)
                {
                    var newTarget = Tuple.Create(this.PossibleAbilityTargets[i].Item2[j].Item1, new List<ILogicCard>());

                    newElement.Item2.Add(newTarget);
                }

                this.selectedTargets.Add(newElement);
            }
        }
    }
}
