/*
 * Discards a given number of randomly picked cards of a given type from a boss's hand. Execute
 * builds a pool from the hand's rooms, its spells or both, shuffles it with RandomProvider and
 * takes the first Number. It then discards each picked card through the board and logs any card
 * the board rejects. Undo moves the recorded cards from the discard piles back into hand. The
 * discardedCards list links Execute to Undo, and Clear resets it to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DiscardRandomCardFromHand : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        [RequiredParameter]
        public int Number;

        [RequiredParameter]
        public CardTypes CardType;

        /// <summary>
        /// The cards picked by the last Execute. Undo reads it, so Undo before Execute or after
        /// Clear fails.
        /// </summary>
        private List<ILogicCard> discardedCards;

        #region Constructors

        public DiscardRandomCardFromHand(AbilityUnit ability)
            : base(ability)
        {
        }
        #endregion

        #region Public Methods
        public override void SetParameters(string[] parameters)
        {
            // Expects the count at index 0 and a CardTypes name at index 1.
            this.Number = int.Parse(parameters[0]);
            this.CardType = (CardTypes)Enum.Parse(typeof(CardTypes), parameters[1]);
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
            this.discardedCards = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            // Each recorded Room leaves DiscardPileRooms and rejoins RoomsInHand. Every other card
            // leaves DiscardPileSpells and rejoins SpellsInHand.
            for (int i = 0; i < this.discardedCards.Count; i++)
            {
                ILogicCard card = this.discardedCards[i];
                if (card is Room)
                {
                    Room room = card as Room;
                    gameboard.DiscardPileRooms.Remove(room);
                    this.Target1.RoomsInHand.Add(room);
                }
                else
                {
                    Spell spell = card as Spell;
                    gameboard.DiscardPileSpells.Remove(spell);
                    this.Target1.SpellsInHand.Add(spell);
                }
            }
        }

        public override void Execute(GameBoard gameboard)
        {
            this.discardedCards = new List<ILogicCard>();
            IEnumerable<ILogicCard> cards = Enumerable.Empty<ILogicCard>();
            // Any puts both rooms and spells in the pool, and Room or Spell puts in one kind. Any
            // other CardType leaves the pool empty, so nothing is discarded.
            if (this.CardType == CardTypes.Any || this.CardType == CardTypes.Room)
            {
                // Union also drops any element equal to one already in the pool.
                cards = cards.Union(this.Target1.RoomsInHand);
            }

            if (this.CardType == CardTypes.Any || this.CardType == CardTypes.Spell)
            {
                cards = cards.Union(this.Target1.SpellsInHand);
            }

            // Take copes with a short pool. Number 3 with only 2 candidates discards both, and
            // Number 0 or a negative number discards none.
            this.discardedCards = RandomProvider.Shuffle(cards, true).Take(this.Number).ToList();
            foreach (ILogicCard card in this.discardedCards)
            {
                // A failed discard is logged and the loop goes on. The card stays in
                // discardedCards, so Undo handles it like the others.
                try
                {
                    gameboard.DiscardFromHand(this.Target1, card, true);
                }
                catch
                {
                    DBM.Services.Log.LogService.Instance.LogError(DBM.Services.Log.LogCategory.GameLogic, string.Format("Command DiscardRandomCardFromHand did not found the card {0} in player's hand", card));
                }
            }
        }

        public override string ToString()
        {
            // The format indices are reordered so the boss name comes first.
            return string.Format("[{2}] Discard [{0}] random [{1}] cards from hand", this.Number, this.CardType, LogicStrings.NameOrDefault(this.Target1));
        }
        #endregion
    }
}
