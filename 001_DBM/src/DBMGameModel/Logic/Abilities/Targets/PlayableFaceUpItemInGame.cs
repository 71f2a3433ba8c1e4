/*
 * Gathers items from dungeons, face-up items in scorekeeps and items in town, then keeps only
 * those whose ability the owner boss could play right now. Each candidate is tested by briefly
 * making it the owner's active item. Afterwards the previous active item, if there was one, is set
 * again, so the owner's item state is changed while the call runs.
 */
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class PlayableFaceUpItemInGame : SingleTargetProvider
	{
		public PlayableFaceUpItemInGame(AbilityUnit ability)
			: base(ability)
		{
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("Any playable FaceUp item in game");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			// The dungeon and scorekeep providers return results grouped in key/value pairs, which
			// are flattened below with SelectMany; the town provider returns a flat list.
			var targetProvider1 = new ItemInDungeon(Ability)
									{
										PlayerType = PlayerTypes.Any
									};
			
			var targetProvider2 = new ItemInScorekeep(Ability)
									{
										PlayerType = PlayerTypes.Any,
										CardState = CardStates.FaceUp
									};
			var targetProvider3 = new ItemInTown(Ability)
								{
									State = ItemStates.Any
								};
			List<ILogicCard> availableTargets = new List<ILogicCard>();
			availableTargets.AddRange(targetProvider1.GetAvailableTargets(gameBoard).SelectMany(pair => pair.Value));
			availableTargets.AddRange(targetProvider2.GetAvailableTargets(gameBoard).SelectMany(pair => pair.Value));
			availableTargets.AddRange(targetProvider3.GetAvailableTargets(gameBoard));
			// Removes the item carrying this ability so it cannot target itself; Remove drops only
			// its first occurrence.
			availableTargets.Remove(Ability.AbilityOwner);
			if (availableTargets.Any())
			{
				Boss owner = gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
				Item activeItem = owner.ActiveItem;
				// ToList takes a snapshot, so items can be removed from availableTargets inside
				// the loop. Cast<Item> throws if any candidate is not an Item.
				foreach (var item in availableTargets.Cast<Item>().ToList())
				{
					// Order matters: the current active item is discarded before the candidate is
					// set. After the check, the candidate is discarded and pulled back out of
					// DiscardItems, so the test does not leave it among the discarded items.
					owner.DiscardActiveItem();
					owner.SetActiveItem(item);
					if (!owner.CanPlayAbility(gameBoard, item))
					{
						availableTargets.Remove(item);
					}
					owner.DiscardActiveItem();
					owner.DiscardItems.Remove(item);
				}
				if (activeItem != null)
				{
					owner.SetActiveItem(activeItem);	
				}
			}
			return availableTargets;
		}
	}
}
