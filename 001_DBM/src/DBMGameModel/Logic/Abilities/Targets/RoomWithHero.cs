/*
 * Targets the room a hero last entered, provided its slot is active and the room passes the
 * treasure, type and level filters. The hero is the owning card itself if that is a hero, the hero
 * carrying the owning item, or else the board's active hero.
 */
using System;
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class RoomWithHero : SingleTargetProvider
	{
		[RequiredParameter]
		public RoomLevels RoomLevel ;
		[RequiredParameter]
		public RoomTypes RoomType;
		[RequiredParameter]
		public RoomTreasureType RoomTreasure;

		public RoomWithHero(AbilityUnit ability)
			: base(ability)
		{
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
			// The order is type, then level, then treasure, unlike the level-then-type order of
			// the other room providers.
			RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[0]);
			RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[1]);
			RoomTreasure = (RoomTreasureType)Enum.Parse(typeof(RoomTreasureType), parameters[2]);
		}

		public override string ToString()
		{
			return string.Format("First room of type[{0}] in dungeon", RoomType);
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var availableTargets = new List<Room>();
			Hero hero = null;
			if (Ability.AbilityOwner is Hero)
				hero = Ability.AbilityOwner as Hero;
			else if (Ability.AbilityOwner is Item)
				hero = gameBoard.GetOwnerHero(Ability.AbilityOwner as Item);
			else
				hero = gameBoard.ActiveHero;
			if (hero != null)
			{
				var room = hero.LastRoom;
				// LastSlot.IsActive is read only once room is known to be non-null. The treasure,
				// type and level checks must all pass.
				if (room != null && hero.LastSlot.IsActive && room.Check(RoomTreasure) && room.Check(RoomType) && room.Check(RoomLevel))
				{
					availableTargets.Add(room);
				}
			}
			return availableTargets;
		}
	}
}
