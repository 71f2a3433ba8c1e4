/*
 * Collects the card chosen for each target provider of one ability, taking providers in their
 * given order. AddSelectedTarget stores the card under the provider at the front of the queue and
 * removes that provider, and SkipTargetProvider removes it without storing anything. When the last
 * provider leaves the queue, the resolved callback runs. Stored cards are then read back one by
 * one with RetrieveSelectedTarget, which deletes each entry, so IsCompleteResolved becomes true
 * only once the queue is empty and every stored card has been taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBM.Scenes.GamePlay.UITargetResolution;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBM.Scenes.GamePlay.SceneBehaviors
{
	public class AbilityResolverUnit
	{
		Queue<BaseTargetProvider> onBoardVisibleTargetProviders;
		Dictionary<BaseTargetProvider, LogicCardBase> selectedTargets;
		Action onAbilityResolved;

		public ILogicCard AblitityOwner { get; private set; }

		public BaseTargetProvider NextTargetProvider { 
			get { 
				if (onBoardVisibleTargetProviders.Any ()) {
					return onBoardVisibleTargetProviders.Peek ();
				} else {
					return null;
				}
			}
		}

		public bool IsAllSelected { 
			get { 
				return !onBoardVisibleTargetProviders.Any ();
			}
		}

		public bool IsCompleteResolved { get { return IsAllSelected && !selectedTargets.Any (); } }

		public AbilityResolverUnit (IEnumerable<BaseTargetProvider> onBoardVisibleTargetsProviders, Action onAbilityResolved)
		{
			this.onBoardVisibleTargetProviders = new Queue<BaseTargetProvider> (onBoardVisibleTargetsProviders);
			this.onAbilityResolved = onAbilityResolved;
			selectedTargets = new Dictionary<BaseTargetProvider, LogicCardBase> ();

			// With an empty provider sequence, AblitityOwner stays null.
			if (onBoardVisibleTargetProviders.Count > 0) {
				AblitityOwner = onBoardVisibleTargetProviders.Peek ().Ability.AbilityOwner;
			}
		}

		public void SkipTargetProvider ()
		{
			RemoveNextTargetProvider ();
		}

		public void AddSelectedTarget (ILogicCard selectedCard)
		{
			var nextProvider = onBoardVisibleTargetProviders.Peek ();
			// Dictionary.Add throws if this provider already has a card, and the cast stores null
			// for a card that is not a LogicCardBase.
			selectedTargets.Add (nextProvider, selectedCard as LogicCardBase);
			RemoveNextTargetProvider ();
		}

		public LogicCardBase RetrieveSelectedTarget (BaseTargetProvider targetProvider)
		{
			LogicCardBase retrievedTarget = null;
			if (selectedTargets.ContainsKey (targetProvider)) {
				retrievedTarget = selectedTargets [targetProvider];
				selectedTargets.Remove (targetProvider);
			}
			return retrievedTarget;
		}

		void RemoveNextTargetProvider ()
		{
			// Dequeue throws on an empty queue, so skipping or adding is only valid while
			// NextTargetProvider is not null.
			onBoardVisibleTargetProviders.Dequeue ();
			// This runs only on the removal that empties the queue, so the callback fires once per
			// unit.
			if (IsAllSelected && onAbilityResolved != null) {
				onAbilityResolved ();
			}
		}
	}
}
