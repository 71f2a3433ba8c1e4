/*
 * Narrows the just-played spell targets inherited from SpellCardJustPlayed down to the final one
 * in their order, chosen without player input.
 */
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class LastSpellPlayed : SpellCardJustPlayed
	{
		Boss bossOwner;

		public LastSpellPlayed(Boss bossOwner, AbilityUnit ability)
			: this(ability)
		{
			this.bossOwner = bossOwner;
		}

		public LastSpellPlayed(AbilityUnit ability)
			: base(ability)
		{
			HasOnboardVisibleTargets = false;
			NeedPlayerIteraction = false;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("Spell Card Just Played");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var list = base.GetAvailableTargets(gameBoard).ToList();
			// Skip(Count - 1) keeps only the last element. For an empty list this is Skip(-1),
			// which yields nothing and does not throw.
			return list.Skip(list.Count - 1);
		}
	}
}
