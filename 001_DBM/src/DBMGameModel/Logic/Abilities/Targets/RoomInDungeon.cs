/*
 * Lists the usable top rooms in the dungeons of the owner, the opponents or both, grouped by
 * player for the composed-target base. Rooms are filtered by level and type, and optionally by
 * whether the active hero stands in them. The Number and AllRequired setters pass the count and
 * the all-required flag on to base fields. The constructor that takes a boss fixes the owner
 * directly instead of looking it up from the ability owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class RoomInDungeon : ComposedTargetProvider
    {
        private bool allRequired;
        private int number;
        /// <summary>
        /// When set, this replaces the owner that would otherwise be looked up from the ability.
        /// </summary>
        private Boss bossOwner;

        [RequiredParameter]
        public RoomLevels RoomLevel;

        [RequiredParameter]
        public RoomTypes RoomType;

        [RequiredParameter]
        public PlayerTypes PlayerType;

        [RequiredParameter]
        public bool HasHeroInside;

        /// <summary>
        /// Setting this also sets targetsAmountRequired in the base.
        /// </summary>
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

        /// <summary>
        /// Setting this also sets TargetsAmount in the base.
        /// </summary>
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

        /// <summary>
        /// First chains to the other constructor, so HasOnboardVisibleTargets is set. It then
        /// defaults to the given boss's own dungeon with one target; AllRequired stays false.
        /// </summary>
        public RoomInDungeon(Boss bossOwner, AbilityUnit ability)
            : this(ability)
        {
            this.bossOwner = bossOwner;
            this.PlayerType = PlayerTypes.Owner;
            this.Number = 1;
        }

        public RoomInDungeon(AbilityUnit ability)
            : base(ability)
        {
            this.HasOnboardVisibleTargets = true;
        }

        /// <summary>
        /// Takes six parameters in order: all-required flag, count, level, type, player type,
        /// hero-inside flag.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            this.AllRequired = Boolean.Parse(parameters[0]);
            this.Number = Int32.Parse(parameters[1]);
            this.RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[2]);
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[3]);
            this.PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[4]);
            this.HasHeroInside = Boolean.Parse(parameters[5]);
        }

        public override string ToString()
        {
            return String.Format("[{0}] [{1}] [{2}] Room in [{3}] dungeon", this.Number, this.RoomLevel, this.RoomType, this.PlayerType);
        }

        protected override IDictionary<Boss, IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard)
        {
            var result = new Dictionary<Boss, IEnumerable<ILogicCard>>();
            var ownerPlayer = this.bossOwner ?? gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);
            var playerDungeonList = new Dictionary<Boss, IEnumerable<DungeonSlot>>();

            // Owner and Any include the owner; Opponent, Opponents and Any each include every
            // opponent returned.
            if (this.PlayerType == PlayerTypes.Any ||
                this.PlayerType == PlayerTypes.Owner)
            {
                playerDungeonList.Add(ownerPlayer, ownerPlayer.Dungeon);
            }

            if (this.PlayerType == PlayerTypes.Any ||
                this.PlayerType == PlayerTypes.Opponent ||
                this.PlayerType == PlayerTypes.Opponents)
            {
                var opponents = gameBoard.GetOpponents(ownerPlayer);
                foreach (var opponent in opponents)
                {
                    playerDungeonList.Add(opponent, opponent.Dungeon);
                }
            }

            foreach (var ownerPlayerEntry in playerDungeonList)
            {
                // A slot counts only if it holds rooms, is active and is not pending to be built;
                // its top room is the candidate.
                var roomQuery = ownerPlayerEntry.Value.Where(slot => slot.RoomStack.Count > 0
                                        && slot.IsActive
											&& !slot.PendingToBeBuilt)
										.Select(slot => slot.TopRoom);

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

                // Keeps only the top room of the slot the active hero is in. With no active hero,
                // or one outside any slot, nothing passes.
                if(this.HasHeroInside)
                {
                    roomQuery = roomQuery.Where(room => gameBoard.ActiveHero != null &&
                        gameBoard.ActiveHero.InsideDungeonSlot != null &&
                        room == gameBoard.ActiveHero.InsideDungeonSlot.TopRoom);
                }
                
                // Reverse lists the rooms from the last slot to the first, so slots A, B, C give
                // C, B, A. The query stays deferred, so ActiveHero is read when the result is
                // enumerated.
                result.Add(ownerPlayerEntry.Key, roomQuery.Reverse());
            }

            return result;
        }
    }
}
