/*
 * Ability command in which one boss takes random room and/or spell cards from another boss's hand.
 * SetTarget binds the receiving boss as Target1 and the source boss as Target2, in the order they
 * arrive. Execute gathers the source's eligible cards, shuffles them and takes up to Number of
 * them. It sends each one through the game board's RemoveRoomOrSpellFromGame and then adds it to
 * the receiver's hand. Undo moves the recorded cards from the receiver's hand back to the
 * source's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static DBMGameModel.Info.CardInfo;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class PickRandomCardFromHand : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;
        [RequiredTarget]
        public Boss Target2;

        [RequiredParameter]
        public int Number;

        [RequiredParameter]
        public CardTypes CardType;

        /// <summary>
        /// Cards moved by the last Execute. Undo depends on this list, and Clear sets it to null.
        /// </summary>
        private List<ILogicCard> pickedCards;

        public PickRandomCardFromHand(AbilityUnit ability)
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
            // The first Boss offered becomes the receiver and the second becomes the source. A
            // third Boss, or any non-Boss, returns false.
            if (target is Boss)
            {
                if (Target1 == null)
                {
                    this.Target1 = target as Boss;
                    isSetted = true;
                }
                else if (Target2 == null)
                {
                    this.Target2 = target as Boss;
                    isSetted = true;
                }
            }

            return isSetted;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
            this.pickedCards = null;
        }
        public override void Undo(GameBoard gameboard)
        {
            for (int i = 0; i < this.pickedCards.Count; i++)
            {
                var logicCard = this.pickedCards[i];
                if (logicCard is Room)
                {
                    var room = logicCard as Room;
                    this.Target1.RoomsInHand.Remove(room);
                    this.Target2.RoomsInHand.Add(room);
                }
                else
                {
                    var spell = logicCard as Spell;
                    this.Target1.SpellsInHand.Remove(spell);
                    this.Target2.SpellsInHand.Add(spell);
                }
            }
        }
        public override void Execute(GameBoard gameboard)
        {
            this.pickedCards = new List<ILogicCard>();
            // Any collects both rooms and spells, while Room or Spell collects only that kind.
            // Union also drops any duplicate card.
            if (this.CardType == CardTypes.Any || this.CardType == CardTypes.Room)
            {
                pickedCards = pickedCards.Union(this.Target2.RoomsInHand).ToList();
            }
            if (this.CardType == CardTypes.Any || this.CardType == CardTypes.Spell)
            {
                pickedCards = pickedCards.Union(this.Target2.SpellsInHand).ToList();
            }
            // Caps the pick at what is available. Number 3 with 2 eligible cards picks both, and
            // an empty pool picks none.
            int numberPicked = Math.Min(this.Number, pickedCards.Count());
            this.pickedCards = RandomProvider.Shuffle(pickedCards).Take(numberPicked).ToList();

            foreach (var card in this.pickedCards)
            {
                gameboard.RemoveRoomOrSpellFromGame(card);
                // Anything that is not a Room is treated as a Spell, here and in Undo.
                if (card is Room)
                {
                    var room = card as Room;
                    this.Target1.RoomsInHand.Add(room);
                }
                else
                {
                    var spell = card as Spell;
                    this.Target1.SpellsInHand.Add(spell);
                }
            }
        }


        public override string ToString()
        {
            // Target1 is named as the receiver and Target2 as the boss whose hand is picked from.
            return string.Format("[{2}] Pick [{0}] random  [{1}] cards from  [{3}] hand",
                            this.Number,
                            this.CardType,
                            this.Target1.NameOrDefault(1),
                            this.Target2.NameOrDefault(2)
                            );
        }
    }
}
