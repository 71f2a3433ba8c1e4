/*
 * Always offers no targets. Because no player interaction is needed, autoresolve succeeds at once
 * with an empty selection rather than throwing.
 */
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class CrossingHeroAtachedItem : SingleTargetProvider
	{
		public CrossingHeroAtachedItem(AbilityUnit ability)
			: base(ability)
		{
			NeedPlayerIteraction = false;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("Crossing Hero Atached Item");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			return new ILogicCard[] { };
		}
	}
}
