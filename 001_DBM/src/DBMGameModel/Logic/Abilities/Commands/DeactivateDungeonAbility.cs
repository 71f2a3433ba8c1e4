/*
 * Locks the abilities of every active room in a boss's dungeon and can reverse that. Execute
 * records the rooms it locked in a private list, and Undo reads that same list. Undo must
 * therefore follow Execute on the same instance to have any effect.
 */
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Desactiva todas las habitaciones dentro de la dungeon [Target1]
    /// </summary>
    public class DeactivateDungeonAbility : BaseCommand, IUndoableCommand
    {

        [RequiredTarget]
        public Boss Target1;

        /// <summary>
        /// Rooms locked by the last Execute; null before Execute and after Undo.
        /// </summary>
        List<Room> deactivatedRooms;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public DeactivateDungeonAbility(AbilityUnit ability)
            : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool isTargeted = false;
            if (target is Boss && this.Target1 == null)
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
            // A null list means there is nothing to restore, so Undo without a prior Execute, or a
            // second Undo, does nothing.
            if (deactivatedRooms != null)
            {
                foreach (var item in deactivatedRooms)
                {
                    item.Ability.IsLocked = false;
                }
                deactivatedRooms = null;
            }
        }

        public override void Execute(GameBoard gameboard)
        {
            if (Target1 != null)
            {
                // Rooms with no Ability are skipped because there is nothing to lock on them.
                // ToList fixes the set so that Undo unlocks exactly these rooms.
                deactivatedRooms = Target1.DungeonActiveRooms.Where(r => r.Ability != null).ToList();
                foreach (var item in deactivatedRooms)
                {
                    item.Ability.IsLocked = true; 
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Deactivate Dungeon [{0}]", LogicStrings.NameOrDefault(Target1));
        }
        public override void SetParameters(string[] parameters)
        {
        }
    }
}
