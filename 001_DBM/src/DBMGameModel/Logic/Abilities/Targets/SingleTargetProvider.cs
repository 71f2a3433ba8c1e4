/*
 * Base for providers that return a flat target list; it supplies the autoresolve rule that
 * TryToAutoresolve relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public abstract class SingleTargetProvider : BaseTargetProvider
	{

		public SingleTargetProvider(AbilityUnit ability)
			: base(ability) { }

		public abstract IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard);

		protected override bool InternalTryToAutoresolve(GameBoard gameboard, out IEnumerable<ILogicCard> selectedTargets)
		{
			bool selectAutomatic = false;
			selectedTargets = new ILogicCard[] { };
			// Without player interaction, every available target is selected, even when there are
			// none, and resolution always succeeds.
			if (!NeedPlayerIteraction)
			{
				selectedTargets = GetAvailableTargets(gameboard);
				selectAutomatic = true;
			}
			else
			{
				var availableTargets = GetAvailableTargets(gameboard);
				int availableTargetCount = availableTargets.Count();
				// With interaction, an empty list is an error. Otherwise autoresolve succeeds only
				// if every candidate fits; for example, TargetsAmount 1 with 2 candidates returns
				// false and the player must choose.
				if (availableTargetCount == 0)
					throw new InvalidOperationException(string.Format("No available targets in {0}", GetType().Name));
				if (availableTargetCount <= TargetsAmount)
				{
					selectedTargets = availableTargets;
					selectAutomatic = true;
				}
			}
			return selectAutomatic;
		}
	}
}
