/*
 * Finds the rooms directly beside the ability's owning room in its owner's dungeon, at the slots
 * just before and after it. Each neighbour is kept only if its slot is active and its top room
 * matches the configured type. The constructor allows two targets and needs no player input, so
 * autoresolve takes whatever neighbours are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class AdjacentsRoom : SingleTargetProvider
	{
		[RequiredParameter]
		public RoomTypes RoomType;

		public AdjacentsRoom(AbilityUnit ability)
			: base(ability)
		{
			TargetsAmount = 2;
			NeedPlayerIteraction = false;
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
			// The first parameter must be a RoomTypes name; Enum.Parse throws on anything else.
			RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[0]);
		}

		public override string ToString()
		{
			return string.Format("Adjacents Room");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var availableTargets = new List<Room>();
			var ownerRoom = Ability.AbilityOwner as Room;
			var ownerBoss = gameBoard.GetOwnerPlayer(Ability.AbilityOwner);
			// The owner room is found by searching each slot's whole stack, so a room covered by
			// another still gives its slot's index. If no slot holds it, the index is -1 and only
			// slot 0 is checked, as the "next" neighbour.
			int roomIndex = ownerBoss.Dungeon.FindIndex(slot => slot.RoomStack.Contains(ownerRoom));
			if (roomIndex - 1 >= 0)
			{
				var previousSlot = ownerBoss.Dungeon[roomIndex - 1];
				// Only the top card of the neighbour's stack is considered.
				var previousRoom = previousSlot.RoomStack.Peek();
				if (previousSlot.IsActive)
				{
					// Types are compared by their string names rather than as enum values.
					if (RoomType == RoomTypes.Any || previousRoom.RoomType.ToString() == RoomType.ToString())
					{
						availableTargets.Add(previousRoom);

					}
				}
			}
			if (roomIndex + 1 < ownerBoss.DungeonSize)
			{

				var nextSlot = ownerBoss.Dungeon[roomIndex + 1];
				var nextRoom = nextSlot.RoomStack.Peek();
				if (nextSlot.IsActive)
				{
					if (RoomType == RoomTypes.Any || nextRoom.RoomType.ToString() == RoomType.ToString())
					{
						availableTargets.Add(nextRoom);

					}
				}
			}
			return availableTargets;
		}
	}
}
