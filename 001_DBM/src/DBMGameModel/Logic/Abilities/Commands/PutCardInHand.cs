/*
 * Ability command that moves a room or spell card into a boss's hand. The card first goes through
 * the game board's RemoveRoomOrSpellFromGame and is then added to RoomsInHand or SpellsInHand
 * according to its type. Undo removes it from that hand again. A card that is neither a Room nor a
 * Spell is passed to the removal call but added to no hand.
 */
using System.Collections.Generic;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class PutCardInHand : BaseCommand
    {
        [RequiredTarget]
        public ILogicCard Target1;

        [RequiredTarget]
        public Boss Target2;

        public PutCardInHand(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {

        }

        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            // A Boss always goes to Target2 and never to Target1, so a boss card cannot be the
            // card moved. Any other non-null card binds Target1, once.
            if (target is Boss)
            {
                if (Target2 == null)
                {
                    this.Target2 = target as Boss;
                    isSetted = true;
                }
            }
            else if (target != null && Target1 == null)
            {
                this.Target1 = target;
                isSetted = true;
            }

            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
        }
        public override void Undo(GameBoard gameboard)
        {

            // Undo only takes the card out of the hand. It does not put it back where Execute
            // removed it from.
            if (this.Target1 is Room)
            {
                Target2.RoomsInHand.Remove(this.Target1 as Room);
            }
            else if (this.Target1 is Spell)
            {
                this.Target2.SpellsInHand.Remove(this.Target1 as Spell);
            }
        }
        public override void Execute(GameBoard gameboard)
        {
            gameboard.RemoveRoomOrSpellFromGame(this.Target1);
            if (this.Target1 is Room)
            {
                this.Target2.RoomsInHand.Add(this.Target1 as Room);
            }
            else if (this.Target1 is Spell)
            {
                this.Target2.SpellsInHand.Add(this.Target1 as Spell);
            }

        }


        public override string ToString()
        {
            return string.Format("[{1}] Put [{0}] in hand", this.Target1.NameOrDefault(), this.Target2.NameOrDefault());
        }
    }
}
