/*
 * Groups the front hero of each relevant player's entrance queue under that player, for the
 * composed-target base. The player type picks the owner, the opponents or both. The hero type then
 * narrows each group with a deferred filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class HeroInDungeon : ComposedTargetProvider
    {
        [RequiredParameter]
        public HeroTypes HeroType;

        [RequiredParameter]
        public PlayerTypes PlayerType;

        public HeroInDungeon(AbilityUnit ability)
            : base(ability)
        {
            this.HasOnboardVisibleTargets = true;
        }

        public override void SetParameters(string[] parameters)
        {
            this.HeroType = (HeroTypes)Enum.Parse(typeof(HeroTypes), parameters[0]);
            this.PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[1]);
        }

        public override string ToString()
        {
            return String.Format("[{0}] Hero in [{1}] dungeon", this.HeroType, this.PlayerType);
        }

        protected override IDictionary<Boss, IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard)
        {
			var result = new Dictionary<Boss, IEnumerable<ILogicCard>>();
            var ownerPlayer = gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);
			// Opponents is rejected when targets are requested, not when the parameters are set.
			if(this.PlayerType == PlayerTypes.Opponents)
			{
				throw new NotSupportedException("Invalid playerType");
			}
			
			if(this.PlayerType == PlayerTypes.Any || 
				this.PlayerType == PlayerTypes.Owner)
			{
                this.AddHeroToList(result, ownerPlayer);
			}
			
			if(this.PlayerType == PlayerTypes.Any || 
				this.PlayerType == PlayerTypes.Opponent)
			{
				// With Any, the owner and every opponent are added; Dictionary.Add throws if the
				// same player appears twice.
				foreach(var opponent in gameBoard.GetOpponents(ownerPlayer))
				{
					this.AddHeroToList(result, opponent);
				}
			}
			
			if(this.HeroType != HeroTypes.Any)
			{
				// The keys are copied with ToArray so the loop walks a fixed copy while the values
				// are replaced.
				foreach(var ownerPlayer2 in result.Keys.ToArray())
				{
					// The filter is deferred, so the queue is read again each time the result is
					// enumerated.
					result[ownerPlayer2] = result[ownerPlayer2].Cast<Hero>().Where(hero => hero.HeroType.ToString() == this.HeroType.ToString());
				}
			}

            return result;
        }

        private void AddHeroToList(Dictionary<Boss, IEnumerable<ILogicCard>> result, Boss ownerPlayer)
        {
            if(ownerPlayer != null)
            {
			    // Take(1) yields only the hero at the front of the queue, and nothing for an empty
			    // queue. A null player is skipped without error.
			    result.Add(ownerPlayer, ownerPlayer.EntranceQueue.Take(1));
            }
        }
    }
}
