/*
 * Offers rooms from the board deck, the discard pile or both, filtered by level and type, with
 * Number setting how many targets are wanted. Every filter is deferred LINQ, so the piles are read
 * only when the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities.Targets
{
    public class RoomInDeck : SingleTargetProvider
    {
        private int number;
        
        [RequiredParameter]
        public RoomLevels RoomLevel;
        
        [RequiredParameter]
        public RoomTypes RoomType;

        [RequiredParameter]
        public DeckTypes DeckType;
        
        /// <summary>
        /// Setting Number also sets TargetsAmount in the base, so the two always stay equal.
        /// </summary>
        [RequiredParameter]
        public int Number
        {
            get { return this.number;}
            set
            {
                this.number = value;
                this.TargetsAmount = value;
            }
        }
        
        public RoomInDeck(AbilityUnit ability) : base(ability)
        {}

        /// <summary>
        /// Takes four parameters in order: count, room level, room type, deck type. Int32.Parse
        /// throws on text that is not a number.
        /// </summary>
        public override void SetParameters(string[] parameters)
        {
            this.Number = Int32.Parse(parameters[0]);
            this.RoomLevel = (RoomLevels)Enum.Parse(typeof(RoomLevels), parameters[1]);
            this.RoomType = (RoomTypes)Enum.Parse(typeof(RoomTypes), parameters[2]);
            this.DeckType = (DeckTypes)Enum.Parse(typeof(DeckTypes), parameters[3]);
        }

        public override string ToString()
        {
            return String.Format("[{0}] [{1}] [{2}] Room in [{3}] deck", this.Number, this.RoomLevel, this.RoomType, this.DeckType);
        }

        public override IEnumerable<ILogicCard> GetAvailableTargets(GameBoard gameBoard)
        {
           // The result starts empty, so a deck type other than Any, BoardDeck or DiscardPile
           // yields no rooms.
           IEnumerable<Room> result = Enumerable.Empty<Room>();

            if(this.DeckType == DeckTypes.Any ||
                this.DeckType == DeckTypes.BoardDeck)
            {
                // Union keeps a room that appears in both piles only once, listing board-deck
                // rooms first.
                result = result.Union(gameBoard.DeckRooms);
            }

            if(this.DeckType == DeckTypes.Any ||
                this.DeckType == DeckTypes.DiscardPile)
            {
                result = result.Union(gameBoard.DiscardPileRooms);
            }

			// Levels other than Advanced and Ordinary apply no level filter.
			if(this.RoomLevel == RoomLevels.Advanced)
			{
				result = result.Where(room => room.IsAdvanced);
			}
			else if(this.RoomLevel == RoomLevels.Ordinary)
			{
				result = result.Where(room => !room.IsAdvanced);
			}

			if(this.RoomType != RoomTypes.Any)
			{
				result = result.Where(room => room.RoomType.ToString() == this.RoomType.ToString());
			}
    
            return result;
        }
    }
}
