/*
 * Holds the whole shared state of one game (decks, discard piles, heroes in town, players, pending
 * ability transactions and the current phase) and drives it as a phase state machine. Each call to
 * NextStep first runs every pending ability transaction, then executes the work of NextGamePhase
 * and picks the phase after it. Ability effects from rooms, spells, items, bosses and triggers all
 * go through EnqueueAbilityTransaction into one ordered list, which runs either at the next step
 * or when every player has confirmed a spell battle. Player choices arrive through callbacks on
 * each boss's PlayerInteraction, some of them chained through an ActionsSequence. Hash methods
 * turn the state into a comparable fingerprint.
 */
using DBM.Services.Log;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Conditions;
using DBMGameModel.Logic.Abilities.Triggers;
using DBMGameModel.Logic.LogicLogger;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TreasureTypes = DBMGameModel.Info.CardInfo.TreasureTypes;

namespace DBMGameModel.Logic
{
    /// <summary>
    /// Central game model. The helper objects it owns (cleaner, referee, logger) each receive this
    /// board, so any copy made with ShallowCopy still points them at the original board.
    /// </summary>
    public class GameBoard
    {
        /// <summary>
        /// Dungeon slot index that the active hero last crossed. ChooseNextActiveHero resets it to
        /// -1 for a newly entered hero, ProccessActiveHero updates it after each move, and
        /// SetHeroToSlot can overwrite it. ProccessActiveHero compares against it to decide whether
        /// the hero advances one slot or is handled again in its current slot.
        /// </summary>
        private int lastActiveHeroSlotIndex;

        public const int DUNGEON_SLOT_NUMBER = 5;

        /// <summary>
        /// Receives the removal work for heroes, rooms, spells and pending transactions, so those
        /// rules live in one place outside this class.
        /// </summary>
        private GameBoardCleaner cleaner;

        /// <summary>
        /// Sequence of player requests. Each queued action receives a continuation (nextAction)
        /// that it must invoke once the player's answer has been applied.
        /// </summary>
        private ActionsSequence pendingPlayerInteractionsRequests;

        //----------------------------------------------------------

        public static int WOUNDS_TO_DIE = 5;

        /// <summary>
        /// Static and mutable, not const, so a change affects every board in the process.
        /// </summary>
        public static int SOULS_TO_WIN = 10;

        /// <summary>
        /// Level up unlocks in RevealAllRoomCards only when a player's DungeonSize is exactly equal
        /// to this value and level up is still locked.
        /// </summary>
        public static int ROOMS_TO_LEVEL_UP = 5;

        /// <summary>
        /// Raised from OnAbilityApplyRequest with the transaction's FromPlayer as sender and the
        /// units about to be applied.
        /// </summary>
        public event EventHandler<IEnumerable<AbilityUnit>> AbilityApplyRequest;

        /// <summary>
        /// Raised at the end of OnAbilityApplyDone, after spell triggers and hero death checks have
        /// run.
        /// </summary>
        public event EventHandler<IEnumerable<AbilityUnit>> AbilityApplyDone;

        /// <summary>
        /// Raised on every accepted ready from SetSpellBattleReady, including the last one that
        /// resolves the battle.
        /// </summary>
        public event EventHandler<Boss> SpellBattleReadyReceived;

        /// <summary>
        /// Raised from PlayBossLevelUpAbility for user-activated boss abilities, and from
        /// RevealAllRoomCards when a level up unlock matches a WhenLevelUpActivated trigger.
        /// </summary>
        public event EventHandler<Boss> LevelUpActivated;

        /// <summary>
        /// NextStep switches on NextGamePhase. The integer values are written into GetHashBytes, so
        /// reordering or inserting members changes every board hash.
        /// </summary>
        public enum GamePhases
        {
            /// <summary>
            /// Each player draws five rooms and two spells, has a bad room hand redrawn, and is
            /// asked to discard two cards.
            /// </summary>
            Setup_a,
            /// <summary>
            /// Only validates that every alive player finished the two-card discard.
            /// </summary>
            Setup_b,
            /// <summary>
            /// Turns setup builds into real rooms and clears any active player.
            /// </summary>
            Setup_c,
            /// <summary>
            /// Reveals items and heroes, attaches items, and lets every alive player draw.
            /// </summary>
            BeginningOfTurn,
            /// <summary>
            /// Repeated once per alive player in PlayerId order, activating each in turn.
            /// </summary>
            BuildPhase_a,
            BuildPhase_b,
            /// <summary>
            /// Sends heroes from town to the dungeons whose lure conditions choose them.
            /// </summary>
            BaitPhase,
            /// <summary>
            /// Repeated once per alive player, activating them for their heroes' adventure.
            /// </summary>
            AdventurePhase_a,
            /// <summary>
            /// Picks the next hero from the active player's entrance queue.
            /// </summary>
            AdventurePhase_b,
            /// <summary>
            /// Moves the active hero one slot and resolves damage, death or survival.
            /// </summary>
            AdventurePhase_c,
            EndOfTurnPhase,
            EndOfGame,
            /// <summary>
            /// Inserted by NextStep whenever PendingExtraBuiltTurns is not empty before
            /// BeginningOfTurn or BaitPhase.
            /// </summary>
            ExtraBuildPhase,
        }

        #region PROPERTIES

        /// <summary>
        /// Lazy query ordered by ascending PlayerId that includes dead players; it is re-evaluated
        /// on each access, so it reflects the current Players list.
        /// </summary>
        public IEnumerable<Boss> PlayersPriorized
        {
            get { return this.Players.OrderBy(p => p.PlayerId); }
        }

        public IEnumerable<Boss> InGamePlayersPriorized
        {
            // Same order as PlayersPriorized, keeping only players whose IsAlive is true at the
            // time of enumeration.
            get { return this.PlayersPriorized.Where(p => p.IsAlive); }
        }

        /// <summary>
        /// Set to true by the first user-activated ability request and back to false once every
        /// player in PendingSpellBattlePlayers has sent ready.
        /// </summary>
        public bool IsSpellBattleActive { get; private set; }

        /// <summary>
        /// Phase whose work ran during the last NextStep; IsAdventureInteractionTurn and
        /// IsPlayerBuildTurn test this value.
        /// </summary>
        public GamePhases CurrentGamePhase;

        /// <summary>
        /// Phase whose work the next NextStep call will run.
        /// </summary>
        public GamePhases NextGamePhase;

        public GamePhases TempNextGamePhase;

        /// <summary>
        /// First player with IsActivePlayer set; null between the per-player rounds of the build
        /// and adventure phases.
        /// </summary>
        public Boss ActivePlayer
        {
            get { return this.Players.FirstOrDefault(p => p.IsActivePlayer); }
        }

        /// <summary>
        /// Searches every player's entrance queue, because ChooseNextActiveHero peeks at the hero
        /// without dequeuing it, so the active hero stays in the queue while it crosses the
        /// dungeon.
        /// </summary>
        public Hero ActiveHero
        {
            get { return this.Players.SelectMany(player => player.EntranceQueue).FirstOrDefault(hero => hero.IsActiveHero); }
        }

        /// <summary>
        /// Ordered list of abilities waiting to run; index 0 runs first. EnqueueAbilityTransaction
        /// and the counterspell handling in OnAbilityApplyRequest decide where each entry goes.
        /// </summary>
        public List<AbilityTransaction> PendingAbilityTransactions;

        /// <summary>
        /// First-in, first-out list of players owed an extra build turn; each ExtraBuildPhase
        /// consumes the entry at index 0.
        /// </summary>
        public List<Boss> PendingExtraBuiltTurns;

        /// <summary>
        /// Players who still have to confirm the current spell battle; refilled with all alive
        /// players on every user-activated request.
        /// </summary>
        public List<Boss> PendingSpellBattlePlayers;

        /// <summary>
        /// Heroes revealed from DeckHeroes that have not yet been lured into an entrance queue;
        /// those no boss lures stay here for later turns.
        /// </summary>
        public List<Hero> HeroesInTownQueue;

        /// <summary>
        /// True if at least one hero waiting in town is of the Epic type.
        /// </summary>
        public bool HasEpicHeroesInTown
        {
            get { return this.HeroesInTownQueue.Exists(hero => hero.HeroType == HeroInfo.HeroTypes.Epic); }
        }

        public IEnumerable<LogicCardBase> SpellBattleCards
        {
            // Cards behind the user-activated pending transactions, in the order they will run.
            get { return this.PendingAbilityTransactions.Where(t => t.IsActivatedByUser).Select(t => t.VisibleAbilityOwner); }
        }

        /// <summary>
        /// The queue front is the top of the deck: RevealHeroes dequeues from it, and DrawToTown
        /// puts a chosen hero there.
        /// </summary>
        public Queue<Hero> DeckHeroes;

        public Queue<Spell> DeckSpells;

        /// <summary>
        /// Kept sorted; every add in this class is followed by Sort.
        /// </summary>
        public List<Spell> DiscardPileSpells;

        /// <summary>
        /// Refilled from DiscardPileRooms and reshuffled by ReShuffleIfDeckEmpty when drawing from
        /// an empty deck.
        /// </summary>
        public Queue<Room> DeckRooms;

        public List<Room> DiscardPileRooms;

        public Queue<Item> DeckItems;

        /// <summary>
        /// Items revealed at the beginning of a turn that are still waiting for their
        /// AttachCondition to select a hero.
        /// </summary>
        public List<Item> PendingToAttachItems;

        public List<Boss> Players;

        /// <summary>
        /// Set only by CheckEndOfGame when the referee returns a winner.
        /// </summary>
        public Boss Winner { get; internal set; }

        /// <summary>
        /// Incremented at each end of turn that does not end the game.
        /// </summary>
        public int NumberOfTurns { get; private set; }

        public GameBoardFlowLogger Logger { get; set; }

