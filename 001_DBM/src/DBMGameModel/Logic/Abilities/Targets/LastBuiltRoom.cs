/*
 * Targets the room the owning boss built most recently, if it passes the configured level and type
 * filters; otherwise the list is empty.
 */
using System;
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class LastBuiltRoom : SingleTargetProvider
	{
		[RequiredParameter]
		public RoomLevels RoomLevel;
		[RequiredParameter]
		public RoomTypes RoomType;
		/// <summary>
		/// An optional fixed owner that takes precedence over looking up the boss from the
		/// ability's owning card.
		/// </summary>
		Boss bossOwner;

		public LastBuiltRoom(Boss bossOwner, AbilityUnit ability)
			: this(ability)
		{
			this.bossOwner = bossOwner;
		}

		public LastBuiltRoom(AbilityUnit ability)
			: base(ability)
		{
			HasOnboardVisibleTargets = false;
		}

		public override void SetParameters(params string[] parameters)
		{
			// The level name comes first, then the type name.
			RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[0]);
			RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[1]);
		}

		public override string ToString()
		{
			return string.Format("Spell Card Just Played");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var owner = bossOwner ?? gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			var availableTargets = new List<ILogicCard>();
			// A null owner yields an empty result.
			var room = owner != null ? owner.LastRoomBuilded : null;

			if (room != null)
			{
				// For a specific level, the room's IsAdvanced must equal whether that level is
				// Advanced. So Advanced accepts only advanced rooms, and any other non-Any level
				// accepts only non-advanced ones; types are matched by name.
				if ((RoomLevel == RoomLevels.Any || (RoomLevel == RoomLevels.Advanced) == room.IsAdvanced) &&
					(RoomType == RoomTypes.Any || RoomType.ToString() == room.RoomType.ToString()))
				{
					availableTargets.Add(room);
				}
			}

			return availableTargets;
		}
	}
}
