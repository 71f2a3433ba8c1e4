/*
 * Ability command that kills the hero standing in a given room. Execute finds the room's owner and
 * scans that owner's entrance queue for the first hero whose dungeon slot has this room on top,
 * then passes that hero to the game board's KillHero. If no hero matches, nothing happens, and
 * Undo is not supported.
 */
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class KillHeroInRoom : BaseCommand
    {
        [RequiredTarget]
        public Room Target1;

        public KillHeroInRoom(AbilityUnit ability)
            : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            if (target is Room && Target1 == null)
            {
                this.Target1 = target as Room;
                isSetted = true;
            }
            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
        }
        public override void Undo(GameBoard gameboard)
        {
            throw new System.NotSupportedException();
        }
        public override void Execute(GameBoard gameboard)
        {
            // Heroes with no InsideDungeonSlot are skipped by the null check. A hero matches only
            // while this room is the top room of its slot, so a room covered by another room in
            // the same slot finds no hero.
            var heroToBeKilled = gameboard.GetOwnerPlayer(this.Target1).EntranceQueue
            .FirstOrDefault(hero => hero.InsideDungeonSlot != null && hero.InsideDungeonSlot.TopRoom == this.Target1);

            if (heroToBeKilled != null)
            {
                gameboard.KillHero(heroToBeKilled);
            }
        }


        public override string ToString()
        {

            return string.Format("Kill Hero in [{0}]",
                this.Target1.NameOrDefault());

        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
