/*
 * Discards a boss's whole hand. Execute records the rooms and then the spells in hand into
 * cardsInHand and passes that list to the board's DiscardFromHand. Undo walks the same list, adds
 * each card back to the matching hand list and removes it from the matching discard pile.
 */
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DiscardAllHand : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        /// <summary>
        /// Filled by Execute and read by Undo. Clear sets it to null, so Undo after Clear, or
        /// before any Execute, fails on the foreach.
        /// </summary>
        private List<ILogicCard> cardsInHand;

        #region Constructors

        public DiscardAllHand(AbilityUnit ability)
            : base(ability)
        {
        }
        #endregion

        #region Public Methods
        public override void SetParameters(string[] parameters)
        {
        }

        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Boss && this.Target1 == null)
            {
                this.Target1 = target as Boss;
                ret = true;
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.cardsInHand = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            foreach (ILogicCard card in this.cardsInHand)
            {
                Room room = card as Room;
                if (room != null)
                {
                    // Add appends, so restored cards come back at the end of the hand lists, rooms
                    // before spells.
                    this.Target1.RoomsInHand.Add(room);
                    gameboard.DiscardPileRooms.Remove(room);
                }
                else
                {
                    // Any card that is not a Room is handled as a Spell.
                    Spell spell = card as Spell;
                    this.Target1.SpellsInHand.Add(spell);
                    gameboard.DiscardPileSpells.Remove(spell);
                }
            }
        }

        public override void Execute(GameBoard gameboard)
        {
            // ToList makes a separate list, so the record Undo depends on is fixed before the
            // board changes the hand lists.
            this.cardsInHand = this.Target1.RoomsInHand.Cast<ILogicCard>().Concat(this.Target1.SpellsInHand).ToList();
            gameboard.DiscardFromHand(this.Target1, this.cardsInHand);
        }

        public override string ToString()
        {
            return string.Format("[{0}] Discard his hand", LogicStrings.NameOrDefault(this.Target1));
        }
        #endregion
    }
}
