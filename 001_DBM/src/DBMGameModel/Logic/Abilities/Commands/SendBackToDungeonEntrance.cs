/*
 * Ability command that sends a hero back to the entrance of its owner's dungeon. A hero inside the
 * dungeon is moved to the last slot and marked active, and its previous slot is recorded for Undo.
 * A hero not inside the dungeon is taken out of the owner's souls, with its health restored, or
 * out of the wounds, and is then enqueued on the owner's entrance queue.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class SendBackToDungeonEntrance : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        /// <summary>
        /// Index of the hero's slot before the last Execute. Clear sets it to -1, and the
        /// outside-dungeon branch of Execute leaves it unchanged.
        /// </summary>
        public Int32 previousSlot;

        public SendBackToDungeonEntrance(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {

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
            // Undo only reverses the in-dungeon case. A negative index means no slot was recorded,
            // and Undo throws NotSupportedException.
            if (this.previousSlot >= 0)
            {
                var owner = gameboard.GetOwnerPlayer(this.Target1);
                this.Target1.InsideDungeonSlot = owner.Dungeon[this.previousSlot];
            }
            else
                throw new NotSupportedException();
        }
        public override void Execute(GameBoard gameboard)
        {
            var owner = gameboard.GetOwnerPlayer(this.Target1);
            var currentRoom = this.Target1.InsideDungeonSlot;
            if (currentRoom != null)
            {
                this.previousSlot = owner.Dungeon.IndexOf(currentRoom);
                // The last slot, index DungeonSize - 1, serves as the first room. With a size of 5
                // the hero goes to Dungeon[4].
                this.Target1.InsideDungeonSlot = owner.Dungeon[owner.DungeonSize - 1];
                this.Target1.IsActiveHero = true;
            }
            else
            {
                if (owner.ContainsSoul(this.Target1))
                {
                    this.Target1.RestoreHealth();
                    owner.RemoveSouls(this.Target1);
                }
                else
                {
                    owner.RemoveWound(this.Target1);
                }
                owner.EntranceQueue.Enqueue(this.Target1);
            }

        }


        public override string ToString()
        {
            return string.Format("Send the hero [{0}] back to the first Room", this.Target1.NameOrDefault());
        }
    }
}
