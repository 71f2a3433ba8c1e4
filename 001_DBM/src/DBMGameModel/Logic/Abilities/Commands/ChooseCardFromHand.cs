/*
 * Describes one boss choosing a number of cards of a given type from another boss's hand. It
 * stores the two bosses, the count and the card type. Execute does nothing and Undo throws, so the
 * command only carries this data and its description.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Commands
{
    public class ChooseCardFromHand : BaseCommand
    {
        [RequiredTarget]
        public Boss Target1;

        [RequiredTarget]
        public Boss Target2;

        [RequiredParameter]
        public int Number;

        [RequiredParameter]
        public CardTypes CardType;

        #region Constructors

        public ChooseCardFromHand(AbilityUnit ability)
            : base(ability)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Expects the count at index 0 and a CardTypes name at index 1. int.Parse throws on text
        /// that is not a number. Zero and negative counts are accepted as they are.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            this.Number = int.Parse(parameters[0]);
            this.CardType = (CardTypes)Enum.Parse(typeof(CardTypes), parameters[1]);
        }

        /// <summary>
        /// The first Boss offered becomes Target1, the chooser in ToString. The second becomes
        /// Target2, whose hand is chosen from. A third call returns false. Nothing stops the same
        /// boss from filling both slots.
        /// </summary>
        public override bool SetTarget(ILogicCard target)
        {
            bool ret = false;
            if (target is Boss)
            {
                if (Target1 == null)
                {
                    this.Target1 = target as Boss;
                    ret = true;
                }
                else if (Target2 == null)
                {
                    Target2 = target as Boss;
                    ret = true;
                }
            }

            return ret;
        }

        public override void Clear()
        {
            this.Target1 = null;
            this.Target2 = null;
        }

        public override void Undo(GameBoard gameboard)
        {
            throw new NotSupportedException();
        }

        public override void Execute(GameBoard gameboard)
        {
        }

        public override string ToString()
        {
            return string.Format("[{0}] Choose [{1}] [{2}] cards from [{3}] hand", LogicStrings.NameOrDefault(this.Target1, 1), this.Number, this.CardType, LogicStrings.NameOrDefault(this.Target2, 2));
        }

        #endregion
    }
}
