/*
 * Offers the board's active hero as the one target, but only when that hero is inside a dungeon
 * slot and matches the configured hero type and queue owner. SetParameters reads the type and the
 * owner from text. GetAvailableTargets then checks, in order, that the hero is inside a dungeon,
 * that ownership fits, and that the type matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class ActiveHeroInDungeon : SingleTargetProvider
    {
        [RequiredParameter]
        public HeroTypes HeroType;
        [RequiredParameter]
        public PlayerTypes PlayerType;

        public ActiveHeroInDungeon(AbilityUnit ability) : base(ability)
        {
            this.NeedPlayerIteraction = false;
            this.HasOnboardVisibleTargets = true;
        }

        /// <summary>
        /// Expects parameters[0] to be a HeroTypes name and parameters[1] a PlayerTypes name.
        /// Enum.Parse throws on an unknown name. Opponents is rejected only after both fields have
        /// been assigned.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            this.HeroType = (HeroTypes) Enum.Parse(typeof(HeroTypes), parameters[0]);
            this.PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[1]);

            if (this.PlayerType == PlayerTypes.Opponents)
            {
                throw new NotSupportedException("Invalid playerType");
            }
        }

        public override string ToString()
        {
            return String.Format("[{0}] Active Hero in [{1}] dungeon", this.HeroType, this.PlayerType);
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
            var result = new List<Hero>();
            var selectedHero = gameBoard.ActiveHero;
            var ownerPlayer = gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);

            // The list ends with zero or one hero; the ownership checks remove the hero by setting
            // selectedHero to null.
            if (selectedHero != null &&
                selectedHero.InsideDungeonSlot != null)
            {
                // Owner keeps the hero only if it is in the owner's entrance queue, and Opponent
                // only if it is in some opponent's queue. Any skips both checks.
                if (this.PlayerType == PlayerTypes.Owner)
                {
                    if(!ownerPlayer.EntranceQueue.Contains(gameBoard.ActiveHero))
                    {
                        selectedHero = null;
                    }
                }
                else if(this.PlayerType == PlayerTypes.Opponent)
                {
                    if (!gameBoard.GetOpponents(ownerPlayer).SelectMany(player => player.EntranceQueue).Contains(gameBoard.ActiveHero))
                    {
                        selectedHero = null;
                    }
                }

                if (selectedHero != null)
                {
                    // Types are matched by their name text, and Any lets every hero through.
                    if(this.HeroType == HeroTypes.Any ||
                       selectedHero.HeroType.ToString() == this.HeroType.ToString())
                    {
                        result.Add(selectedHero);
                    }
                }
            }

            return result;
        }
    }   
}
