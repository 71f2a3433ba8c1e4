/*
 * Targets the boss that owns the ability's card. With no player interaction, autoresolve selects
 * it directly.
 */
using System.Collections.Generic;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class BossOwner : SingleTargetProvider
	{
		public BossOwner(AbilityUnit ability)
			: base(ability)
		{
			NeedPlayerIteraction = false;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("Boss Owner");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var owner = gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			// The list always holds exactly one entry, the looked-up owner.
			return new List<Boss> { owner };
		}
	}
}
