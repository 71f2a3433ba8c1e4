/*
 * Finds the hero standing in the room that owns this ability, and takes no parameters. It locates
 * the owner's dungeon slot whose top room is that room. It then returns the first hero in the
 * owner's entrance queue that is inside that slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class HeroInThisRoom : SingleTargetProvider
    {
        public HeroInThisRoom(AbilityUnit ability)
            : base(ability)
        {
            this.NeedPlayerIteraction = false;
        }

        public override void SetParameters(string[] parameters)
        {}

        public override string ToString()
        {
            return String.Format("Hero in this room");
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
            var result = new List<Hero>();
            var ownerRoom = this.Ability.AbilityOwner as Room;

            var ownerPlayer = gameBoard.GetOwnerPlayer(ownerRoom);
            // Only the top room of a slot matches, so a room lying under another room finds no
            // slot and the result stays empty.
            var roomSlot = ownerPlayer.Dungeon.FirstOrDefault(slot => slot.TopRoom == ownerRoom);
            if (roomSlot != null)
            {
                // At most one hero is returned, even if several heroes share the slot.
                var hero = ownerPlayer.EntranceQueue.FirstOrDefault(h => h.InsideDungeonSlot == roomSlot);
                if (hero != null)
                {
                    result.Add(hero);
                }
            }

            return result;
        }
    }
}
