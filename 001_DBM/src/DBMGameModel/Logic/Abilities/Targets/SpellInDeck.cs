/*
 * Offers spells from the board deck, the discard pile or both, with up to Number picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class SpellInDeck : SingleTargetProvider
	{
		[RequiredParameter]
		public int Number;
		[RequiredParameter]
		public DeckTypes DeckType;

		public SpellInDeck(AbilityUnit ability)
			: base(ability)
		{
		}

		public override void SetParameters(params string[] parameters)
		{
			Number = Int32.Parse(parameters[0]);
			DeckType = (DeckTypes)Enum.Parse(typeof(DeckTypes), parameters[1]);
			// Number is a plain field, so TargetsAmount is copied here; setting Number directly
			// later leaves TargetsAmount unchanged.
			TargetsAmount = Number;
		}

		public override string ToString()
		{
			return string.Format("[{0}] Spell in [{1}] deck", Number, DeckType);
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			IEnumerable<Spell> availableTargets = new Spell[]{};
			if (DeckType == DeckTypes.Any || DeckType == DeckTypes.BoardDeck)
			{
				// Board-deck spells come first; under Any the discard pile is joined with Union,
				// which drops duplicates.
				availableTargets = availableTargets.Union(gameBoard.DeckSpells);
			}
			if (DeckType == DeckTypes.Any || DeckType == DeckTypes.DiscardPile)
			{
				availableTargets = availableTargets.Union(gameBoard.DiscardPileSpells);
			}
			return availableTargets;
		}
	}
}
