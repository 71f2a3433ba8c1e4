/*
 * Gathers items from players' scorekeeping areas, grouped by player. SelectPlayerTarget builds the
 * player keys with null values. InternalGetAvailableTargets then replaces each value with that
 * player's discarded items, active item or both, depending on the card state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class ItemInScorekeep : ComposedTargetProvider
    {
        [RequiredParameter]
        public CardStates CardState;

        [RequiredParameter]
        public PlayerTypes PlayerType;

         public ItemInScorekeep(AbilityUnit ability)
             : base(ability)
         {
             
         }

         /// <summary>
         /// Takes two parameters in order: a CardStates name, then a PlayerTypes name.
         /// </summary>
         public override void SetParameters(string[] parameters)
         {
             this.CardState = (CardStates)Enum.Parse(typeof(CardStates), parameters[0]);
             this.PlayerType = (PlayerTypes)Enum.Parse(typeof(PlayerTypes), parameters[1]);
         }

         public override string ToString()
         {
            return String.Format( "[{0}] Item in [{1}] scorekeep", this.CardState, this.PlayerType);
         }

         protected override IDictionary<Boss, IEnumerable<ILogicCard>> InternalGetAvailableTargets(GameBoard gameBoard)
         {
            var result = this.SelectPlayerTarget(gameBoard);
			
			foreach(var ownerPlayer in result.Keys.ToList())
			{
                var itemList = new List<Item>();

				// FaceUp keeps only the active item and FaceDown only the discarded ones. Any
				// other state takes both, with discards first. Example: a player with two discards
				// and an active item yields three items.
				if(this.CardState != CardStates.FaceUp)
				{
					itemList.AddRange(ownerPlayer.DiscardItems);
				}

				// ActiveItem is read only when HasItem is true.
				if(this.CardState != CardStates.FaceDown && ownerPlayer.HasItem)
				{
					itemList.Add(ownerPlayer.ActiveItem);
				}
                
				result[ownerPlayer] = itemList;
			}
			
            return result;
        }

        private Dictionary<Boss, IEnumerable<ILogicCard>> SelectPlayerTarget(GameBoard gameBoard)
        {
            var result = new Dictionary<Boss, IEnumerable<ILogicCard>>();
            var ownerPlayer = gameBoard.GetOwnerPlayer(this.Ability.AbilityOwner);

            // Opponent is rejected. Owner gives the owner alone, Opponents gives only the
            // opponents, and any other value gives both.
            if(this.PlayerType == PlayerTypes.Opponent)
			{
				throw new NotSupportedException("Invalid playerType");
			}
			
			if(this.PlayerType != PlayerTypes.Opponents)
			{
				result.Add(ownerPlayer, null);
			}
			
			if(this.PlayerType != PlayerTypes.Owner)
			{
				foreach(var opponent in gameBoard.GetOpponents(ownerPlayer))
				{
					result.Add(opponent, null);
				}
			}

            return result;
        }
    }
}
