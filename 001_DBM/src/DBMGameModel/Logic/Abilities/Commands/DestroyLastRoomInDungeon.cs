/*
 * Destroys a room only when a hero stands in the slot whose top room is also the top room of slot
 * 0 of a boss's dungeon. SetTarget fills a Boss slot and a Hero slot. Execute compares the two top
 * rooms and asks the board to destroy the room on a match.
 */
using DBMGameModel.Info;
using System;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DestroyIfLastRoom : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        [RequiredTarget]
        public Hero Target2;

        public DestroyIfLastRoom(AbilityUnit ability) : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool result = false;
            if (target is Boss && this.Target1 == null)
            {
                this.Target1 = (target as Boss);
                result = true;
            }
            if (target is Hero && this.Target2 == null)
            {
                this.Target2 = (target as Hero);
                result = true;
            }
            return result;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // Undo always throws InvalidOperationException, so this command's effect cannot be
            // taken back through Undo.
            throw new InvalidOperationException();
        }

        public override void Execute(GameBoard gameboard)
        {
            Room topRoom = this.Target1.Dungeon[0].TopRoom;
            Room topRoom2 = this.Target2.InsideDungeonSlot.TopRoom;
            // Rooms are matched by UniqueID rather than by reference; when the hero is in another
            // slot nothing happens.
            if (topRoom.UniqueID == topRoom2.UniqueID)
            {
                gameboard.DestroyRoom(topRoom2, true);
            }
        }

        public override string ToString()
        {
            return string.Format("Destroy last room from boss {0}", LogicStrings.NameOrDefault(this.Target2, 0));
        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
