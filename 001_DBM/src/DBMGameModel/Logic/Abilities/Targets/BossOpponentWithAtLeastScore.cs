/*
 * Picks opponents who lead the owner by at least Difference in the counter chosen by HeroState:
 * souls for Dead, wounds for Alive. A Difference of zero lets opponents with equal counts qualify.
 */
using System;
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class BossOpponentWithAtLeastScore : SingleTargetProvider
	{
		[RequiredParameter]
		public HeroStates HeroState;
		[RequiredParameter]
		public int Difference;

		public BossOpponentWithAtLeastScore(AbilityUnit ability)
			: base(ability)
		{
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
			// The parameter order is a HeroStates name, then the integer difference.
			HeroState = (HeroStates)Enum.Parse(typeof(HeroStates), parameters[0]);
			Difference = Int32.Parse(parameters[1]);
		}

		public override string ToString()
		{
			return string.Format("A Boss opponent with at least [{0}] [{1}] heroes more than you", Difference, HeroState);
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var us = gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			var opponents = gameBoard.GetOpponents(us);

			foreach (var opponent in opponents)
			{
				// For example, with Dead and Difference 2, an opponent with 5 souls against our 3
				// gives 5 - 3 = 2 and qualifies. A HeroState other than Dead or Alive yields no
				// opponents.
				if (HeroState == HeroStates.Dead && (opponent.Souls - us.Souls >= Difference))
				{
					yield return opponent;
				}
				else if (HeroState == HeroStates.Alive && (opponent.Wounds - us.Wounds >= Difference))
				{
					yield return opponent;
				}
			}
		}
	}
}
