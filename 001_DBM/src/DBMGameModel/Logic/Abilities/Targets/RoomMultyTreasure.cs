/*
 * Offers rooms from the board deck, the discard pile or both that carry more than one treasure,
 * with Number as the number that may be picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class RoomMultyTreasure : SingleTargetProvider
	{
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
				// Keeps TargetsAmount equal to Number, so autoresolve uses the configured pick
				// count.
				TargetsAmount = value;
			}
		}

		[RequiredParameter]
		public DeckTypes DeckType;

		public RoomMultyTreasure(AbilityUnit ability)
			: base(ability)
		{
		}

		public override void SetParameters(params string[] parameters)
		{
			Number = Int32.Parse(parameters[0]);
			DeckType = (DeckTypes)Enum.Parse(typeof(DeckTypes), parameters[1]);
		}

		public override string ToString()
		{
			return string.Format("[{0}] Multi treasure Room in [{1}] deck", Number, DeckType);
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			IEnumerable<Room> availableTargets = new Room[] { };
			if (DeckType == DeckTypes.Any || DeckType == DeckTypes.BoardDeck)
			{
				availableTargets = availableTargets.Union(gameBoard.DeckRooms);
			}
			// Under Any both sources are joined, and Union removes duplicates.
			if (DeckType == DeckTypes.Any || DeckType == DeckTypes.DiscardPile)
			{
				availableTargets = availableTargets.Union(gameBoard.DiscardPileRooms);
			}
			// The filter is lazy, so treasures are counted each time the result is enumerated. A
			// room with two treasures passes; one with a single treasure does not.
			availableTargets = availableTargets.Where(room => room.Treasures.Count() > 1);
			return availableTargets;
		}
	}
}
