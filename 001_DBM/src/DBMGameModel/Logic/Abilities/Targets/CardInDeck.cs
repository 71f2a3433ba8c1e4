/*
 * Offers cards from the shared board deck, the discard pile or both, with Number setting how many
 * may be picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class CardInDeck : SingleTargetProvider
	{
		/// <summary>
		/// Backing field for Number; going through the Number setter also sets TargetsAmount, so
		/// the pick count and the autoresolve limit stay equal.
		/// </summary>
		int number;

		[RequiredParameter]
		public int Number
		{
			get
			{
				return number;
			}
			set
			{
				number = value;
				TargetsAmount = value;
			}
		}

		[RequiredParameter]
		public DeckTypes DeckType;

		public CardInDeck(AbilityUnit ability)
			: base(ability)
		{
		}

		public override void SetParameters(params string[] parameters)
		{
			// Assigning through the property rather than the field is what updates TargetsAmount.
			Number = Int32.Parse(parameters[0]);
			DeckType = (DeckTypes)Enum.Parse(typeof(DeckTypes), parameters[1]);
		}

		public override string ToString()
		{
			return string.Format("[{0}] Card in [{1}] deck", Number, DeckType);
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			IEnumerable<ILogicCard> availableTargets = new ILogicCard[] { };
			// Any enters both branches, and Union drops duplicates, so a card held in two
			// collections appears once. Board-deck rooms and spells come before discard-pile ones.
			if (DeckType == DeckTypes.Any || DeckType == DeckTypes.BoardDeck)
			{
				availableTargets = availableTargets.Union(gameBoard.DeckRooms);
				availableTargets = availableTargets.Union(gameBoard.DeckSpells);
			}
			if (DeckType == DeckTypes.Any || DeckType == DeckTypes.DiscardPile)
			{
				availableTargets = availableTargets.Union(gameBoard.DiscardPileRooms);
				availableTargets = availableTargets.Union(gameBoard.DiscardPileSpells);
			}
			return availableTargets;
		}
	}
}
