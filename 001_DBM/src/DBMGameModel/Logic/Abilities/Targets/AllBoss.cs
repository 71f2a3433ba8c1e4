/*
 * Targets every boss still in the game, in the board's priority order, with no player choice. A
 * TargetsAmount of int.MaxValue lets autoresolve accept however many bosses the board returns.
 */
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class AllBoss : SingleTargetProvider
	{
		public AllBoss(AbilityUnit ability)
			: base(ability)
		{
			TargetsAmount = int.MaxValue;
			NeedPlayerIteraction = false;
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("All Boss");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			return gameBoard.InGamePlayersPriorized;
		}
	}
}
