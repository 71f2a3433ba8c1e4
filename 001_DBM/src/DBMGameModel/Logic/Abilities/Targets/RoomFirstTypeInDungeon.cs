/*
 * Scans the owner's dungeon from the last slot back to the first and returns the first top room
 * that passes both the level and type filters. At most one room is offered.
 */
using System;
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class RoomFirstTypeInDungeon : SingleTargetProvider
	{
		[RequiredParameter]
		public RoomLevels RoomLevel;
		[RequiredParameter]
		public RoomTypes RoomType;
		/// <summary>
		/// An optional fixed owner, used instead of the boss that owns the ability's card.
		/// </summary>
		Boss bossOwner;

		public RoomFirstTypeInDungeon(AbilityUnit ability)
			: base(ability)
		{
			HasOnboardVisibleTargets = true;
		}

		public RoomFirstTypeInDungeon(Boss bossOwner, AbilityUnit ability)
			: this(ability)
		{
			this.bossOwner = bossOwner;
		}

		public override void SetParameters(params string[] parameters)
		{
			// The level name comes first, then the type name.
			RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[0]);
			RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[1]);
		}

		public override string ToString()
		{
			return string.Format("First room [{1}] type[{0}] in dungeon", RoomType, RoomLevel);
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var availableTargets = new List<Room>();
			var owner = bossOwner ?? gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			// For example, with 5 slots it checks slots 4, 3, 2, 1 and 0 in turn and stops at the
			// first match. Slots with a null TopRoom are skipped.
			for (int i = owner.DungeonSize - 1; i >= 0; i--)
			{
				var room = owner.Dungeon[i].TopRoom;
				if (room != null && room.Check(RoomLevel) && room.Check(RoomType))
				{
					availableTargets.Add(room);
					break;
				}

			}
			return availableTargets;
		}
	}
}
