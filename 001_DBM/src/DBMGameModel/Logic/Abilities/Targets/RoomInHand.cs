/*
 * Offers rooms from the hand of the owner or of the opponents, grouped by player and filtered by
 * level and type. The setters pass Number on to TargetsAmount, AllRequired to
 * targetsAmountRequired, and PlayerType to HasSecretValues. The constructor that takes a boss
 * fixes the owner instead of looking it up from the ability owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class RoomInHand : ComposedTargetProvider
    {
        private bool allRequired;
        private int number;
        private PlayerTypes playerType;
        /// <summary>
        /// When set, this replaces the owner that would otherwise be looked up from the ability.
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
                this.targetsAmountRequired = value;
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
                this.TargetsAmount = value;
            }
        }

        [RequiredParameter]
        public RoomLevels RoomLevel { get; set; }

        [RequiredParameter]
        public RoomTypes RoomType { get; set; }

        /// <summary>
        /// Only Opponent sets HasSecretValues; Opponents and Owner leave it false.
        /// </summary>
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
                this.HasSecretValues = value == PlayerTypes.Opponent;
            }
        }

        /// <summary>
        /// First chains to the other constructor. It then targets the given boss's own hand with
        /// one target, and the PlayerType setter leaves HasSecretValues false.
        /// </summary>
        public RoomInHand(Boss bossOwner, AbilityUnit ability)
            : this(ability)
        {
            this.bossOwner = bossOwner;
            this.PlayerType = PlayerTypes.Owner;
            this.Number = 1;
        }

        public RoomInHand(AbilityUnit ability)
            : base(ability)
        {
        }

        /// <summary>
        /// Takes five parameters in order: all-required flag, count, level, type, player type.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            this.AllRequired = Boolean.Parse(parameters[0]);
            this.Number = Int32.Parse(parameters[1]);
            this.RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[2]);
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[3]);
            this.PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[4]);
        }

        public override string ToString()
        {
            return String.Format("[{0}] [{1}] [{2}] Room in [{3}] hand", this.Number, this.RoomLevel, this.RoomType, this.PlayerType);
        }

        protected override IDictionary<Boss, IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard)
        {
            var result = new Dictionary<Boss, IEnumerable<ILogicCard>>();
            var ownerPlayer = this.bossOwner ?? gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);
            // The opponents are fetched even when only the owner's hand is used.
            var opponentPlayers = gameBoard.GetOpponents(ownerPlayer);

            // Any throws; Opponent and Opponents both include every opponent.
            if (this.PlayerType == PlayerTypes.Owner)
            {
                result.Add(ownerPlayer, ownerPlayer.RoomsInHand);
            }
            else if (this.PlayerType == PlayerTypes.Opponent ||
                     this.PlayerType == PlayerTypes.Opponents)
            {
                foreach (var opponent in opponentPlayers)
                {
                    result.Add(opponent, opponent.RoomsInHand);
                }
            }
            else
            {
                throw new NotSupportedException("Invalid playerType");
            }

            foreach (var ownerPlayerEntry in result.Keys.ToList())
            {
                // Cast<Room> gives access to the room members; a card that is not a Room would
                // throw once the query is enumerated.
                var roomQuery = result[ownerPlayerEntry].Cast<Room>();

                if (this.RoomLevel == RoomLevels.Advanced)
                {
                    roomQuery = roomQuery.Where(room => room.IsAdvanced);
                }
                else if (this.RoomLevel == RoomLevels.Ordinary)
                {
                    roomQuery = roomQuery.Where(room => !room.IsAdvanced);
                }

                if (this.RoomType != RoomTypes.Any)
                {
                    roomQuery = roomQuery.Where(room => room.RoomType.ToString() == this.RoomType.ToString());
                }

                // Each entry becomes a deferred query over the hand, so later changes to the hand
                // show up when it is enumerated.
                result[ownerPlayerEntry] = roomQuery;
            }
    
            return result;
        }
    }
}
