/*
 * Targets the board's active hero only while it is at half life. The list is empty when there is
 * no active hero or it is not at half life, and since no player interaction is needed, autoresolve
 * accepts either outcome.
 */
using System.Collections.Generic;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class HalfDeadHero : SingleTargetProvider
	{
		public HalfDeadHero(AbilityUnit ability) : base(ability)
		{
			NeedPlayerIteraction = false;
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("This Room");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var hero = gameBoard.ActiveHero;
			var availableTargets = new List<ILogicCard>();
			if (hero != null && hero.HalfLife)
			{
				availableTargets.Add(hero);
			}
			return availableTargets;
		}
	}
}