        private Referee referee;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Starts with every deck, pile and list empty; decks and players must be filled before the
        /// first NextStep, which runs Setup_a and draws from them.
        /// </summary>
        public GameBoard()
        {
            this.HeroesInTownQueue = new List<Hero>();
            this.DeckHeroes = new Queue<Hero>();

            this.DeckSpells = new Queue<Spell>();
            this.DiscardPileSpells = new List<Spell>();

            this.DeckRooms = new Queue<Room>();
            this.DiscardPileRooms = new List<Room>();

            this.DeckItems = new Queue<Item>();
            this.PendingToAttachItems = new List<Item>();

            this.Players = new List<Boss>();
            this.PendingAbilityTransactions = new List<AbilityTransaction>();
            this.PendingExtraBuiltTurns = new List<Boss>();
            this.PendingSpellBattlePlayers = new List<Boss>();
            this.cleaner = new GameBoardCleaner(this);

            this.pendingPlayerInteractionsRequests = new ActionsSequence();

            this.referee = new Referee(this);

            this.Logger = new GameBoardFlowLogger (this);
        }

        #endregion

        #region Public Methodos

        /// <summary>
        /// Returns the interaction objects of all players that are of type T; a null interaction
        /// fails the type test and is skipped.
        /// </summary>
        public IEnumerable<T> GetPlayerInteractions<T>()
        {
            return (from p in this.Players
                    select p.PlayerInteraction).Where(p => p is T).Cast<T>();
        }

        /// <summary>
        /// Alive players other than the given one, compared by reference, in PlayerId order.
        /// </summary>
        public IEnumerable<Boss> GetOpponents(Boss player)
        {
            return this.InGamePlayersPriorized.Where(p => p != player);
        }

        /// <summary>
        /// Finds the boss a card belongs to by searching, per card type, the places that card can
        /// be; returns null when it is found nowhere, for example a card still in a deck or in
        /// town.
        /// </summary>
        public Boss GetOwnerPlayer(ILogicCard card)
        {
            Boss resultPlayer = null;
            
            if (card is Boss)
            {
                resultPlayer = card as Boss;
            }
            else if (card is Hero)
            {
                var hero = card as Hero;
                foreach (var player in this.Players)
                {
                    // The active hero inside a slot belongs to the boss whose dungeon contains
                    // that slot. Any other hero is matched through the entrance queue, souls or
                    // wounds.
                    if (this.ActiveHero != null && this.ActiveHero.InsideDungeonSlot != null && this.ActiveHero == hero && player.Dungeon.Contains(this.ActiveHero.InsideDungeonSlot))
                    {
                        resultPlayer = player;
                        break;
                    }
                    else if (player.EntranceQueue.Contains(hero) ||
                        player.ContainsSoul(hero) ||
                        player.ContainsWound(hero))
                    {
                        resultPlayer = player;
                        break;
                    }
                }
            }
            else if (card is Spell)
            {
                var spell = card as Spell;
                foreach (var player in this.Players)
                {
                    if (player.SpellsInHand.Contains(spell))
                    {
                        resultPlayer = player;
                        break;
                    }
                }

                // A spell is removed from the hand as soon as its ability request is processed, so
                // while it is pending only its transaction links it to the player who cast it.
                if (resultPlayer == null)
                {
                    foreach (var transaction in this.PendingAbilityTransactions)
                    {
                        if (transaction.AbilityOwner == spell)
                        {
                            resultPlayer = transaction.FromPlayer;
                            break;
                        }
                    }
                }
            }
            else if (card is Room)
            {
                var roomCard = card as Room;
                foreach (var player in this.Players)
                {
                    // A room matches if it is in the hand or anywhere in a slot's stack, not only
                    // on top.
                    if (!player.RoomsInHand.Contains(roomCard) && !player.Dungeon.Any(slot => slot.RoomStack.Contains(roomCard)))
                    {
                        continue;
                    }

                    resultPlayer = player;
                    break;
                }

                if (resultPlayer == null)
                {
                    foreach (var transaction in this.PendingAbilityTransactions)
                    {
                        if (transaction.AbilityOwner == roomCard)
                        {
                            resultPlayer = transaction.FromPlayer;
                            break;
                        }
                    }
                }
            }
            else if (card is Item)
            {
                var itemCard = card as Item;

                // An item carried by the active hero belongs to the boss owning that hero, so the
                // lookup recurses on the hero.
                if (this.ActiveHero != null && this.ActiveHero.ActiveItem == itemCard)
                {
                    resultPlayer = this.GetOwnerPlayer(this.ActiveHero);
                }
                else
                {
                    foreach (var player in this.Players)
                    {
                        // Otherwise the item belongs to a boss if that boss holds it, a hero in
                        // one of its queues or piles carries it, or it lies in its discarded
                        // items.
                        if (player.ActiveItem == itemCard ||
                           player.EntranceQueue.Any(hero => hero.ActiveItem == itemCard) ||
                           player.SoulsHeroes.Any(hero => hero.ActiveItem == itemCard) ||
                           player.WoundsHeroes.Any(hero => hero.ActiveItem == itemCard) ||
                           player.DiscardItems.Contains (itemCard)
                           )
                        {
                            resultPlayer = player;
                            break;
                        }
                    }
                }
            }

            return resultPlayer;
        }

        /// <summary>
        /// Returns the hero carrying the item: the active hero first, then heroes in any player's
        /// entrance queue, souls or wounds. Returns null for a null item or one no hero carries.
        /// </summary>
        public Hero GetOwnerHero(Item item)
        {
            Hero resultPlayer = null;

            if (item != null)
            {
                if (this.ActiveHero != null && this.ActiveHero.ActiveItem == item)
                {
                    resultPlayer = this.ActiveHero;
                }
                else
                {
                    foreach (var player in this.Players)
                    {
                        var heroWithItem = player.EntranceQueue.Concat(player.SoulsHeroes).Concat(player.WoundsHeroes).FirstOrDefault(hero => hero.ActiveItem == item);
                        if (heroWithItem != null)
                        {
                            resultPlayer = heroWithItem;
                            break;
                        }
                    }
                }
            }

            return resultPlayer;
        }

        /// <summary>
        /// True while the adventure is in progress: after AdventurePhase_b ran, or after
        /// AdventurePhase_c ran and the active hero still has health. ignoreActiveHero drops both
        /// the null check and the health check, so it answers from the phase alone.
        /// </summary>
        public bool IsAdventureInteractionTurn(bool ignoreActiveHero = false)
        {
            bool isAdventureInteractionTurn = false;
            if (this.ActiveHero != null || ignoreActiveHero)
            {
                var isAdventurePhaseB = this.CurrentGamePhase == GamePhases.AdventurePhase_b;
                var isAdventurePhaseC = this.CurrentGamePhase == GamePhases.AdventurePhase_c && (ignoreActiveHero || this.ActiveHero.CurrentHealth > 0);
                isAdventureInteractionTurn = isAdventurePhaseB || isAdventurePhaseC;
            }

            return isAdventureInteractionTurn;
        }

        /// <summary>
        /// During Setup_b every player may build; in BuildPhase_a and ExtraBuildPhase only the
        /// active player may.
        /// </summary>
        public bool IsPlayerBuildTurn(Boss player)
        {
            return this.CurrentGamePhase == GamePhases.Setup_b || (this.CurrentGamePhase == GamePhases.BuildPhase_a && this.ActivePlayer == player) || (this.CurrentGamePhase == GamePhases.ExtraBuildPhase && this.ActivePlayer == player);
        }

