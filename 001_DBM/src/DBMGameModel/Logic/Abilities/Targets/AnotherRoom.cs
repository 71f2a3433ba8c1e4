/*
 * Yields the top room of every active slot in the owner's dungeon except the slot holding the
 * ability's owning room. It keeps the default of one target with player interaction, so
 * autoresolve succeeds only when exactly one such room exists and throws when there is none.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using static DBMGameModel.Info.CardInfo;
using DBMGameModel.Logic;

namespace DBMGameModel.Logic.Abilities.Targets
{
	public class AnotherRoom : SingleTargetProvider
	{
		public AnotherRoom(AbilityUnit ability)
			: base(ability)
		{
			HasOnboardVisibleTargets = true;
		}

		public override void SetParameters(params string[] parameters)
		{
		}

		public override string ToString()
		{
			return string.Format("Another Room");
		}

		public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
		{
			var ownerRoom = Ability.AbilityOwner as Room;
			var ownerBoss = gameBoard.GetOwnerPlayer(ownerRoom);
			// If the owner room sits in no slot, the index is -1 and every active slot is yielded.
			var slotIndex = ownerBoss.Dungeon.FindIndex(slot => slot.RoomStack.Contains(ownerRoom));
			for (int i = 0; i < ownerBoss.DungeonSize; i++)
			{
				var slot = ownerBoss.Dungeon[i];
				if (i != slotIndex && slot.IsActive)
				{
					yield return slot.RoomStack.Peek();
				}
			}
		}
	}
}
