/*
 * Picks opponents whose hand holds at least Difference more cards of the configured kind than the
 * owner's hand, counting rooms and spells separately.
 */
using System;
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class BossOpponentWithAtLeastHand : SingleTargetProvider
	{
		[RequiredParameter]
		public CardTypes CardType;
		[RequiredParameter]
		public int Difference;

		public BossOpponentWithAtLeastHand(AbilityUnit ability) : base(ability)
		{
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
			// Parameters come as the difference first, then a CardTypes name; Int32.Parse and
			// Enum.Parse throw on malformed text.
			Difference = Int32.Parse(parameters[0]);
			CardType = (CardTypes)Enum.Parse(typeof(CardTypes), parameters[1]);

		}

		public override string ToString()
		{
			return string.Format("A Boss opponent with at least [{0}] [{1}] cards in hand more than you", Difference, CardType);
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var us = gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			var opponents = gameBoard.GetOpponents(us);
			foreach (var opponent in opponents)
			{
				// With CardTypes.Any, an opponent qualifies if either rooms or spells meet the
				// margin. For example, with Difference 2, an opponent holding 4 rooms against our
				// 1 passes on rooms alone (4 - 1 = 3 >= 2).
				if (CardType == CardTypes.Any || CardType == CardTypes.Room)
				{
					if (opponent.RoomsInHand.Count - us.RoomsInHand.Count >= Difference)
					{
						yield return opponent;
						// Skips the spell check, so an opponent that already passed on rooms is
						// not yielded a second time under Any.
						continue;

					}
				}

				if (CardType == CardTypes.Any || CardType == CardTypes.Spell)
				{
					if (opponent.SpellsInHand.Count - us.SpellsInHand.Count >= Difference)
					{
						yield return opponent;
					}
				}
			}
		}
	}
}
