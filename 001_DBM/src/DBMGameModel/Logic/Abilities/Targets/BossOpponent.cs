/*
 * Offers the opponents of the ability owner's boss as targets, one of which is chosen. With the
 * default single target and player interaction, it resolves on its own only when there is just one
 * opponent.
 */
using System.Collections.Generic;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class BossOpponent : SingleTargetProvider
	{
		public BossOpponent(AbilityUnit ability) : base(ability)
		{
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("Boss Opponent");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var owner = gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			return gameBoard.GetOpponents(owner);
		}
	}
}