        /// <summary>
        /// Advances the game one phase. Pending transactions run first so their effects are settled
        /// before the phase's own work; then the phase in NextGamePhase runs, becomes
        /// CurrentGamePhase, and the phase it picked becomes NextGamePhase.
        /// </summary>
        public void NextStep()
        {
            this.Logger.SaveLogToFileInJson();
            this.CurrentNextStep++;
            
            //Execute pending transactions before params of Next step
            this.ExcutePendingAbilityTransactions();

            // An extra build turn can interrupt only before BeginningOfTurn or BaitPhase. The
            // redirected phase is restored afterwards by rerunning the phase that preceded it: for
            // example after BuildPhase_b, ExtraBuildPhase sets the next phase to BuildPhase_b
            // again, which deactivates the extra player, reveals the rooms and moves on to
            // BaitPhase.
            if (this.PendingExtraBuiltTurns.Count > 0)
            {
                if (this.NextGamePhase == GamePhases.BeginningOfTurn || this.NextGamePhase == GamePhases.BaitPhase)
                {
                    this.NextGamePhase = GamePhases.ExtraBuildPhase;
                }
            }

            GamePhases? nextPhase = null;

            switch (this.NextGamePhase)
            {
                case GamePhases.Setup_a:
                    foreach (var player in this.Players)
                    {
                        //Each player draws five Rooms from the Build Deck
                        this.DrawToHand(player, typeof(Room), 5);

                        //Each player draws two from the Spell Deck
                        this.DrawToHand(player, typeof(Spell), 2);

                        // Runs before the discard request, so the player discards from the hand
                        // that is kept.
                        this.AvoidMulliganCondition(player);

                        // Local copy of the player for the discard callback, which may be invoked
                        // after the loop has moved on.
                        var discardingPlayer = player;
                        player.PlayerInteraction.DiscardCardsInHand(2, results =>
                        {
                            this.DiscardFromHand(discardingPlayer, results.ToList());
                        });
                    }

                    nextPhase = GamePhases.Setup_b;
                    break;
                case GamePhases.Setup_b:
                    // Throws if any alive player still holds more than five cards, which is the
                    // seven drawn in Setup_a minus the two to discard.
                    this.CheckAllPlayersDiscardsTwoCards();

                    nextPhase = GamePhases.Setup_c;
                    break;
                case GamePhases.Setup_c:
                    // An extra build turn taken during setup leaves its player active, so that
                    // player is cleared here before the rooms are revealed.
                    if (this.ActivePlayer != null)
                    {
                        this.DeactivateLastActivePlayer();
                    }

                    this.RevealAllRoomCards();

                    nextPhase = GamePhases.BeginningOfTurn;
                    break;
                // Items are revealed before heroes, and attachment runs after both, so item attach
                // conditions are evaluated while this turn's heroes are already in
                // HeroesInTownQueue.
                case GamePhases.BeginningOfTurn:
                    //Flip next Item card
                    this.RevealItems();

                    //Flip next Heroes card
                    this.RevealHeroes();

                    //Attach Item to hero.
                    this.AttachItemstoHeroes();

                    //Drawing Rooms (from his entrance queue) get
                    foreach (var player in this.InGamePlayersPriorized)
                    {
                        // A player whose IsCanChooseCardToDraw returns true picks the type of one
                        // card; any other player draws one room.
                        var isCanChooseCardToDraw = player.IsCanChooseCardToDraw();
                        if (isCanChooseCardToDraw)
                        {
                            this.ChooseCardTypeToDrawForPlayer(player, 1, false);
                        }
                        else
                        {
                            this.DrawToHand(player, typeof(Room), 1);
                        }

                        this.CheckTrigger<AtTheBeginingOfYourTurn>(player.DungeonActiveRooms);
                    }

                    nextPhase = GamePhases.BuildPhase_a;
                    break;
                // Called repeatedly: each call deactivates the current player and activates the
                // next alive one in PlayerId order. With alive ids 1, 2 and 3, three calls
                // activate 1, 2 and 3, and the fourth leaves nobody active and moves to
                // BuildPhase_b.
                case GamePhases.BuildPhase_a:
                    this.ChooseNextActivePlayer();

                    if (this.ActivePlayer == null)
                    {
                        nextPhase = GamePhases.BuildPhase_b;
                    }
                    else
                    {
                        DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: Starts Build phase", this.ActivePlayer));
                        nextPhase = GamePhases.BuildPhase_a;
                    }
                    break;
                case GamePhases.BuildPhase_b:
                    // Clears the last builder (or an extra builder) and resets that player's build
                    // limits.
                    if (this.ActivePlayer != null)
                    {
                        this.DeactivateLastActivePlayer();
                    }
                    this.RevealAllRoomCards();

                    nextPhase = GamePhases.BaitPhase;
                    break;
                case GamePhases.ExtraBuildPhase:
                    // Takes the oldest pending extra turn. CurrentGamePhase still holds the phase
                    // that ran before the redirect, and that phase is run again next unless it was
                    // EndOfTurnPhase, in which case Setup_c replays the reveal and deactivation
                    // before BeginningOfTurn.
                    var nexActivePlayer = this.PendingExtraBuiltTurns.First();
                    this.PendingExtraBuiltTurns.RemoveAt(0);
                    nexActivePlayer.IsActivePlayer = true;
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: Starts EXTRA Build phase", nexActivePlayer));

                    nextPhase = this.CurrentGamePhase == GamePhases.EndOfTurnPhase ? GamePhases.Setup_c : this.CurrentGamePhase;
                    break;
                case GamePhases.BaitPhase:
                    this.AssignHeroesToDungeons();

                    nextPhase = GamePhases.AdventurePhase_a;
                    break;
                case GamePhases.AdventurePhase_a:
                    // Same per-player rotation as BuildPhase_a; when nobody is left the turn ends.
                    this.ChooseNextActivePlayer();

                    if (this.ActivePlayer == null)
                    {
                        nextPhase = GamePhases.EndOfTurnPhase;
                    }
                    else
                    {
                        // Heroes in the new active player's entrance queue get their
                        // HeroAppearsInQueue triggers before any of them enters.
                        this.ActivateItemAbilities(this.ActivePlayer.EntranceQueue);
                        nextPhase = GamePhases.AdventurePhase_b;
                        DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: Starts Adventure phase", this.ActivePlayer));
                    }
                    break;
                case GamePhases.AdventurePhase_b:
                    // Returns AdventurePhase_c when a hero enters, or AdventurePhase_a to move to
                    // the next player.
                    nextPhase = this.ChooseNextActiveHero();
                    break;
                case GamePhases.AdventurePhase_c:
                    // Returns AdventurePhase_c while the hero is still crossing, or
                    // AdventurePhase_b once it is dead, has survived or was skipped.
                    nextPhase = this.ProccessActiveHero();
                    break;
                case GamePhases.EndOfTurnPhase:
                    // The winner check comes before end-of-turn triggers, so their effects count
                    // only toward the next turn's check.
                    nextPhase = this.CheckEndOfGame();

                    // Runs for all players, dead ones included.
                    foreach (var player in this.Players)
                    {
                        this.CheckTrigger<AtEndOfTurn>(player.DungeonActiveRooms);

                        //Reassing Max Buildable Room for next players turn
                        player.EndOfTurnReset();

                        player.ForceSkipAdventure = false;
                    }

                    // Every inactive dungeon slot is active again for the next turn.
                    this.ReactivateAllRooms();
                    break;
                case GamePhases.EndOfGame:
                    // Once reached, every later NextStep stays in EndOfGame.
                    nextPhase = GamePhases.EndOfGame;
                    break;
                default:
                    break;
            }

            // Reached only through the default branch, for a phase value the switch does not
            // handle.
            if (!nextPhase.HasValue)
            {
                throw new NotSupportedException("An inconsistent state was detected: No next step was specified");
            }

            this.CurrentGamePhase = this.NextGamePhase;
            this.NextGamePhase = nextPhase.Value;
        }

        /// <summary>
        /// Queues a request for the player to pick cardsToDraw card types, then runs the sequence.
        /// The continuation is invoked only after every selected card has been drawn, which hands
        /// control back to the sequence for the next queued request.
        /// </summary>
        private void ChooseCardTypeToDrawForPlayer(Boss player, int cardsToDraw, bool canAvoid = false)
        {
            this.pendingPlayerInteractionsRequests.Enqueue(nextAction =>
            {
                player.PlayerInteraction.ChooseCardTypeToDraw(selection =>
                {
                    var selectionCardsString = string.Join(",", selection);
                    LogService.Instance.LogInfo(LogCategory.GameLogic, "{0} choose {1} cards to draw: {2}", player, cardsToDraw, selectionCardsString);
                    // Each selected entry draws exactly one card of that type; any other CardTypes
                    // value draws nothing.
                    foreach (var card in selection)
                    {
                        switch (card)
                        {
                            case CardTypes.Room:
                                this.DrawToHand(player, typeof(Room), 1);
                                break;
                            case CardTypes.Spell:
                                this.DrawToHand(player, typeof(Spell), 1);
                                break;
                            default:
                                break;
                        }
                    }

                    nextAction.Invoke();
                }, cardsToDraw, canAvoid);
            });
            this.pendingPlayerInteractionsRequests.Run();
        }

        /// <summary>
        /// Queues a target selection for the player and discards whatever is selected from that
        /// player's hand.
        /// </summary>
        public void ChooseTargetAndDiscardSelected(Boss player, Abilities.Targets.BaseTargetProvider targetProvider)
        {
            this.pendingPlayerInteractionsRequests.Enqueue(nextAction =>
            {
                player.PlayerInteraction.ResolveTarget(
                    targetProvider,
                    selected =>
                    {
                        // A null selection discards nothing but still completes the request.
                        if (selected != null)
                        {
                            // A card missing from the hand throws inside DiscardFromHand. The
                            // error is logged and the continuation still runs, so later requests
                            // in the sequence are not left waiting. Cards earlier in the list may
                            // already have been discarded by then.
                            try
                            {
                                this.DiscardFromHand(player, selected.ToList());
                            }
                            catch
                            {
                                LogService.Instance.LogError(LogCategory.GameLogic, string.Format("Command ChooseTargetAndDiscardSelected did not found the card {0} in player's hand", string.Join(", ", selected)));
                            }
                        }

                        nextAction.Invoke();
                    },
                    false);
            });

            this.pendingPlayerInteractionsRequests.Run();
        }

        /// <summary>
        /// Hash of the pending transactions in execution order, so two boards agree only if the
        /// same battle cards are queued in the same order. Outside a battle it is the literal "0".
        /// </summary>
        public string GetSpellBattleHash()
        {
            if (this.IsSpellBattleActive)
            {
                var hashBytes = new List<byte>();

                foreach (var transaction in this.PendingAbilityTransactions)
                {
                    hashBytes.AddRange(transaction.GetHashBytes());
                }

                return CryptoProvider.GetHashString(hashBytes.ToArray());
            }

            return "0";
        }

        public string GetHashString()
        {
            return CryptoProvider.GetHashString(this.GetHashBytes());
        }

        /// <summary>
        /// MemberwiseClone copies only references: lists, queues, event handlers, the cleaner, the
        /// referee and the logger are shared with the original board, and the helpers keep
        /// operating on the original.
        /// </summary>
        public GameBoard ShallowCopy()
        {
            return this.MemberwiseClone() as GameBoard;
        }

        /// <summary>
        /// Overrides the last crossed slot index used by ProccessActiveHero. Setting it to
        /// something other than the hero's current index makes the next step process the hero in
        /// its slot again instead of advancing it.
        /// </summary>
        public void SetHeroToSlot(int slotIndex)
        {
            this.lastActiveHeroSlotIndex = slotIndex;
        }

        /// <summary>
        /// Number of NextStep calls made on this board.
        /// </summary>
        public int CurrentNextStep { get; private set; }

        /// <summary>
        /// Looks a card up by CardNumber in the room deck and discard pile, then the spell deck and
        /// discard pile, then the hero deck, then the item deck. Cards in hands, dungeons, town or
        /// pending lists are not searched and give null.
        /// </summary>
        public LogicCardBase GetCardByID(string cardID)
        {
            LogicCardBase resultCard = this.DeckRooms.Union(this.DiscardPileRooms).FirstOrDefault(r => r.CardNumber == cardID);

            if (resultCard == null)
            {
                resultCard = this.DeckSpells.Union(this.DiscardPileSpells).FirstOrDefault(r => r.CardNumber == cardID);
            }

            if (resultCard == null)
            {
                resultCard = this.DeckHeroes.FirstOrDefault(r => r.CardNumber == cardID);
            }

            if (resultCard == null)
            {
                resultCard = this.DeckItems.FirstOrDefault(r => r.CardNumber == cardID);
            }

            return resultCard;
        }

