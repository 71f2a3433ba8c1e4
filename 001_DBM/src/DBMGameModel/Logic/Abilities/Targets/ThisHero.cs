/*
 * Targets the hero behind this ability: the hero carrying the owning item, or otherwise the owning
 * card itself. It always returns one entry, without player interaction.
 */
using System.Collections.Generic;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class ThisHero : SingleTargetProvider
	{
		public ThisHero(AbilityUnit ability) : base(ability)
		{
			NeedPlayerIteraction = false;
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("This Hero");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			ILogicCard card = Ability.AbilityOwner;
			if (card is Item)
			{
				card = gameBoard.GetOwnerHero(card as Item);
			}
			return new List<ILogicCard> { card };
		}
	}
}
