/*
 * Attaches an item card to a hero card. SetTarget fills two slots, one Hero and one Item, in
 * whichever order they are offered. Execute then makes the item the hero's active item and takes
 * it out of the board's pending-to-attach list.
 */
namespace DBMGameModel.Logic.Abilities.Commands
{
    public class AttachItemToHero : BaseCommand
    {
        [RequiredTarget]
        public Hero Target1;

        [RequiredTarget]
        public Item Item;

        public AttachItemToHero(AbilityUnit ability) : base(ability)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            // Returns true when either slot was filled by this card; a second Hero or Item is
            // refused once its slot is taken.
            bool result = false;
            if (target is Hero && this.Target1 == null)
            {
                this.Target1 = (target as Hero);
                result = true;
            }
            if (target is Item && this.Item == null)
            {
                this.Item = (target as Item);
                result = true;
            }
            return result;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Item = null;
        }

        public override void Undo(GameBoard gameboard)
        {
        }

        public override void Execute(GameBoard gameboard)
        {
            this.Target1.ActiveItem = this.Item;
            gameboard.PendingToAttachItems.Remove(this.Item);
        }

        public override string ToString()
        {
            return string.Format("Attach Item {0} to hero  {1}", LogicStrings.NameOrDefault(this.Item, 0), LogicStrings.NameOrDefault(this.Target1, 0));
        }

        public override void SetParameters(string[] parameters)
        {
        }
    }
}
