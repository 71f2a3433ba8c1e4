/*
 * Target provider offering spells from a hand, either the owner's or each opponent's. The three
 * parameter properties push their values into the base provider as they are set, so both
 * constructors and SetParameters go through them. InternalGetAvailableTargets maps each chosen
 * player to the spells in hand that may be picked. It leaves out the card that owns this ability
 * and any spell that already owns a pending ability transaction.
 */
using DBMGameModel.Info;
using System;
using System.Linq;
namespace DBMGameModel.Logic.Abilities.Targets
{
    public class SpellInHand : ComposedTargetProvider
    {
        private bool allRequired;

        private int number;

        private PlayerTypes playerType;

        /// <summary>
        /// Boss given to the first constructor; when it is null, the owner is looked up from the
        /// ability on each call.
        /// </summary>
        private Boss bossOwner;

        [RequiredParameter]
        public bool AllRequired
        {
            get
            {
                return this.allRequired;
            }
            set
            {
                this.allRequired = value;
                base.targetsAmountRequired = value;
            }
        }

        [RequiredParameter]
        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
                base.TargetsAmount = value;
            }
        }

        [RequiredParameter]
        public PlayerTypes PlayerType
        {
            get
            {
                return this.playerType;
            }
            set
            {
                this.playerType = value;
                // Only Opponent marks the values as secret; Opponents and Owner do not.
                base.HasSecretValues = (value == PlayerTypes.Opponent);
            }
        }

        /// <summary>
        /// Going through the properties sets the base's TargetsAmount to 1; AllRequired stays
        /// false.
        /// </summary>
        public SpellInHand(Boss bossOwner, AbilityUnit ability) : this(ability)
        {
            this.bossOwner = bossOwner;
            this.PlayerType = PlayerTypes.Owner;
            this.Number = 1;
        }

        public SpellInHand(AbilityUnit ability) : base(ability)
        {
        }

        public override void SetParameters(string[] parameters)
        {
            // The order is AllRequired, Number, PlayerType; bool.Parse takes true or false in any
            // case, and a bad value throws.
            this.AllRequired = bool.Parse(parameters[0]);
            this.Number = int.Parse(parameters[1]);
            this.PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[2]);
        }

        public override string ToString()
        {
            return string.Format("[{0}] Spell in [{1}] hand", this.Number, this.PlayerType);
        }

        protected override System.Collections.Generic.IDictionary<Boss, System.Collections.Generic.IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard)
        {
            System.Collections.Generic.Dictionary<Boss, System.Collections.Generic.IEnumerable<ILogicCard>> dictionary = new System.Collections.Generic.Dictionary<Boss, System.Collections.Generic.IEnumerable<ILogicCard>>();
            Boss boss = this.bossOwner ?? gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);
            System.Collections.Generic.IEnumerable<Boss> opponents = gameBoard.GetOpponents(boss);
            if (this.PlayerType == PlayerTypes.Owner)
            {
                dictionary.Add(boss, this.GetValidSpellsInHand(boss, gameBoard));
            }
            else
            {
                // Any PlayerType other than Owner, Opponent or Opponents throws
                // NotSupportedException; Opponent and Opponents both list every opponent, one
                // entry each.
                if (this.PlayerType != PlayerTypes.Opponent && this.PlayerType != PlayerTypes.Opponents)
                {
                    throw new NotSupportedException("Invalid playerType");
                }
                foreach (Boss current in opponents)
                {
                    dictionary.Add(current, this.GetValidSpellsInHand(current, gameBoard));
                }
            }
            return dictionary;
        }

        private System.Collections.Generic.List<Spell> GetValidSpellsInHand(Boss player, GameBoard gameboard)
        {
            // The list is built at once, so later hand changes do not alter the returned targets.
            return (from spell in player.SpellsInHand
                    where spell != this.Ability.AbilityOwner && !gameboard.PendingAbilityTransactions.Any((AbilityTransaction t) => t.AbilityOwner == spell)
                    select spell).ToList();
        }
    }
}