        /// <summary>
        /// Returns up to count card numbers of the given type in draw order, refilling an empty
        /// room or spell deck from its discard pile first.
        /// </summary>
        public IEnumerable<string> GetNextCards(Type type, TreasureTypes treasure = TreasureTypes.Any, int count = 1, bool multiTreasure = false, bool epicHero = false)
        {
            this.ReShuffleIfDeckEmpty(type);

            IEnumerable<string> result = new List<string>();
            IEnumerable<LogicCardBase> sourceCards = null;

            // For rooms and spells the discard pile is appended after the deck. For example, with
            // one room in the deck and three in the discard pile, count 2 yields the deck card and
            // then the first card of the sorted discard pile.
            if (type == typeof(Spell) && this.DeckSpells.Any())
            {
                sourceCards = this.DeckSpells.Union(this.DiscardPileSpells).Cast<LogicCardBase>();
            }
            else if (type == typeof(Room) && this.DeckRooms.Any())
            {
                sourceCards = this.DeckRooms.Union(this.DiscardPileRooms).Cast<LogicCardBase>();
                if (multiTreasure)
                {
                    sourceCards = sourceCards.Where(r => r.Treasures.Count() > 1);
                }
            }
            else if (type == typeof(Item) && this.DeckItems.Any())
            {
                sourceCards = this.DeckItems.Cast<LogicCardBase>();
            }
            else if (type == typeof(Hero) && this.DeckHeroes.Any())
            {
                // Heroes are filtered to Epic or Ordinary only; items take no type or
                // multi-treasure filter.
                var heroType = epicHero ? HeroInfo.HeroTypes.Epic : HeroInfo.HeroTypes.Ordinary;
                sourceCards = this.DeckHeroes.Where(h => h.HeroType == heroType).Cast<LogicCardBase>();
                if (multiTreasure)
                {
                    sourceCards = sourceCards.Where(r => r.Treasures.Count() > 1);
                }
            }

            // No matching source, or an empty deck of a type that is not reshuffled, yields an
            // empty sequence.
            if (sourceCards != null && sourceCards.Any())
            {
                if (treasure == TreasureTypes.Any)
                {
                    result = sourceCards.Select(c => c.CardNumber).Take(count);
                }
                else
                {
                    result = sourceCards.Where(c => c.Treasures != null && c.Treasures.Contains(treasure)).Select(c => c.CardNumber).Take(count);
                }
            }
            return result;
        }

        /// <summary>
        /// Draws by card number so the cards are taken in GetNextCards order. If fewer than
        /// quantity cards are available, fewer are drawn and no error is raised.
        /// </summary>
        public void DrawToHand(Boss player, Type type, int quantity = 1, bool isCheat = false, TreasureTypes treasure = TreasureTypes.Any)
        {
            if (quantity < 1)
            {
                throw new InvalidOperationException("Quantity parameter must be greater than or equal to 1");
            }

            var cardsToDraw = this.GetNextCards(type, treasure, quantity);
            foreach (var cardNumber in cardsToDraw)
            {
                this.DrawToHand(player, cardNumber, isCheat);
            }
        }

        /// <summary>
        /// Moves the card with this number into the player's hand, or makes it the player's active
        /// item. Returns false when GetCardByID cannot find it.
        /// </summary>
        public bool DrawToHand(Boss player, string cardNumber, bool isCheat = false)
        {
            bool resultOK = false;

            if (!this.Players.Contains(player))
            {
                throw new InvalidOperationException("Player parameter must be in the gameboard player list");
            }

            var cardToDraw = this.GetCardByID(cardNumber);
            if (cardToDraw != null)
            {
                resultOK = true;
                if (cardToDraw is Spell)
                {
                    var cardSpellToDraw = cardToDraw as Spell;
                    // Queue has no removal by key, so the deck is rebuilt without this card,
                    // keeping the order of the others. The card is also removed from the discard
                    // pile, since GetCardByID may have found it there.
                    this.DeckSpells = new Queue<Spell>(this.DeckSpells.Where(s => s.UniqueID != cardSpellToDraw.UniqueID));
                    this.DiscardPileSpells.Remove(cardSpellToDraw);
                    player.SpellsInHand.Add(cardSpellToDraw);
                }
                else if (cardToDraw is Room)
                {
                    var cardRoomToDraw = cardToDraw as Room;
                    this.DeckRooms = new Queue<Room>(this.DeckRooms.Where(s => s.UniqueID != cardRoomToDraw.UniqueID));
                    this.DiscardPileRooms.Remove(cardRoomToDraw);
                    player.RoomsInHand.Add(cardRoomToDraw);
                }
                else if (cardToDraw is Item)
                {
                    // Drawing an item replaces the boss's current active item, which is discarded
                    // first.
                    DeckItems = new Queue<Item>(DeckItems.Where(s => s.UniqueID != cardToDraw.UniqueID));

                    player.DiscardActiveItem();
                    player.SetActiveItem(cardToDraw as Item);
                }

                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Draw {0} card to player {1}.", cardToDraw, player));
                
                if (isCheat)
                {
                    Logger.CheatDrawToHand(player, cardToDraw);
                }
            }

            return resultOK;
        }

        /// <summary>
        /// Like DrawToHand by type, but each card found is moved to the front of its deck.
        /// </summary>
        public void DrawToTown(Type type, int quantity = 1, bool isCheat = false, TreasureTypes treasure = TreasureTypes.Any)
        {
            if (quantity < 1)
            {
                throw new InvalidOperationException("Quantity parameter must be greater than or equal to 1");
            }

            var cardsToDraw = this.GetNextCards(type, treasure, quantity);
            foreach (var cardNumber in cardsToDraw)
            {
                this.DrawToTown(cardNumber, isCheat);
            }
        }

        /// <summary>
        /// Puts the hero or item with this number at the front of its deck, so the next
        /// RevealHeroes or RevealItems takes it first. A card of another type is found but not
        /// moved, and the method still returns true.
        /// </summary>
        public bool DrawToTown(string cardNumber, bool isCheat = false)
        {
            bool resultOK = false;

            var cardToDraw = this.GetCardByID(cardNumber);
            if (cardToDraw != null)
            {
                resultOK = true;
                if (cardToDraw is Hero)
                {
                    var cardHeroToDraw = cardToDraw as Hero;
                    var newHeroDeck = new Queue<Hero>();
                    newHeroDeck.Enqueue(cardHeroToDraw);
                    this.DeckHeroes = new Queue<Hero>(newHeroDeck.Concat(this.DeckHeroes.Where(h => h.UniqueID != cardHeroToDraw.UniqueID)));
                }
                else if (cardToDraw is Item)
                {
                    var cardItemToDraw = cardToDraw as Item;
                    var newHeroDeck = new Queue<Item>();
                    newHeroDeck.Enqueue(cardItemToDraw);
                    this.DeckItems = new Queue<Item>(newHeroDeck.Concat(this.DeckItems.Where(h => h.UniqueID != cardItemToDraw.UniqueID)));
                }

                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Draw {0} card to town.", cardToDraw));

                if (isCheat)
                {
                    Logger.CheatPutInTown(cardToDraw);
                }
            }

            return resultOK;
        }

        /// <summary>
        /// Discards each card without per-card logging, then writes one summary log line.
        /// </summary>
        internal void DiscardFromHand(Boss player, List<ILogicCard> cardsToDiscard)
        {
            cardsToDiscard.ForEach(card => this.DiscardFromHand(player, card, false));
            var discardedString = string.Join(",", cardsToDiscard.Select(card => card.CardNumber));
            LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Discard Cards [{0}] from {1}.", discardedString, player));
        }

        /// <summary>
        /// Rooms and spells must be in the player's hand, otherwise this throws. An item is
        /// discarded only if it is the boss's active item, but pending transactions targeting it
        /// are removed in either case.
        /// </summary>
        internal void DiscardFromHand(Boss player, ILogicCard cardToDiscard, bool addLogMessage = true)
        {
            if (!this.Players.Contains(player))
            {
                throw new InvalidOperationException("Player parameter must be in the gameboard player list");
            }

            // Pending transactions that target this card are dropped, so no effect later resolves
            // against a card that has left the hand.
            if (cardToDiscard is Room && player.RoomsInHand.Contains(cardToDiscard))
            {
                if (addLogMessage)
                {
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Discard {0} from {1}.", cardToDiscard, player));
                }

                player.RoomsInHand.Remove(cardToDiscard as Room);
                this.DiscardPileRooms.Add(cardToDiscard as Room);
                this.DiscardPileRooms.Sort();
                RemovePendingTransactionsByTarget(cardToDiscard);
            }
            else if (cardToDiscard is Spell && player.SpellsInHand.Contains(cardToDiscard))
            {
                if (addLogMessage)
                {
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Discard {0} from {1}.", cardToDiscard, player));
                }

                player.SpellsInHand.Remove(cardToDiscard as Spell);
                this.DiscardPileSpells.Add(cardToDiscard as Spell);
                this.DiscardPileSpells.Sort();
                this.RemovePendingTransactionsByTarget(cardToDiscard);
            }
            else if (cardToDiscard is Item)
            {
                if (player.ActiveItem == cardToDiscard as Item)
                {
                    if (addLogMessage)
                    {
                        DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Discard {0} from {1}.", cardToDiscard, player));
                    }

                    player.DiscardActiveItem();
                }

                this.RemovePendingTransactionsByTarget(cardToDiscard);
                
            }
            else
            {
                throw new InvalidOperationException(string.Format("Invalid card type or not found in player's hand. Conflict card: {0}", cardToDiscard));
            }
        }

        internal void RemoveRoomOrSpellFromGame(ILogicCard card)
        {
            this.cleaner.RemoveRoomOrSpellFromGame(card);
        }

        internal void RemoveHeroFromGame(Hero hero, bool restoreHero = true)
        {
            this.cleaner.RemoveHeroFromGame(hero, restoreHero);
        }

        /// <summary>
        /// Handles an ability that has just been queued. A user-activated request starts or
        /// refreshes a spell battle, counterspells are moved ahead of the spell they cancel, the
        /// used spell or boss item is discarded, and every alive player is notified.
        /// </summary>
        internal void OnAbilityApplyRequest(AbilityTransaction transaction)
        {
            DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("AbilityApplyRequest from {0}. Card affected: {1}", transaction.FromPlayer, transaction.AbilityOwner));

