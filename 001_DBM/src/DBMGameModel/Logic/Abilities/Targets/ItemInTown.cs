/*
 * Lists items in town as targets, choosing by item state between items waiting to be attached,
 * items held by heroes in the town queue, or both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class ItemInTown : SingleTargetProvider
    {
        [RequiredParameter]
        public ItemStates State;

        public ItemInTown(AbilityUnit ability): base(ability)
        {
            this.HasOnboardVisibleTargets = true;
        }

        public override void SetParameters(string[] parameters)
        {
            this.State = (ItemStates)Enum.Parse(typeof(ItemStates), parameters[0]);
        }

        public override string ToString()
        {
            return String.Format("[{0}] Item in Town", this.State);
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
			var result = new List<Item>();

            // Attached skips the pending items and UnAttached skips the held ones. Any other state
            // takes both, with pending items first.
            if (this.State != ItemStates.Attached)
            {
                result.AddRange(gameBoard.PendingToAttachItems);
            }

			if(this.State != ItemStates.UnAttached)
			{
			    // Only heroes with HasItem contribute, each with its one active item.
			    var attachedItems = from hero in gameBoard.HeroesInTownQueue
				        where hero.HasItem
						select hero.ActiveItem;

                result.AddRange(attachedItems);
			}

			return result;
        }
    }
}
