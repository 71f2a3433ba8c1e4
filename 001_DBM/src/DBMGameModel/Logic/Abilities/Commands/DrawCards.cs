/*
 * Ability command that draws a number of room or spell cards into a boss's hand and can put them
 * back. Execute asks the game board to draw and records in drawedCards the cards in hand that were
 * not in the earlier hand list. Undo walks that record, enqueuing each card on the matching deck
 * and removing it from the hand. Clear drops both the target and the record, so Undo needs an
 * Execute after the last Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DrawCards : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        [RequiredParameter]
        public int Number;
        [RequiredParameter]
        public CardTypes CardType;

        /// <summary>
        /// Cards added by the last Execute. It is null until Execute runs and again after Clear.
        /// </summary>
        private List<ILogicCard> drawedCards;

        public DrawCards(AbilityUnit ability)
            : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            this.Number = Int32.Parse(parameters[0]);
            this.CardType = (CardTypes)Enum.Parse(typeof(CardTypes), parameters[1]);

        }
        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            if (target is Boss && Target1 == null)
            {
                this.Target1 = target as Boss;
                isSetted = true;
            }
            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.drawedCards = null;
        }
        public override void Undo(GameBoard gameboard)
        {

            // With CardType Any nothing is restored here. This matches Execute, which throws for
            // anything but Room or Spell.
            for (int i = 0; i < this.drawedCards.Count; i++)
            {
                ILogicCard card = this.drawedCards[i];
                if (this.CardType == CardTypes.Room)
                {
                    gameboard.DeckRooms.Enqueue(card as Room);
                    this.Target1.RoomsInHand.Remove(card as Room);
                }
                else if (this.CardType == CardTypes.Spell)
                {
                    gameboard.DeckSpells.Enqueue(card as Spell);
                    this.Target1.SpellsInHand.Remove(card as Spell);
                }
            }
        }
        public override void Execute(GameBoard gameboard)
        {
            drawedCards = new List<ILogicCard>();
            List<ILogicCard> inHand = this.Target1.AllCardsInHand;
            // Only Room and Spell can be drawn. Any other CardTypes value, such as Any, throws
            // NotSupportedException after drawedCards has already been reset to an empty list.
            if (this.CardType == CardTypes.Room)
                gameboard.DrawToHand(this.Target1, typeof(Room), this.Number);

            else if (this.CardType == CardTypes.Spell)
                gameboard.DrawToHand(this.Target1, typeof(Spell), this.Number);
            else
                throw new NotSupportedException();
            // Except yields the distinct cards of the current hand that are absent from inHand.
            // These are the cards Undo later returns to the deck.
            drawedCards.AddRange(this.Target1.AllCardsInHand.Except(inHand));
       
        }


        public override string ToString()
        {
            return string.Format("[{2}] Draw [{0}] [{1}] cards", this.Number, this.CardType, this.Target1.NameOrDefault());
        }
    }
}