            if (transaction.IsActivatedByUser)
            {
                //Copying list -> duel order must respect current order
                this.PendingSpellBattlePlayers = this.InGamePlayersPriorized.ToList();

                if (!this.IsSpellBattleActive)
                {
                    this.IsSpellBattleActive = true;
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Spell Battle started"));
                }
            }

            Spell counterSpellCard;
            // The counterspell is placed immediately before the transaction of the spell it
            // cancels, so it runs first. First throws if that spell has no pending transaction.
            if (transaction.IsCounterSpellType(out counterSpellCard))
            {
                this.PendingAbilityTransactions.Remove(transaction);
                var cardAnnulled = this.PendingAbilityTransactions.First(t => t.AbilityOwner == counterSpellCard);
                int pendingTransactionIndex = this.PendingAbilityTransactions.IndexOf(cardAnnulled);
                this.PendingAbilityTransactions.Insert(pendingTransactionIndex, transaction);
            }

            var card = transaction.AbilityOwner;
            // The spell leaves the hand now. From here on GetOwnerPlayer finds its caster only
            // through the pending transaction.
            if (card is Spell)
            {
                this.DiscardFromHand(transaction.FromPlayer, card, true);
            }
            else if (card is Item)
            {
                var item = card as Item;
                var player = transaction.FromPlayer;
                // Only an item that is the caster's own active item is discarded; hero-carried
                // items stay with their hero.
                if (player != null && player.ActiveItem == item)
                {
                    this.DiscardFromHand(transaction.FromPlayer, card, true);
                }
            }

            if (this.AbilityApplyRequest != null)
            {
                this.AbilityApplyRequest(transaction.FromPlayer, transaction.AbilityUnits);
            }

            // The loop variable is a Boss; each alive player's interaction receives the same
            // request.
            foreach (var gameboard in this.InGamePlayersPriorized)
            {
                gameboard.PlayerInteraction.AbilityApplyRequest(transaction.FromPlayer, transaction.AbilityUnits);
            }

