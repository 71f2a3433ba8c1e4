/*
 * Targets the room a hero is currently in, but only when that room is the top room of slot 0 in
 * its owner's dungeon. The hero comes from the owning card or from the item's carrier. Unlike
 * RoomWithHero, there is no fallback to the active hero, so any other kind of owner gives an empty
 * list.
 */
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class RoomWithHeroLast : SingleTargetProvider
	{
		public RoomWithHeroLast(AbilityUnit ability)
			: base(ability)
		{
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("Last room of dungeon with hero");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var availableTargets = new List<Room>();
			Hero hero = null;
			if (Ability.AbilityOwner is Hero)
				hero = Ability.AbilityOwner as Hero;
			else if (Ability.AbilityOwner is Item)
				hero = gameBoard.GetOwnerHero(Ability.AbilityOwner as Item);
			if (hero != null)
			{
				var room = hero.CurrentRoom;
				if (room != null)
				{
					// The owner is looked up from the room itself, so the check uses the dungeon
					// the hero is in.
					if (gameBoard.GetOwnerPlayer(room).Dungeon[0].TopRoom == room)
					{
						availableTargets.Add(room);
					}
				}
			}
			return availableTargets;
		}
	}
}
