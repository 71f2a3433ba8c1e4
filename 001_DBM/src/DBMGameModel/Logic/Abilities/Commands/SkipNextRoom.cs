/*
 * Moves a hero a number of slots toward the start of the owning boss's dungeon list. Execute looks
 * up the hero's current slot index and shifts it down by Number. It then keeps the result inside
 * the list or hands a negative index to the game board. Undo is empty.
 */
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Skip next [Number] rooms
    /// </summary>
    public class SkipNextRoom : BaseCommand
    {
        /// <summary>
        /// Target Choosen Hero.
        /// </summary>
        [RequiredTarget]
        public Hero Target1;

        /// <summary>
        /// Number
        /// </summary>
        [RequiredParameter]
        public int Number;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public SkipNextRoom(AbilityUnit ability)
            : base(ability)
        {

        }

        public override void SetParameters(string[] parameters)
        {
            Number = int.Parse(parameters[0]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            if (target is Hero && Target1 == null)
            {
                this.Target1 = target as Hero;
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
            // The boss returned for the hero supplies the dungeon list searched below.
            Boss owner = gameboard.GetOwnerPlayer(Target1);
            DungeonSlot currentSlot = Target1.InsideDungeonSlot;
            
            int indexSlot = owner.Dungeon.IndexOf(currentSlot);
            //Si es -1 quiere decir que esta afuera de la dungeon
            //si es 0 lo debemos dejar en su lugar
            if (indexSlot != 0)
            {
                // Math.Min caps the new index at 4. For example, index 3 with Number 2 gives 1, so
                // the hero moves to Dungeon[1].
                int newSlotIndex = Math.Min(4, indexSlot - Number);
                DungeonSlot newSlot = null;
                if (newSlotIndex >= 0)
                {
                    newSlot = owner.Dungeon[newSlotIndex];
                }
                else
                {
                    // A negative index puts the hero in Dungeon[0] and passes the negative value
                    // to SetHeroToSlot. For example, a hero outside the dungeon (index -1) with
                    // Number 1 gives -2.
                    newSlot = owner.Dungeon[0];
                    gameboard.SetHeroToSlot(newSlotIndex);

                }
                //movemos el heroe
                Target1.InsideDungeonSlot = newSlot;
            }
        }

        public override string ToString()
        {
            return String.Format("Skips [{1}] rooms from [{0}]", LogicStrings.NameOrDefault(Target1), Number);
        }
    }
}