            if (this.IsSpellBattleActive)
            {
                var cardList = this.PendingAbilityTransactions.Select(t => t.AbilityOwner);
                var cards = string.Join(",", cardList);
                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, "Spell Battle update. Hash: {0} Cards: {1}", this.GetSpellBattleHash(), cards);
            }
        }

        /// <summary>
        /// Runs after an ability has been applied: it handles until-end-of-game spells and
        /// spell-played triggers, then kills any hero in the caster's entrance queue whose health
        /// has dropped to zero or below.
        /// </summary>
        internal void OnAbilityApplyDone(AbilityTransaction transaction)
        {
            DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, "AbilityApplyDone from {0}. Card affected: {1}", transaction.FromPlayer, transaction.AbilityOwner);

            if (transaction.AbilityOwner is Spell)
            {
                var spellCard = transaction.AbilityOwner as Spell;
                // Such a spell leaves the game through the cleaner and is kept in the caster's
                // UntilEndOfGameSpells list.
                if (transaction.IsUntilEndOfGameSpellType())
                {
                    this.RemoveRoomOrSpellFromGame(spellCard);
                    transaction.FromPlayer.UntilEndOfGameSpells.Add(spellCard);
                }

                // The caster's rooms check YouPlaySpellCard; every alive player's rooms check
                // AnySpellCardIsPlayed, and all of them except the caster's also check
                // WhenOpponentPlaysSpellCard.
                this.CheckTrigger<YouPlaySpellCard>(transaction.FromPlayer.DungeonActiveRooms);

                foreach (var gameboard in this.InGamePlayersPriorized)
                {
                    if (gameboard != transaction.FromPlayer)
                    {
                        this.CheckTrigger<WhenOpponentPlaysSpellCard>(gameboard.DungeonActiveRooms);
                    }

                    this.CheckTrigger<AnySpellCardIsPlayed>(gameboard.DungeonActiveRooms);
                }
            }

            if (transaction.FromPlayer != null)
            {//Check for heroes dying after applying damage
                foreach (var hero in transaction.FromPlayer.EntranceQueue)
                {
                    if (hero.CurrentHealth <= 0)
                    {
                        this.KillHero(hero, transaction.FromPlayer);
                    }
                }
            }

            if (this.AbilityApplyDone != null)
            {
                this.AbilityApplyDone(transaction.FromPlayer, transaction.AbilityUnits);
            }
        }

        /// <summary>
        /// The room must be among its owner's active dungeon rooms. A room without an ability is
        /// ignored.
        /// </summary>
        internal void PlayRoomAbility(Room room)
        {
            if (room != null && room.Ability != null)
            {
                if (!this.GetOwnerPlayer(room).DungeonActiveRooms.Contains(room))
                {
                    throw new InvalidOperationException("The room ability to be applied must be in the player dungeon");
                }

                this.EnqueueAbilityTransaction(room.Ability);
            }
        }

        /// <summary>
        /// The spell must still be in its owner's hand; it leaves the hand later, in
        /// OnAbilityApplyRequest.
        /// </summary>
        internal void PlaySpell(Spell spell)
        {
            if (!this.GetOwnerPlayer(spell).SpellsInHand.Contains(spell))
            {
                throw new InvalidOperationException("The spell to be applied must be in the player hand");
            }

            this.EnqueueAbilityTransaction(spell.Ability);
        }

        /// <summary>
        /// Requires an unlocked level up. The event is raised before the ability is queued, and
        /// only for a user-activated boss ability.
        /// </summary>
        internal void PlayBossLevelUpAbility(Boss player)
        {
            if (!player.IsLevelUpUnlocked)
            {
                throw new InvalidOperationException("The levep up is locked");
            }

            if (LevelUpActivated != null && player.Ability.IsActivatedByUser)
            {
                LevelUpActivated(this, player); 
            }

            this.EnqueueAbilityTransaction(player.Ability);
        }

        /// <summary>
        /// Only an item held by a boss as its active item can be played this way; a hero's item has
        /// no owning boss here and throws.
        /// </summary>
        internal void PlayItem(Item item)
        {
            var ownerPlayer = this.GetOwnerPlayer(item);
            if (ownerPlayer != null)
            {
                if (!ownerPlayer.HasItem || !ownerPlayer.ActiveItem.Equals(item))
                {
                    throw new InvalidOperationException("The item to be applied must be the active item player");
                }

                this.EnqueueAbilityTransaction(item.Ability);
            }
            else
            {
                throw new InvalidOperationException("Hero Items are activated by triggers, not this way");
            }
        }

        /// <summary>
        /// Kills the hero and gives it to its owner as a soul. The owner is resolved before
        /// RemoveHeroFromGame runs, since the lookup searches the places the hero currently
        /// occupies.
        /// </summary>
        internal void KillHero(Hero hero, Boss bossOwner = null)
        {
            hero.Deal(hero.CurrentHealth);

            if (bossOwner == null)
            {
                bossOwner = this.GetOwnerPlayer(hero);
            }

            // The hero leaves the board before being added as a soul, and HeroDiesInThisRoom is
            // checked on the hero and its item afterwards.
            this.RemoveHeroFromGame(hero);

            bossOwner.AddSoul(hero);
            this.CheckTrigger<HeroDiesInThisRoom>(hero);

            // The dead hero's item goes to the boss, possibly through a choice between two items.
            if (hero.HasItem)
            {
                this.AttachHeroItemToBoss(hero, bossOwner); 
            }

            DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: {1} dead", bossOwner, hero));
        }

        /// <summary>
        /// Pops the room from the top of the slot where it lies and sends it to the sorted discard
        /// pile. It throws if no slot of the owner has this room on top.
        /// </summary>
        internal void DestroyRoom(Room roomToDestroy, bool checkTriggers = true)
        {
            Boss playerOwner = this.GetOwnerPlayer(roomToDestroy);
            DungeonSlot slot = playerOwner.Dungeon.First(s => s.TopRoom == roomToDestroy);
            slot.RoomStack.Pop();

            this.DiscardPileRooms.Add(roomToDestroy);
            this.DiscardPileRooms.Sort();

            DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Destroy {0} from {1} (SlotIndex: {2})", roomToDestroy, playerOwner, playerOwner.Dungeon.IndexOf(slot)));
            this.RemovePendingTransactionsByTarget(roomToDestroy);
            // A slot emptied by the destruction is moved to the end of the dungeon list, so
            // non-empty slots stay at the front.
            if (slot.RoomStack.Count == 0)
            {
                playerOwner.Dungeon.Remove(slot);
                playerOwner.Dungeon.Add(slot);
            }

            // Other active rooms of the same owner are checked for WhenAnotherRoomIsDestroyed; the
            // destroyed room is excluded.
            if (checkTriggers)
            {
                this.CheckTrigger<WhenAnotherRoomIsDestroyed>(playerOwner.DungeonActiveRooms, roomToDestroy);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Counts a hero that reached the boss alive as a wound. Unlike KillHero, its item goes
        /// into the boss's DiscardItems instead of becoming the boss's active item.
        /// </summary>
        internal void HeroSurvives(Hero hero, Boss bossOwner = null)
        {
            if (bossOwner == null)
            {
                bossOwner = this.GetOwnerPlayer(hero);
            }

            this.RemoveHeroFromGame(hero);

            DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: {1} survives", bossOwner, hero));

            bossOwner.AddWound(hero);
            this.CheckTrigger<HeroSurvives>(hero);

            if (hero.HasItem)
            {
                var discardedItem = hero.ActiveItem;
                bossOwner.DiscardItems.Add (discardedItem);
                hero.ActiveItem = null;
                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Item {0} discarted into boss {1}.", discardedItem, bossOwner));
            }
        }

        /// <summary>
        /// Marks the player as ready first, so a running spell battle does not wait on a removed
        /// player, then drops any extra build turns owed to them.
        /// </summary>
        internal void KillManually(Boss player)
        {
            this.SetSpellBattleReady(player);
            this.PendingExtraBuiltTurns.Remove(player);
            player.IsManuallyKilled = true;

            DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: Killed manually", player));
        }

        /// <summary>
        /// Records a ready from the player. Returns false when no battle is active or the player
        /// has already confirmed. The last ready runs every pending transaction and ends the
        /// battle.
        /// </summary>
        internal bool SetSpellBattleReady(Boss player)
        {
            bool resultOK = false;
            if (this.IsSpellBattleActive && this.PendingSpellBattlePlayers.Contains(player))
            {
                resultOK = true;
                this.PendingSpellBattlePlayers.Remove(player);
                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, "Ready received from: " + player);
                if (this.PendingSpellBattlePlayers.Count == 0)
                {
                    this.ExcutePendingAbilityTransactions();
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Spell Battle finished"));
                    this.IsSpellBattleActive = false;
                }
                else
                {
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, "Remaining Spell battle players: " + string.Join(",", this.PendingSpellBattlePlayers));
                }

                if (this.SpellBattleReadyReceived != null)
                {
                    this.SpellBattleReadyReceived(this, player);
                }
            }

            return resultOK;
        }

        /// <summary>
        /// Builds the same draw-type choice as ChooseCardTypeToDrawForPlayer, but as a plain Action
        /// with no sequence continuation and no logging.
        /// </summary>
        private Action GetCardsToDrawForPlayer(Boss player, int cardsToDraw, bool canAvoid = false)
        {
            return () =>
                {
                    player.PlayerInteraction.ChooseCardTypeToDraw(result =>
                    {
                        foreach (var card in result)
                        {
                            switch (card)
                            {
                                case CardTypes.Room:
                                    this.DrawToHand(player, typeof(Room), 1);
                                    break;
                                case CardTypes.Spell:
                                    this.DrawToHand(player, typeof(Spell), 1);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }, cardsToDraw, canAvoid);
                };
        }

        /// <summary>
        /// Runs transactions from index 0 until the list is empty. The count is re-read on every
        /// pass, so transactions added while one runs are executed in the same call, in their
        /// insertion order. Each one is removed before it runs, so it is never run twice.
        /// </summary>
        private void ExcutePendingAbilityTransactions()
        {
            if (this.PendingAbilityTransactions.Count > 0)
            {
                do
                {
                    var resolveTransaction = this.PendingAbilityTransactions.First();
                    this.PendingAbilityTransactions.Remove(resolveTransaction);
                    resolveTransaction.Run();
                }
                while (this.PendingAbilityTransactions.Count > 0);
            }
        }

        /// <summary>
        /// Redraws the player's room hand while it holds four or more advanced rooms, or four or
        /// more rooms sharing one treasure type. With five rooms where four show Fighter, the hand
        /// is returned, the deck reshuffled and five rooms drawn again, repeating until neither
        /// rule holds.
        /// </summary>
        private void AvoidMulliganCondition(Boss player)
        {
            if (!this.Players.Contains(player))
            {
                throw new InvalidOperationException("Player parameter must be in the gameboard player list");
            }

            bool redrawHand = false;
            var cardsInHand = player.RoomsInHand.Count;
            do
            {
                // currentRooms is a lazy query over RoomsInHand, so it re-reads the hand on every
                // use, including the checks below after a redraw.
                var currentRooms = player.RoomsInHand.Reverse<Room>().Take(cardsInHand);
                if (redrawHand)
                {
                    // While the hand size equals cardsInHand, ElementAt(i) on the reversed and
                    // shrinking hand always resolves to the first remaining card, so this loop
                    // empties the hand from the front.
                    for (int i = cardsInHand - 1; i >= 0; i--)
                    {
                        var removedCard = currentRooms.ElementAt(i);
                        player.RoomsInHand.Remove(removedCard);
                        this.DeckRooms.Enqueue(removedCard);
                    }
                    this.DeckRooms = new Queue<Room>(RandomProvider.Shuffle<Room>(this.DeckRooms, true));

                    for (int i = 0; i < cardsInHand; i++)
                    {
                        var addedCard = this.DeckRooms.Dequeue();
                        player.RoomsInHand.Add(addedCard);
                    }
                }

                var treasures = currentRooms.Select(room => room.Treasures);
                bool hasAbout4AdvancedCards = currentRooms.Count(room => room.IsAdvanced) >= 4;

                bool hasSingleTreasureRooms = treasures.Count(treasures2 => treasures2.Contains(TreasureTypes.Cleric)) >= 4 ||
                   treasures.Count(treasures2 => treasures2.Contains(TreasureTypes.Fighter)) >= 4 ||
                   treasures.Count(treasures2 => treasures2.Contains(TreasureTypes.Mage)) >= 4 ||
                   treasures.Count(treasures2 => treasures2.Contains(TreasureTypes.Thief)) >= 4;

                redrawHand = hasAbout4AdvancedCards || hasSingleTreasureRooms;
            } while (redrawHand);
        }

        /// <summary>
        /// Throws if any alive player still holds more than five cards in total, meaning the
        /// two-card discard from Setup_a has not been applied yet.
        /// </summary>
        private void CheckAllPlayersDiscardsTwoCards()
        {
            foreach (var player in this.InGamePlayersPriorized)
            {
                if (player.SpellsInHand.Count + player.RoomsInHand.Count > 5)
                {
                    throw new InvalidOperationException(string.Format("The player {0} must discard 2 cards before a next step was performed", player));
                }
            }
        }

        /// <summary>
        /// Reveal things for remaining players (making them all chosen)
        /// </summary>
        private void RevealAllRoomCards()
        {
            // Trigger checks are collected here and run only after every player's slots have been
            // updated, so each trigger sees all of this round's builds.
            ActionsSequence triggerSequence = new ActionsSequence();

            foreach (var player in this.PlayersPriorized)
            {
                var pendingSlots = player.Dungeon.Where(slot => slot.PendingToBeBuilt);

                if (pendingSlots.Any())
                {
                    // Empty slots lying before the last pending slot are moved to the end. For
                    // slots [A pending, B empty, C pending], B is moved and the order becomes [A,
                    // C, B].
                    var lastBuiltSlotIndex = player.Dungeon.IndexOf(pendingSlots.Last());
                    foreach (var slot in player.Dungeon.Take(lastBuiltSlotIndex).Where(slot => slot.IsEmpty && !slot.PendingToBeBuilt).ToList())
                    {
                        //Move slots (to the end) that appeared as empty after build was done on a previous slot.
                        player.Dungeon.Remove(slot);
                        player.Dungeon.Add(slot);
                    }
                }

                foreach (var slot in pendingSlots)
                {
                    if (player.IsAlive)
                    {
                        slot.PendingToBeBuilt = false;
                        // Each closure captures its own slot and player, and reads the top room
                        // only when the sequence runs.
                        triggerSequence.Enqueue(() =>
                        {
                            var room = slot.TopRoom;
                            this.CheckTrigger<WhenYouBuildThisRoom>(room);

                            this.CheckTrigger<WhenYouBuildAnotherRoom>(player.DungeonActiveRooms, room);

                            // The boss's own ability and active item are also checked for
                            // WhenYouBuildThisRoom.
                            this.CheckTrigger<WhenYouBuildThisRoom>(player);//Level up and Max Room Limit trigger

                            //Check LevelUp
                            if (player.DungeonSize == GameBoard.ROOMS_TO_LEVEL_UP && !player.IsLevelUpUnlocked)
                            {
                                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("LevelUp from {0}.", player));
                                player.IsLevelUpUnlocked = true;

                                this.CheckTrigger<WhenLevelUpActivated>(player);
                                // The event is raised only when the boss's ability reacts to
                                // WhenLevelUpActivated.
                                if (LevelUpActivated != null && player.Ability.CheckTriggerType<WhenLevelUpActivated>()) 
                                { 
                                    LevelUpActivated(this, player); 
                                }
                            }
                        });
                    }
                    else
                    {
                        //if player died, discard pending rooms back
                        slot.RoomStack.Pop();
                        slot.PendingToBeBuilt = false;
                    }
                }
            }

            triggerSequence.Run();
        }

        /// <summary>
        /// Asks the referee for a winner. Without one, it records who is dead now, counts the turn
        /// and starts a new turn.
        /// </summary>
        private GamePhases CheckEndOfGame()
        {
            Boss winnerResult = null;
            GamePhases nextStep = GamePhases.BeginningOfTurn;

            winnerResult = referee.GetWinner();

            if (winnerResult != null)
            {
                this.Winner = winnerResult;
                nextStep = GamePhases.EndOfGame;
                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("End of game. Winner: {0}", this.Winner));
            }
            else
            {
                //Preserves players with no more defending room
                this.referee.PreviousDeadPlayers = this.Players.Where(p => !p.IsAlive).ToList();

                //Turn Couter
                this.NumberOfTurns++;

                nextStep = GamePhases.BeginningOfTurn;
                var playerAlive = this.InGamePlayersPriorized.Select(boss => boss.ToString());
                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Starting new turn. Count: {0}", this.NumberOfTurns));
                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Players in game: {0}", string.Join(",", playerAlive)));
            }

            return nextStep;
        }

        /// <summary>
        /// Marks every inactive slot of every player as active again.
        /// </summary>
        private void ReactivateAllRooms()
        {
            foreach (var slot in this.Players.SelectMany(player => player.Dungeon).Where(slot => !slot.IsActive))
            {
                slot.IsActive = true;
            }
        }

        /// <summary>
        /// Picks the front hero of the active player's entrance queue, or returns to
        /// AdventurePhase_a when there is no active player, the queue is empty or the adventure is
        /// skipped. A dead boss's remaining heroes are cleared from the queue.
        /// </summary>
        private GamePhases? ChooseNextActiveHero()
        {
            GamePhases result;
            if (this.ActivePlayer == null || this.ActivePlayer.EntranceQueue.Count == 0 || this.ActivePlayer.ForceSkipAdventure)
            {
                result = GamePhases.AdventurePhase_a;
            }
            else if (!this.ActivePlayer.IsAlive)
            {
                this.ActivePlayer.EntranceQueue.Clear();
                result = GamePhases.AdventurePhase_a;
            }
            else
            {
                // The hero is peeked and not dequeued, so it stays in the queue while crossing.
                var nextActiveHero = this.ActivePlayer.EntranceQueue.Peek();
                nextActiveHero.IsActiveHero = true;
                this.CheckTrigger<ThisHeroEntersDungeon>(nextActiveHero);
                // NearestBossSlotIndex starts one past the deepest slot, and
                // lastActiveHeroSlotIndex is -1, so the hero's first move enters the slot at index
                // DungeonSize - 1.
                nextActiveHero.NearestBossSlotIndex = this.ActivePlayer.DungeonSize;
                lastActiveHeroSlotIndex = -1;

                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: {1} is the new active Hero", this.ActivePlayer, this.ActiveHero));
                result = GamePhases.AdventurePhase_c;
            }

            return result;
        }

        /// <summary>
        /// Moves the active hero one slot toward the boss, which sits past index 0. With three
        /// slots, successive calls put the hero in slots 2, 1 and 0, and the next call gives -1,
        /// where a hero with health left survives. The hero dies as soon as its health reaches
        /// zero.
        /// </summary>
        private GamePhases ProccessActiveHero()
        {
            bool playerSurvive = false;
            bool playerDead = false;
            bool playerSkiped = false;
            GamePhases result;
            var hero = this.ActiveHero;
            result = GamePhases.AdventurePhase_c;
            if (hero == null)
            {
                return GamePhases.AdventurePhase_b; // an ability killed or moved the active hero: the next one enters
            }

            int newSlotIndex = 0;
            if (hero.InsideDungeonSlot == null)
            {
                if (this.ActivePlayer.ForceSkipAdventure)
                {
                    playerSkiped = true;
                }
                else
                {
                    // The index is set one past the deepest slot, so the decrement below enters
                    // the last slot. With an empty dungeon it becomes -1 and the hero reaches the
                    // boss at once.
                    if (this.ActivePlayer.DungeonSize > 0)
                    {
                        newSlotIndex = this.ActivePlayer.DungeonSize;
                    }
                    else
                    {
                        newSlotIndex = 0;
                    }
                }
            }
            else
            {
                if (hero.InsideDungeonSlot.TopRoom != null)
                {
                    newSlotIndex = this.ActivePlayer.Dungeon.IndexOf(hero.InsideDungeonSlot);
                }
                else
                {
                    // When the room in the hero's slot is gone, the hero continues from the
                    // nearest index it has reached.
                    newSlotIndex = hero.NearestBossSlotIndex;
                }
            }

            if (!playerSkiped)
            {
                //update for double enter checking
                if (lastActiveHeroSlotIndex == -1 || lastActiveHeroSlotIndex == newSlotIndex || newSlotIndex == this.ActivePlayer.DungeonSize)
                {
                    newSlotIndex--;
                }

                lastActiveHeroSlotIndex = newSlotIndex;

                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: {1} crossing dungeon index {2}", this.ActivePlayer, hero, newSlotIndex));
                if (newSlotIndex >= 0)
                {
                    hero.InsideDungeonSlot = this.ActivePlayer.Dungeon[newSlotIndex];
                    var roomInSlot = hero.InsideDungeonSlot.TopRoom;

                    // FirstTimeHeroEnterThisRoom fires only when the hero reaches a slot closer
                    // than any it has reached before, and only for an active slot that holds a
                    // room.
                    if (newSlotIndex < hero.NearestBossSlotIndex)
                    {
                        hero.NearestBossSlotIndex = newSlotIndex;
                        if (roomInSlot != null && hero.InsideDungeonSlot.IsActive)
                        {
                            this.CheckTrigger<FirstTimeHeroEnterThisRoom>(roomInSlot);
                        }
                    }

                    this.CheckTrigger<HeroEnterThisRoom>(roomInSlot);
                    this.CheckTrigger<HeroEnterThisRoom>(hero);

                    if (hero.InsideDungeonSlot.IsActive)
                    {
                        var slot = hero.InsideDungeonSlot;
                        // No damage is dealt when the current slot is the hero's LastSlot.
                        if (!(hero.LastSlot != null && slot == hero.LastSlot))
                        {
                            var currentDamage = -hero.GetTotalDamage(this, this.ActivePlayer, hero.InsideDungeonSlot, null);
                            hero.Deal(currentDamage);
                        }

                    }

                    hero.SlotsPassed.Add(hero.InsideDungeonSlot);

                    if (hero.CurrentHealth <= 0)
                    {
                        if (roomInSlot != null)
                        {
                            this.CheckTrigger<HeroDiesInThisRoom>(roomInSlot);
                            this.CheckTrigger<HeroDiesAnotherRoom>(this.ActivePlayer.DungeonActiveRooms, roomInSlot);
                        }

                        playerDead = true;

                        hero.DeadInSlot = hero.InsideDungeonSlot;
                    }
                    else
                    {
                        this.CheckTrigger<HeroSurvivesThisRoom>(roomInSlot);
                        this.CheckTrigger<HeroSurvivesThisRoom>(hero);
                    }
                }
                else if (hero.CurrentHealth > 0)
                {
                    playerSurvive = true;
                }
                else
                {
                    playerDead = true;
                }
            }
            else
            {
                DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: {1} skiped", this.ActivePlayer, hero));
            }

            // A finished hero is deactivated and taken out of the dungeon before being killed or
            // wounded, so later lookups no longer treat it as the active hero inside a slot.
            if (playerDead || playerSurvive || playerSkiped)
            {
                result = GamePhases.AdventurePhase_b;
                hero.IsActiveHero = false;
                hero.InsideDungeonSlot = null;

                if (playerDead)
                {
                    this.KillHero(hero);
                }
                else if (playerSurvive)
                {
                    this.HeroSurvives(hero);
                }
            }

            return result;
        }

        /// <summary>
        /// Moves a dead hero's item to the boss. If the boss already holds an item, the player
        /// chooses which of the two to keep through a callback.
        /// </summary>
        private void AttachHeroItemToBoss(Hero hero, Boss bossOwner) 
        {
            if (hero.HasItem)
            {
                if (bossOwner.HasItem)
                {
                    bossOwner.PlayerInteraction.ChooseActiveItem(
                        selectedItem =>
                        {
                            bossOwner.DiscardActiveItem();
                            bossOwner.SetActiveItem(selectedItem);
                        },
                        new List<Item> { hero.ActiveItem, bossOwner.ActiveItem });
                }
                else
                {
                    bossOwner.SetActiveItem(hero.ActiveItem);
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Boss {0} Attach item {1}.", bossOwner, bossOwner.ActiveItem));
                }

                // Cleared right after the request is sent; the choice list has already captured
                // both items, so the callback still receives the hero's item if it is picked.
                hero.ActiveItem = null;
            }
        }

        /// <summary>
        /// With nobody active, the first alive player in PlayerId order is activated; this throws
        /// if no player is alive. Otherwise the current player is deactivated and the next alive
        /// player after them is activated, or nobody when none is left.
        /// </summary>
        private void ChooseNextActivePlayer()
        {
            Boss nextActivePlayer = null;

            if (this.ActivePlayer == null)
            {
                nextActivePlayer = this.InGamePlayersPriorized.First();
            }
            else
            {
                // Indexes come from the full list, dead players included, so the search resumes
                // right after the current player.
                var players = this.PlayersPriorized.ToList();
                var currentPlayerIndex = players.IndexOf(this.ActivePlayer);
                this.DeactivateLastActivePlayer();
                for (int i = currentPlayerIndex + 1; i < players.Count(); i++)
                {
                    var player = players[i];
                    if (player.IsAlive)
                    {
                        nextActivePlayer = player;
                        break;
                    }
                }
            }

            if (nextActivePlayer != null)
            {
                nextActivePlayer.IsActivePlayer = true;
            }
        }

        /// <summary>
        /// Resets the build limit to one room and clears any forced room for the player's next
        /// build turn.
        /// </summary>
        private void DeactivateLastActivePlayer()
        {
            this.ActivePlayer.MaxBuildRoomLimit = 1;
            this.ActivePlayer.ForcedToBuildRoom = null;
            this.ActivePlayer.IsActivePlayer = false;
        }

        /// <summary>
        /// Iterates a snapshot so lured heroes can be removed from town. A hero whose lure
        /// condition returns no boss stays in town; lured heroes have their health restored and
        /// join the end of that boss's entrance queue.
        /// </summary>
        private void AssignHeroesToDungeons()
        {
            foreach (var hero in this.HeroesInTownQueue.ToList())
            {
                Boss player = null;
                if (hero.LuredCondition != null)
                {
                    player = hero.LuredCondition.GetBoss(this);
                }
                else
                {
                    throw new InvalidOperationException("All heroes must have a lured condition");
                }

                if (player != null)
                {
                    hero.RestoreHealth();
                    this.HeroesInTownQueue.Remove(hero);
                    player.EntranceQueue.Enqueue(hero);
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0} assigned to {1}", hero, player));
                }
            }
        }
        
        /// <summary>
        /// Iterates a snapshot so attached items can leave the pending list. An item whose
        /// condition returns no hero stays pending for a later turn.
        /// </summary>
        private void AttachItemstoHeroes()
        {
            foreach (var item in this.PendingToAttachItems.ToList())
            {
                Hero hero = null;
                if (item.AttachCondition != null)
                {
                    hero = item.AttachCondition.GetHero(this);
                }
                else
                {
                    throw new InvalidOperationException("All items must have a lured condition");
                }

                if (hero != null)
                {
                    hero.ActiveItem = item;
                    this.PendingToAttachItems.Remove(item);
                    DBM.Services.Log.LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Item {0} attached to {1}", item, hero));
                }
            }
        }

        /// <summary>
        /// Checking the trigger on a hero covers both the hero's own ability and its item's
        /// HeroAbility.
        /// </summary>
        private void ActivateItemAbilities(Queue<Hero> heroQueue)
        {
            foreach (var hero in heroQueue)
            {
                this.CheckTrigger<HeroAppearsInQueue>(hero);
            }
        }

        /// <summary>
        /// Reveals one hero for each seated player, dead ones included, stopping with a log when
        /// the deck runs out. A revealed hero whose ability unit lets players choose what to draw
        /// gives every alive player a three-card choice.
        /// </summary>
        private void RevealHeroes()
        {            
            for (int i = 0; i < this.Players.Count; i++)
            {
                if (this.DeckHeroes.Count > 0)
                {
                    var heroRevealed = this.DeckHeroes.Dequeue();
                    this.HeroesInTownQueue.Add(heroRevealed);
                    this.CheckTrigger<HeroAppearsInTown>(heroRevealed);

                    if (heroRevealed.Ability != null)
                    {
                        foreach (var heroTransaction in heroRevealed.Ability.AbilityUnits)
                        {
                            if (heroTransaction.IsCanChooseCardToDraw())
                            {
                                foreach (var player in this.InGamePlayersPriorized)
                                {
                                    this.ChooseCardTypeToDrawForPlayer(
                                        player,
                                        3,
                                        heroTransaction.CanAvoid);
                                }
                            }
                        }
                    }
                }
                else
                {
                    LogService.Instance.LogInfo(LogCategory.GameLogic, "No more heroes in deck");
                }
            }
        }

        /// <summary>
        /// Reveals items in total, not per player: two at a table of exactly four players, one
        /// otherwise. They wait in PendingToAttachItems.
        /// </summary>
        private void RevealItems()
        {            
            var itemsForEachPlayer = this.Players.Count == 4 ? 2 : 1;
            for (int i = 0; i < itemsForEachPlayer; i++)
            {
                if (this.DeckItems.Count > 0)
                {
                    var itemRevealed = this.DeckItems.Dequeue();
                    this.PendingToAttachItems.Add(itemRevealed);
                }
            }
        }

        /// <summary>
        /// Returns the alive player with strictly the fewest souls, or null on a tie or with no
        /// alive players. For souls 3, 1 and 1 the second player is taken, then the tie clears the
        /// result to null.
        /// </summary>
        private Boss GetFewestSoulsPlayer()
        {
            Boss resultPlayer = null;
            int currentSouls = int.MaxValue;

            foreach (var player in this.InGamePlayersPriorized)
            {
                var playerSouls = player.Souls;
                if (playerSouls < currentSouls)
                {
                    resultPlayer = player;
                    currentSouls = playerSouls;
                }
                else if (currentSouls == playerSouls)
                {
                    resultPlayer = null;
                }
            }

            return resultPlayer;
        }

        /// <summary>
        /// Checks the trigger on every card except the one whose UniqueID matches excludeCard.
        /// </summary>
        private void CheckTrigger<T>(IEnumerable<LogicCardBase> cardList, LogicCardBase excludeCard = null)
            where T : BaseTrigger
        {
            var avoids = cardList.Where(c => excludeCard == null || c.UniqueID != excludeCard.UniqueID);
            foreach (var  c in avoids)
            {
                this.CheckTrigger<T>(c);
            }
        }
        
        /// <summary>
        /// Checks the card's own ability, then the item ability carried by a hero (HeroAbility) or
        /// a boss (Ability). A null card is accepted and only skips the card's own check.
        /// </summary>
        public void CheckTrigger<T>(LogicCardBase card) where T : BaseTrigger
        {
            if (card != null && card.Ability != null)
            {
                this.CheckAbilityTrigger<T>(card.Ability);
            }

            Ability itemAbility = null;
            if (card is Hero)
            {
                var item = (card as Hero).ActiveItem;
                itemAbility = item != null ? item.HeroAbility : null;
            }
            else if (card is Boss)
            {
                var item = (card as Boss).ActiveItem;
                 itemAbility = item != null ? item.Ability : null;
            }

            if (itemAbility != null)
            {
                this.CheckAbilityTrigger<T>(itemAbility);
            }
        }

        /// <summary>
        /// Collects the units whose trigger is a T, or a type derived from T, and whose conditions
        /// pass, and queues them together as one transaction. The And rule of the other overload is
        /// not applied here.
        /// </summary>
        private void CheckAbilityTrigger<T>(Ability ability)
            where T : BaseTrigger
        {
            var abilityUnitsEnqueued = new List<AbilityUnit>();
            foreach (var abilityUnit in ability.AbilityUnits)
            {
                if (abilityUnit.Trigger as T != null && abilityUnit.CheckConditions(this))
                {
                    abilityUnitsEnqueued.Add(abilityUnit);
                }
            }
            
            if (abilityUnitsEnqueued.Any())
            {
                this.EnqueueAbilityTransaction(ability, abilityUnitsEnqueued);
            }
        }

        /// <summary>
        /// Keeps the units whose conditions pass. An And unit is dropped whenever the unit before
        /// it failed, so a failure carries down a chain: with units [X passes, Y And fails, Z And
        /// passes], only X is kept.
        /// </summary>
        private void EnqueueAbilityTransaction(Ability ability)
        {
            bool previousUnitFailed = false;
            var validAbilityUnits = new List<AbilityUnit>();
            foreach (var abilityUnit in ability.AbilityUnits)
            {
                bool isUnitValid = (abilityUnit.AbilityUnitType != AbilityUnitTypes.And || !previousUnitFailed) && abilityUnit.CheckConditions(this);
                previousUnitFailed = !isUnitValid;
                if (isUnitValid)
                {
                    validAbilityUnits.Add(abilityUnit);
                }
            }

            if (validAbilityUnits.Any())
            {
                this.EnqueueAbilityTransaction(ability, validAbilityUnits);
            }
        }

        /// <summary>
        /// Queues a transaction; one with no FromPlayer is dropped. The active player's
        /// transactions go to index 0, so the newest one runs first. Another player's transaction
        /// goes before the first pending non-active, non-counterspell entry whose player id is
        /// equal or higher, or at the end. For example, with entries from ids 2 and 3, a new id 3
        /// entry lands between them.
        /// </summary>
        internal void EnqueueAbilityTransaction(Ability ability, IEnumerable<AbilityUnit> abilityUnits)
        {
            var transaction = new AbilityTransaction(ability, abilityUnits, this, true);
            if (transaction.FromPlayer != null)
            {
                int insertIndex;
                if (transaction.FromPlayer.IsActivePlayer)
                {
                    insertIndex = 0;
                }
                else
                {
                    Spell checkSpell;
                    var lastNonActiveTransaction = this.PendingAbilityTransactions.FirstOrDefault(
                        t => !t.FromPlayer.IsActivePlayer &&
                             t.FromPlayer.PlayerId >= transaction.FromPlayer.PlayerId &&
                             !t.IsCounterSpellType(out checkSpell));
                    if (lastNonActiveTransaction != null)
                    {
                        insertIndex = this.PendingAbilityTransactions.IndexOf(lastNonActiveTransaction);
                    }
                    else
                    {
                        insertIndex = this.PendingAbilityTransactions.Count;
                    }
                }

                this.PendingAbilityTransactions.Insert(insertIndex, transaction);
                // Targets are resolved only after the transaction is in the list.
                transaction.ResolveTargets();
            }
        }

        /// <summary>
        /// Refills an empty room or spell deck from its discard pile, shuffles it and empties the
        /// pile. Hero and item decks are never refilled.
        /// </summary>
        private void ReShuffleIfDeckEmpty(Type type)
        {
            if (type == typeof(Room) && !this.DeckRooms.Any())
            {
                foreach (var card in this.DiscardPileRooms)
                {
                    this.DeckRooms.Enqueue(card);
                }

                this.DeckRooms = new Queue<Room>(RandomProvider.Shuffle<Room>(this.DeckRooms, true));
                this.DiscardPileRooms.Clear();
            }
            else if (type == typeof(Spell) && !this.DeckSpells.Any())
            {
                foreach (var card in this.DiscardPileSpells)
                {
                    this.DeckSpells.Enqueue(card);
                }

                this.DeckSpells = new Queue<Spell>(RandomProvider.Shuffle<Spell>(this.DeckSpells, true));
                this.DiscardPileSpells.Clear();
            }
        }

        public void RemovePendingTransactionsByTarget(ILogicCard target)
        {
            this.cleaner.RemovePendingTransactionsByTarget(target);
        }

        /// <summary>
        /// Concatenates the phase values, battle flag, turn count, winner id and every collection
        /// in a fixed order. Any change in a value or in the order of a collection changes the
        /// hash.
        /// </summary>
        private byte[] GetHashBytes()
        {
            var result = new List<byte>();
            result.AddRange(BitConverter.GetBytes((int)this.CurrentGamePhase));
            result.AddRange(BitConverter.GetBytes((int)this.NextGamePhase));
            result.AddRange(BitConverter.GetBytes(this.IsSpellBattleActive));
            result.AddRange(BitConverter.GetBytes(this.NumberOfTurns));

            // Without a winner no bytes are added for it.
            if (this.Winner != null)
            {
                result.AddRange(BitConverter.GetBytes(this.Winner.UniqueID));
            }

            foreach (var transaction in this.PendingAbilityTransactions)
            {
                result.AddRange(transaction.GetHashBytes());
            }

            foreach (var player in this.PendingExtraBuiltTurns)
            {
                result.AddRange(BitConverter.GetBytes(player.UniqueID));
            }

            foreach (var player in this.Players)
            {
                result.AddRange(player.GetHashBytes());
            }

            foreach (var hero in this.HeroesInTownQueue)
            {
                result.AddRange(hero.GetHashBytes());
            }

            foreach (var hero in this.DeckHeroes)
            {
                result.AddRange(hero.GetHashBytes());
            }

            foreach (var card in this.DeckSpells)
            {
                result.AddRange(card.GetHashBytes());
            }

            foreach (var card in this.DiscardPileSpells)
            {
                result.AddRange(card.GetHashBytes());
            }

            foreach (var card in this.DeckRooms)
            {
                result.AddRange(card.GetHashBytes());
            }

            foreach (var card in this.DiscardPileRooms)
            {
                result.AddRange(card.GetHashBytes());
            }

            foreach (var card in this.DeckItems)
            {
                result.AddRange(card.GetHashBytes());
            }

            foreach (var card in this.PendingToAttachItems)
            {
                result.AddRange(card.GetHashBytes());
            }

            return result.ToArray();
        }

        #endregion
    }
}
