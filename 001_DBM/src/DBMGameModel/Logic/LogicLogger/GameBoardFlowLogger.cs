/*
 * Records a game session in a GameBoardFlowInfo. Initialization snapshots the player count, the
 * random provider's seed and call count, the rule constants, every deck's cards and the players,
 * each stored as UniqueID to CardNumber. After that, each action method wraps its arguments in an
 * ActionBase subclass stamped with the board's CurrentNextStep, appends it to a list in
 * gameflowInfo and marks the log dirty. Most actions go to PlayerActions, while discards, target
 * resolutions, card-type choices and item choices have their own lists. Every action method does
 * nothing until LogInitialization has run.
 */
using DBM.Services;
using DBM.Services.Log;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Commands;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using DBMGameModel.Logic.Abilities.Targets;
using DBMGameModel.Logic.LogicLogger.Actions;
using DBMGameModel.Logic.OnlineModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.LogicLogger
{
    public class GameBoardFlowLogger
    {
        /// <summary>
        /// Set only by LogInitialization; it gates every action method and saving.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Set by each recorded action; saving is attempted only while it is true.
        /// </summary>
        private bool isDirty;
        private ICardInfoService cardInfoService;
        private GameBoardFlowInfo gameflowInfo;
        private GameBoard gameBoard;
        private string gameBoardLogFile;

        public GameBoardFlowLogger(GameBoard gameboard)
        {
            this.gameBoard = gameboard;
        }

        /// <summary>
        /// The Conditional attributes make the compiler drop calls to this method unless WINDOWS or
        /// TESTING is defined at the call site. In other builds the logger never initializes, and
        /// all action methods remain no-ops.
        /// </summary>
        [System.Diagnostics.Conditional("WINDOWS")]
        [System.Diagnostics.Conditional("TESTING")]
        public void LogInitialization(int numberOfPlayers)
        {
            this.initialized = true;
            this.isDirty = false;

            this.cardInfoService = WaveEngine.Framework.Services.WaveServices.GetService<CardInfoService>();

            this.gameflowInfo = new GameBoardFlowInfo();
            this.gameflowInfo.NumberOfPlayers = numberOfPlayers;
            // The seed together with the number of Next calls made so far fixes the random state
            // at this moment.
            this.gameflowInfo.Seed = RandomProvider.Seed;
            this.gameflowInfo.NumberOfCallsToNextRandom = RandomProvider.NumberOfCallsToNext;
            this.gameflowInfo.WoundsToDie = GameBoard.WOUNDS_TO_DIE;
            this.gameflowInfo.SoulsToWin = GameBoard.SOULS_TO_WIN;
            this.gameflowInfo.RoomsToLevelUp = GameBoard.ROOMS_TO_LEVEL_UP;

            // foreach over a Queue enumerates front to back without dequeuing, so the board's
            // decks are left intact.
            this.CreateDeckHeroesInfo(this.gameBoard.DeckHeroes);
            this.CreateDeckSpellsInfo(this.gameBoard.DeckSpells);
            this.CreateDeckRoomsInfo(this.gameBoard.DeckRooms);
            this.CreateDeckItemsInfo(this.gameBoard.DeckItems);

            this.CreatePlayers(this.gameBoard.Players);

            // isDirty was just cleared, so this call does not save; the first recorded action lets
            // a later save attempt go through.
            this.SaveLogToFileInJson();
        }

        public void FinishLogSession()
        {
            // ya no soy algo que vigila unas acciones
            this.gameBoard = null;
            this.gameBoardLogFile = null;
            this.gameflowInfo = null;
        }

        /// <summary>
        /// Maps each player's UniqueID to its CardNumber.
        /// </summary>
        private void CreatePlayers(List<Boss> list)
        {
            foreach (var boss in list)
            {
                this.gameflowInfo.PlayersInfo.Add(boss.UniqueID, boss.CardNumber);
            }
        }

        private void CreateDeckRoomsInfo(Queue<Room> queue)
        {
            foreach (var room in queue)
            {
                this.gameflowInfo.DeckRooms.Add(room.UniqueID, room.CardNumber);
            }
        }

        private void CreateDeckSpellsInfo(Queue<Spell> queue)
        {
            foreach (var SpellCard in queue)
            {
                this.gameflowInfo.DeckSpells.Add(SpellCard.UniqueID, SpellCard.CardNumber);
            }
        }

        private void CreateDeckHeroesInfo(Queue<Hero> queue)
        {
            foreach (var boss in queue)
            {
                this.gameflowInfo.DeckHeroes.Add(boss.UniqueID, boss.CardNumber);
            }
        }

        private void CreateDeckItemsInfo(Queue<Item> queue)
        {
            foreach (var itemCard in queue)
            {
                this.gameflowInfo.DeckItems.Add(itemCard.UniqueID, itemCard.CardNumber);
            }
        }

        /// <summary>
        /// Saves only after initialization and once an action has been recorded.
        /// </summary>
        public void SaveLogToFileInJson()
        {
            if (this.initialized && this.isDirty)
            {
                this.Save();
            }
        }

        private void Save()
        {
        }

        #region Actions

        /// <summary>
        /// The action's ByBoss is the boss's CardNumber; the model also receives the target slot
        /// and the step.
        /// </summary>
        public void BuildRoom(Boss byBoss, Room roomToBeBuilt, DungeonSlot dungeonSlot)
        {
            if (this.initialized)
            {
                int newDungeonSlot = byBoss.Dungeon.IndexOf(dungeonSlot);
                var model = new BuildRoomModel(byBoss, roomToBeBuilt, dungeonSlot, this.gameBoard.CurrentNextStep);
                var buildRoomAction = new BuildRoomAction(this.gameBoard.CurrentNextStep, byBoss.CardNumber, model);
                this.AddPlayerAction(buildRoomAction);
            }
        }

        /// <summary>
        /// Same shape as BuildRoom, but the model gets no slot, and the action type marks it as an
        /// undo.
        /// </summary>
        public void UndoBuildRoom(Boss byBoss, Room roomToUndoBuild)
        {
            if (this.initialized)
            {
                var model = new BuildRoomModel(byBoss, roomToUndoBuild, null, this.gameBoard.CurrentNextStep);
                var buildRoomAction = new UndoBuildRoomAction(this.gameBoard.CurrentNextStep, byBoss.CardNumber, model);
                this.AddPlayerAction(buildRoomAction);
            }
        }
        
        public void SetSpellBattleReady(Boss boss)
        {
            if (this.initialized)
            {
                var setSpellPlayedAction = new SetSpellBattleReadyAction(this.gameBoard.CurrentNextStep, boss.CardNumber);
                this.AddPlayerAction(setSpellPlayedAction);
            }
        }

        /// <summary>
        /// The boss arrives here already as a string, unlike the Boss-taking methods above.
        /// </summary>
        public void PlaySpell(PlayCardAbilityModel spellCardModel, string byBoss)
        {
            if (this.initialized)
            {
                var playSpellAction = new PlaySpellAction(this.gameBoard.CurrentNextStep, byBoss, spellCardModel);
                this.AddPlayerAction(playSpellAction);
            }
        }

        public void PlayItem(PlayCardAbilityModel spellCardModel, string byBoss)
        {
            if (this.initialized)
            {
                var playItemAction = new PlayItemAction(this.gameBoard.CurrentNextStep, byBoss, spellCardModel);
                this.AddPlayerAction(playItemAction);
            }
        }

        public void PlayRoomAbility(int cardId, string byBoss)
        {
            if (this.initialized)
            {
                var playRoomAbilityAction = new PlayRoomAbilityAction(this.gameBoard.CurrentNextStep, byBoss, cardId);
                this.AddPlayerAction(playRoomAbilityAction);
            }
        }

        public void PlayBossLevelUpAbility(PlayCardAbilityModel spellCardModel, string byBoss)
        {
            if (this.initialized)
            {
                var playLevelUpAction = new PlayLevelUpAction(this.gameBoard.CurrentNextStep, byBoss, spellCardModel);
                this.AddPlayerAction(playLevelUpAction);
            }
        }

        /// <summary>
        /// This method and the next three write to their own lists in gameflowInfo, so they set
        /// isDirty themselves instead of using AddPlayerAction.
        /// </summary>
        internal void DiscardCardsInHand(string byBoss, List<int> cardsToDiscard)
        {
            if (this.initialized)
            {
                var action = new DiscardCardsInHandAction(this.gameBoard.CurrentNextStep, byBoss, cardsToDiscard);
                this.gameflowInfo.DiscardsCardsInHandActions.Add(action);
                this.isDirty = true;
            }
        }

        internal void ResolveTarget(string byBoss, BaseTargetProvider target, IEnumerable<ILogicCard> selected)
        {
            if (this.initialized)
            {
                // A null selection is kept as null, not as an empty array. Each selected card must
                // derive from LogicCardBase, or Cast throws InvalidCastException when ToArray
                // enumerates.
                int[] cardIds = selected != null ? selected.Cast<LogicCardBase>().Select(card => card.UniqueID).ToArray() : null;
                var model = new ResolvedTargetModel();
                model.TargetID = target.UniqueID;
                // The ability owner must be a LogicCardBase for its UniqueID to be read.
                model.AbilityOwnerID = (target.Ability.AbilityOwner as LogicCardBase).UniqueID;
                model.SelectedCards = cardIds;
                var action = new ResolverTargetAction(this.gameBoard.CurrentNextStep, byBoss, model);
                this.gameflowInfo.ResolverTargetsActions.Add(action);
                this.isDirty = true;
            }
        }

        internal void ChooseCardTypeToDraw(string byBoss, List<CardTypes> cardTypes)
        {
            if (this.initialized)
            {
                var action = new ChooseCardTypeToDrawAction(this.gameBoard.CurrentNextStep, byBoss, cardTypes);
                this.gameflowInfo.ChooseCardTypeToDrawActions.Add(action);
                this.isDirty = true;
            }
        }

        /// <summary>
        /// Only the item's UniqueID goes into the model.
        /// </summary>
        internal void ChooseActiveItem(string byBoss, Item item)
        {
            if (this.initialized)
            {
                var model = new ChooseItemModel();
                model.ItemID = item.UniqueID;
                var action = new ChooseActiveItemAction(this.gameBoard.CurrentNextStep, byBoss, model);
                this.gameflowInfo.ChoosedItemsActions.Add(action);
                this.isDirty = true;
            }
        }

        /// <summary>
        /// Stores the drawn card's CardNumber and the player's CardNumber, not object references.
        /// </summary>
        internal void CheatDrawToHand(Boss player, LogicCardBase cardNumber)
        {
            if (this.initialized)
            {
                var action = new CheatDrawToHandAction(this.gameBoard.CurrentNextStep, player.CardNumber, cardNumber.CardNumber);
                this.AddPlayerAction(action);                
            }
        }

        /// <summary>
        /// Town placement has no acting boss, so the action is built without one.
        /// </summary>
        internal void CheatPutInTown(LogicCardBase cardNumber)
        {
            if (this.initialized)
            {
                var action = new CheatPutInTownAction(this.gameBoard.CurrentNextStep, cardNumber.CardNumber);
                this.AddPlayerAction(action);
            }
        }

        /// <summary>
        /// Single path into PlayerActions; marking dirty lets the next SaveLogToFileInJson call
        /// Save.
        /// </summary>
        private void AddPlayerAction(ActionBase action)
        {
            this.isDirty = true;
            this.gameflowInfo.PlayerActions.Add(action);
        }

        #endregion

        private void CreateLogFilePath()
        {
        }
    }
}
