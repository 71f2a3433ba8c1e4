/*
 * Moves a hero's active item into a boss's scorekeeping. SetTarget fills the hero slot and the
 * boss slot from the first card of each kind. Execute detaches the item from the hero and,
 * depending on CardState, adds it to the boss's discarded items or makes it the boss's active
 * item. Undo is empty, so the move is permanent.
 */
using System;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    /// <summary>
    /// Set Hero[Target1] item into the boss[Target2] scorekeeping
    /// </summary>
    public class PlaceItemAtScorekeep : BaseCommand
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
        /// In wich state the item will be place
        /// </summary>
        [RequiredParameter]
        public CardStates CardState;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="ability"></param>
        public PlaceItemAtScorekeep(AbilityUnit ability)
            : base(ability)
        {

        }

        public override void SetParameters(string[] parameters)
        {
            CardState = (CardStates)Enum.Parse(typeof(CardStates), parameters[0]);
        }

        public override bool SetTarget(ILogicCard target)
        {
            var isTargeted = false;
            // A hero offered while Target1 is already set returns false and is not tried as a
            // boss.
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

        public override void Execute(GameBoard gameboard)
        {
            if (Target1.HasItem)
            {
                Item temp = Target1.ActiveItem;
                // The item is taken from the hero before the state is checked, so for a CardState
                // other than FaceDown or FaceUp it ends up on neither card.
                Target1.ActiveItem = null;

                if (CardState == CardStates.FaceDown)
                {
                    Target2.DiscardItems.Add(temp);
                }
                else if (CardState == CardStates.FaceUp)
                {
                    // The boss's current active item goes through DiscardActiveItem before the new
                    // item is set.
                    Target2.DiscardActiveItem();
                    Target2.SetActiveItem(temp);
                }
            }
        }

        public override void Undo(GameBoard gameboard)
        {

        }

        public override string ToString()
        {
            return String.Format("Place [{0}] Item from [{1}] at [{2}] scorekeeping", CardState, LogicStrings.NameOrDefault(Target1), LogicStrings.NameOrDefault(Target2,2));
        }
    }
}
