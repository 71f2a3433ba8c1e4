using System;
using System.Collections.Generic;

using DBMGameModel.Logic.LogicLogger.Actions;
using Newtonsoft.Json;

namespace DBMGameModel.Logic.LogicLogger
{
    /// <summary>
    /// Game Board information ready to serialize
    /// </summary>
    public class GameBoardFlowInfo
    {
        /// <summary> Number of players</summary>
        public int NumberOfPlayers;

        /// <summary> Random number to initialize Rng</summary>
        public int Seed;

        /// <summary> To check consistency with the Random Number Generator</summary>
        public int NumberOfCallsToNextRandom;

        /// <summary> Discard cards during gameboard initialization because we have extra cards in players hand</summary>
        public List<DiscardCardsInHandAction> DiscardsCardsInHandActions;

        /// <summary> Actions to resolve all targets in this game</summary>
        public List<ResolverTargetAction> ResolverTargetsActions;

        /// <summary> Actions to choose till end the kind of card to draw</summary>
        public List<ChooseCardTypeToDrawAction> ChooseCardTypeToDrawActions;

        /// <summary> Actions to choose the active items</summary>
        public List<ChooseActiveItemAction> ChoosedItemsActions;

        /// <summary> Actions to resolve
        /// Boss: -> play card -> resolve target-> effect ->..-> effect -> 
        /// ..
        /// Boss: -> c -> resolve target:                               \
        /// Boss: -> play card -> resolve target-> effect ->..-> effect
        /// ..
        /// hero: 1 -> attack -> resolve target-> effect ->..-> effect -> 
        /// ..
        /// hero: 1 -> attack -> resolve target-> effect ->..-> effect ->.. -> effect ->
        /// ..
        /// hero: 2 -> attack -> resolve target-> effect ->..-> effect -> 
        /// ..
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.All)]
        public List<ActionBase> PlayerActions;

        #region Gameboard creation descriptions: all logic elements

        /// <summary>Hero decks of all expansions </summary>
        public Dictionary<int, string> DeckHeroes;

        /// <summary>Spell decks of all expansions </summary>
        public Dictionary<int, string> DeckSpells;

        /// <summary>Room decks of all expansions </summary>
        public Dictionary<int, string> DeckRooms;

        /// <summary>Remaining items decks of each expansion
        /// Each expansion has a certain number of items to reward each player, but a 
        /// larger deck </summary>
        public Dictionary<int, string> DeckItems;

        /// <summary>
        /// Every collection starts empty rather than null, so callers can append actions without
        /// checking. PlayersInfo, which is declared further down, is created here too.
        /// </summary>
        public GameBoardFlowInfo()
        {
            DeckHeroes = new Dictionary<int, string>();
            DeckSpells = new Dictionary<int, string>();
            DeckRooms = new Dictionary<int, string>();
            DeckItems = new Dictionary<int, string>();
            PlayersInfo = new Dictionary<int, string>();

            DiscardsCardsInHandActions = new List<DiscardCardsInHandAction>();
            ResolverTargetsActions = new List<ResolverTargetAction>();
            ChooseCardTypeToDrawActions = new List<ChooseCardTypeToDrawAction>();
            // PlayerActions is serialized with a type name for each item, because the list holds
            // subclasses of ActionBase. Without those names, the items could not be read back as
            // their concrete action types.
            PlayerActions = new List<ActionBase>();
            ChoosedItemsActions = new List<ChooseActiveItemAction>();
        }

        /// <summary> Every player assigned to every playerKey </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.All)]
        public Dictionary<int, string> PlayersInfo;

        #endregion

        #region Gameboard creation parameters
        /// <summary> The number of steps for each player turn </summary>
        public int NumberOfNextSteps;

        /// <summary> The number of wounds that your hero can recive before losing the game as boss</summary>
        public int WoundsToDie;

        /// <summary> The number of wounds that your boss can sum before losing the game as boss</summary>
        public int SoulsToWin;

        /// <summary> The number of Boss completed rooms to level up</summary>
        public int RoomsToLevelUp;

        #endregion
    }
}
