/*
 * Returns all opponents of the owner's boss at once. With no player interaction and an unlimited
 * target count, autoresolve takes the whole list without counting it, even when it is empty.
 */
using System.Collections.Generic;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class BossOpponents : SingleTargetProvider
	{
		public BossOpponents(AbilityUnit ability)
			: base(ability)
		{
			TargetsAmount = int.MaxValue;
			NeedPlayerIteraction = false;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("Boss Opponents");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var owner = gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			return gameBoard.GetOpponents(owner);
		}
	}
}
