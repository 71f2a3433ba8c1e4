/*
 * Sends a hero back to the entrance of a boss's dungeon, treating the last slot with a built room
 * as the entrance. SetTarget takes one hero and one boss in any order, and Execute moves the hero.
 * Undo throws NotSupportedException, so the move cannot be reversed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Set the Hero[Target1] at the dungeon[Target2] entrance
    /// </summary>
    public class ReturnToDungeonEntrance : BaseCommand
    {
        /// <summary>
        /// Target Choosen HERO.
        /// </summary>
        [RequiredTarget]
        public Hero Target1;

        /// <summary>
        /// Target Choosen Boss.
        /// </summary>
        [RequiredTarget]
        public Boss Target2;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public ReturnToDungeonEntrance(AbilityUnit ability)
            : base(ability)
        {
            
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Hero)
            {
                if (Target1 == null)
                {
                    this.Target1 = target as Hero;
                    isTargeted = true;
                }

            }
            else if (target is Boss && Target2 == null)
            {
                this.Target2 = target as Boss;
                isTargeted = true;
            }

            return isTargeted;
        }

        public override void Clear()
        {
            Target1 = null;
            Target2 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            throw new NotSupportedException();
        }

        public override void Execute(GameBoard gameboard)
        {
            // Slots without a room are ignored, so the entrance is the last built slot in list
            // order; the result is null if no slot is built.
            var lastSlot = Target2.Dungeon.LastOrDefault(s => s.TopRoom != null);
            // A hero already standing in that slot is moved fully outside instead: the last entry
            // of SlotsPassed is dropped and the hero's slot becomes null. Otherwise the hero is
            // placed in the last built slot.
            if (lastSlot == Target1.InsideDungeonSlot)
            {
                Target1.SlotsPassed.Remove(Target1.SlotsPassed.LastOrDefault());
                lastSlot = null;
            }
            Target1.InsideDungeonSlot = lastSlot;
        }

        public override string ToString()
        {
            return String.Format("Return [{0}] at the entrance of [{1}] dungeon", LogicStrings.NameOrDefault(Target1,1),
                LogicStrings.NameOrDefault(Target2,2));
        }
        public override void SetParameters(string[] parameters)
        {
            
        }
    }
}
