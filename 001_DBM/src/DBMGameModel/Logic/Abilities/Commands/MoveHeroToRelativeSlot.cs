/*
 * Ability command that moves a hero a signed number of slots within its owner's dungeon. Execute
 * records the index of the hero's current slot, adds Number and clamps the result into the
 * dungeon, then assigns that slot. Undo restores the recorded slot.
 */
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class MoveHeroToRelativeSlot : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        [RequiredParameter]
        public Int32 Number;

        /// <summary>
        /// Index of the hero's slot before the last Execute. Clear sets it to -1, and IndexOf also
        /// gives -1 when the hero's slot is not in the owner's Dungeon.
        /// </summary>
        public Int32 previousSlot;

        public MoveHeroToRelativeSlot(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            this.Number = Int32.Parse(parameters[0]);

        }
        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            if (target is Hero && Target1 == null)
            {
                this.Target1 = target as Hero;
                isSetted = true;
            }
            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.previousSlot = -1;
        }
        public override void Undo(GameBoard gameboard)
        {
            var owner = gameboard.GetOwnerPlayer(this.Target1);
            this.Target1.InsideDungeonSlot = owner.Dungeon[this.previousSlot];
        }
        public override void Execute(GameBoard gameboard)
        {
            var owner = gameboard.GetOwnerPlayer(this.Target1);
            var currentRoom = this.Target1.InsideDungeonSlot;

            this.previousSlot = owner.Dungeon.IndexOf(currentRoom);
            var futureSlot = (int)previousSlot + this.Number;
            // Clamps the result to 0..DungeonSize-1. With a size of 5, a hero in slot 3 moved by 4
            // ends in slot 4, and the same hero moved by -6 ends in slot 0.
            futureSlot = Math.Max(0, Math.Min(owner.DungeonSize - 1, futureSlot));

            this.Target1.InsideDungeonSlot = owner.Dungeon[futureSlot];
        }


        public override string ToString()
        {
            return string.Format("Moves back [{0}] [{1}] Room slots",
               this.Target1.NameOrDefault(),
               this.Number);
        }
    }
}
