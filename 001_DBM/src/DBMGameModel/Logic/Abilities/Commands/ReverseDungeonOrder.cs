/*
 * Reverses the order of the built rooms in a boss's dungeon. Execute builds a new list with the
 * built slots reversed, followed by the empty slots in their original order, and assigns it to
 * Dungeon. Undo is empty.
 */
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Reverse the order of the built rooms in the boss [Target1] dungeon.
    /// </summary>
    public class ReverseDungeonOrder : BaseCommand
    {
        /// <summary>
        /// Target Boss .
        /// </summary>
        [RequiredTarget]
        public Boss Target1;

        public ReverseDungeonOrder(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Boss && Target1 == null)
            {
                this.Target1 = target as Boss;
                isTargeted = true;
            }

            return isTargeted;
        }

        public override void Clear()
        {
            Target1 = null;
        }

        public override void Undo(GameBoard gameboard)
        {

        }

        public override void Execute(GameBoard gameboard)
        {
            // For example, [A, B, empty1, C, empty2] becomes [C, B, A, empty1, empty2], so every
            // empty slot moves behind all the built ones.
            var newOrder = Target1.Dungeon.Where(d => d.TopRoom != null).Reverse().ToList();
            newOrder.AddRange(Target1.Dungeon.Where(d => d.TopRoom == null));
            // Dungeon is replaced with a new list, so code still holding the old list keeps the
            // old order.
            Target1.Dungeon = newOrder;
        }

        public override string ToString()
        {
            return string.Format("New Order the placement of the Rooms from: [{0}]", Target1);
        }
    }
}
