/*
 * Ability command that makes one boss discard a given number of hand cards of a given type. The
 * count and card type come from strings, and the boss is bound through SetTarget. Execute builds a
 * target provider for the card type and passes it with the boss to the game board, which does the
 * choosing and discarding. Undo is not supported, and Clear only unbinds the boss.
 */
using System;
using System.Linq;
using static DBMGameModel.Info.CardInfo;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class DiscardSomeCardFromHand : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        [RequiredParameter]
        public int Number;
        [RequiredParameter]
        public CardTypes CardType;

        public DiscardSomeCardFromHand(AbilityUnit ability)
            : base(ability)
        {
        }

        /// <summary>
        /// Expects parameters[0] to be an integer count and parameters[1] to be a CardTypes member
        /// name. A missing entry throws IndexOutOfRangeException, a non-number throws
        /// FormatException and an unknown name throws ArgumentException.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            this.Number = Int32.Parse(parameters[0]);
            this.CardType = (CardTypes)Enum.Parse(typeof(CardTypes), parameters[1]);

        }
        public override bool SetTarget(ILogicCard target)
        {
            bool isSetted = false;
            // Only the first Boss offered is bound. Later calls and non-Boss targets return false
            // and leave the field unchanged.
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
        }
        public override void Undo(GameBoard gameboard)
        {
            throw new NotSupportedException();

        }
        public override void Execute(GameBoard gameboard)
        {
            BaseTargetProvider targetProvider;

            // Any searches the whole hand and Room searches only rooms. Every other CardTypes
            // value falls through to the spell provider.
            if (this.CardType == CardTypes.Any)
                targetProvider = new CardInHand(this.Target1, this.Ability)
                {
                    Number = this.Number
                };
            else if (this.CardType == CardTypes.Room)
                targetProvider = new RoomInHand(this.Target1, this.Ability)
                {
                    Number = this.Number
                };
            else
                targetProvider = new SpellInHand(this.Target1, this.Ability)
                {
                    Number = this.Number
                };
            gameboard.ChooseTargetAndDiscardSelected(this.Target1, targetProvider);
        }


        public override string ToString()
        {
            return string.Format("[{2}] Discard [{0}] random [{1}] cards from hand",
                this.Number,
                this.CardType,
                this.Target1.NameOrDefault());

        }
    }
}
