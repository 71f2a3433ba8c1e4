/*
 * Ability command that flips an item card for its owner. If the item is the owner's active item,
 * it is discarded. Otherwise the current active item is discarded and this item becomes active.
 * The command takes no parameters and has no undo.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class FlipItem : BaseCommand
    {
        [RequiredTarget]
        public Item Target1;

        public FlipItem(AbilityUnit ability)
            : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            if (target is Item && Target1 == null)
            {
                this.Target1 = target as Item;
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
            throw new NotSupportedException();
        }
        public override void Execute(GameBoard gameboard)
        {
            var owner = gameboard.GetOwnerPlayer(this.Target1);
            // This is read before the discard below because the choice depends on the state before
            // it. HasItem is checked first, so a player with no item counts this item as inactive.
            var isActive = owner.HasItem && owner.ActiveItem == this.Target1;
            owner.DiscardActiveItem();
            if (!isActive)
            {
                owner.SetActiveItem(this.Target1);
            }
        }


        public override string ToString()
        {

            return string.Format("Flip over a [{0}]",
                this.Target1.NameOrDefault());

        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
