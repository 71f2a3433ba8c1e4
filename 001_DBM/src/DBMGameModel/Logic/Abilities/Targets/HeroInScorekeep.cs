/*
 * Collects heroes from players' scorekeeping areas, grouped by player for the composed-target
 * base. The player type first fills the dictionary keys with null placeholders. Each placeholder
 * is then replaced by a list built from the WoundsHeroes lists, the SoulsHeroes lists or both,
 * taken from this turn only or from all turns. That list is optionally filtered by hero type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class HeroInScorekeep : ComposedTargetProvider
    {
        [RequiredParameter]
        public PlayerTypes PlayerType;

        [RequiredParameter]
        public HeroStates HeroState;

        [RequiredParameter]
        public HeroTypes HeroType;

		[RequiredParameter]
		public bool ThisTurnOnly;

        public HeroInScorekeep(AbilityUnit ability)
            : base(ability)
        {
        }

        /// <summary>
        /// Takes four parameters in order: player type, hero state, hero type, and a true/false
        /// flag for this turn only. Boolean.Parse accepts only the words true or false, in any
        /// case.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            this.PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[0]);
            this.HeroState = (HeroStates)Enum.Parse(typeof(HeroStates), parameters[1]);
            this.HeroType = (HeroTypes)Enum.Parse(typeof(HeroTypes), parameters[2]);
			this.ThisTurnOnly = Boolean.Parse(parameters[3]);
        }

        public override string ToString()
        {
            return String.Format("[{0}] [{1}] Hero in [{2}] scorekeeping area", 
                                 this.HeroState, 
                                 this.HeroType,
                                 this.PlayerType);
        }

        protected override IDictionary<Boss, IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard)
        {
			var result = new Dictionary<Boss, IEnumerable<ILogicCard>>();
            var ownerPlayer = gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);

			// Only Owner and Opponent are supported; Any and Opponents both reach the throw below.
			if(this.PlayerType == PlayerTypes.Owner)
			{
                result.Add(ownerPlayer, null);
			}
            else if(this.PlayerType == PlayerTypes.Opponent)
            {
                foreach (var opponent in gameBoard.GetOpponents(ownerPlayer))
                {
                    result.Add(opponent, null);
                }
            }
            else
            {
                throw new NotSupportedException("Invalid playerType");
            }
			
			// The keys are copied with ToList so the loop can overwrite each null placeholder.
			foreach(var player in result.Keys.ToList())
			{
                var heroList = new List<Hero>();

                // Alive reads the Wounds lists, Dead reads the Souls lists, and Any takes both
                // with Wounds first. For example, Any with ThisTurnOnly true, and one hero in each
                // per-turn list, yields two heroes with the Wounds one first.
                if(this.HeroState == HeroStates.Any || 
                   this.HeroState == HeroStates.Alive)
                {
					if(this.ThisTurnOnly)
					{
	                    heroList.AddRange(player.WoundsHeroesInThisTurn);
					}
					else
					{
						heroList.AddRange(player.WoundsHeroes);
					}
                }

                if(this.HeroState == HeroStates.Any || 
                   this.HeroState == HeroStates.Dead)
                {
					if(this.ThisTurnOnly)
					{
                    	heroList.AddRange(player.SoulsHeroesInThisTurn);
					}
					else
					{
						heroList.AddRange(player.SoulsHeroes);
					}
                }
				
				if(this.HeroType != HeroTypes.Any)
				{
					// ToList fixes the filtered list at call time instead of leaving a deferred
					// query.
					heroList = heroList.Where(hero => hero.HeroType.ToString() == this.HeroType.ToString()).ToList();
				}

				result[player] = heroList;
			}

            return result;
        }
    }
}
