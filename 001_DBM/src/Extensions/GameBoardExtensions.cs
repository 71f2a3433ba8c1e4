/*
 * Builds GameBoard states for tutorial, local and online games, and copies boards for AI
 * simulation. Every setup path first calls InternalInititalizeGameBoard. It checks the player
 * count, turns card infos into shuffled hero, room, spell and item decks through GetLogicCards,
 * and returns the next free unique ID, which the caller then gives to the bosses it creates. The
 * Clone overloads shallow-copy the board and each card, and share one visited map from original
 * card to copy, so a card reachable from several collections can resolve to a single copy. Every
 * cloned player is switched to a FixedAI. The overload that takes a known player also redeals the
 * other players' spell and room hands together with the decks at random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using DBM.AI;
using DBMGameModel;
using DBM.Services.Online;
using DBM.Services.PlayerInteraction;
using DBMGameModel.Logic.Abilities;

namespace DBM.Extensions
{
    public static class GameBoardExtensions
    {
        /// <summary>
        /// Builds a fixed two-player tutorial from base-deck cards only: a human boss with PlayerId
        /// 1 against a FixedAI boss with PlayerId 2. Returns the human's BossInfo.
        /// </summary>
        public static BossInfo InitializeGameBoardTutorial(this GameBoard gameboard)
        {
            var cardInfoService = WaveServices.GetService<CardInfoService>();
            List<GameDecks> decksFilter = new List<GameDecks>(){ GameDecks.BaseDeck };
            // Set before InternalInititalizeGameBoard shuffles the decks, so those shuffles draw
            // from this fixed seed.
            RandomProvider.Seed = 2832;

	        string[] lowerSouls = new string[] { "BMA032", "BMA026", "BMA034", "BMA027", "BMA016" };
            string[] lowerSpells = new string[] { "BMA041", "BMA055" };

            string[] upperSouls = new string[] { "BMA010", "BMA020", "BMA019", "BMA009", "BMA021" };
            string[] upperSpells = new string[] { "BMA054", "BMA044" };
            string[] upperHeroes = new string[]{ "BMA022", "BMA021" };

            string[] upperItems = new string[] { "BMA064", "BMA068" };

            // The player count is 2. The returned value is the first ID that no deck card uses;
            // the two bosses below take it and the next one.
            var uniqueID = InternalInititalizeGameBoard(gameboard, 2, cardInfoService.GetCardInfoFromDeck(decksFilter, false));
            // Array order is draw order: these cards are moved to the front of DeckRooms in
            // exactly this sequence. BMA021 appears in both upperSouls and upperHeroes, so the
            // room deck must hold two copies of it, because each lookup takes the first remaining
            // match.
            var concatPrioritizedRooms = lowerSouls.Concat(upperSouls).Concat(upperHeroes).ToArray();
            var concatPrioritizedSpells = lowerSpells.Concat(upperSpells).ToArray();

            // PrioritizeQueueCards throws if any listed number has no card left in that deck, so
            // every number here must exist in the two-player base deck.
            PrioritizeQueueCards(ref gameboard.DeckRooms, concatPrioritizedRooms);
            PrioritizeQueueCards(ref gameboard.DeckSpells, concatPrioritizedSpells);
            PrioritizeQueueCards(ref gameboard.DeckHeroes, upperItems);
            
            var humanBossInfo = cardInfoService.GetCardInfo<BossInfo>("BMA003");
            // uniqueID++ hands out the current value and then advances it, so the two bosses get
            // consecutive IDs after the last card's ID.
            var humanBossPlayer = new Boss(humanBossInfo, uniqueID++, gameboard) { PlayerId = 1, PlayerType = Boss.PlayerTypes.Human };

            var aiBossPlayer = new Boss(cardInfoService.GetCardInfo<BossInfo>("BMA006"), uniqueID++, gameboard) { PlayerId = 2, PlayerType = Boss.PlayerTypes.AI };

            humanBossPlayer.PlayerInteraction = new HumanPlayerInteraction(gameboard, humanBossPlayer, null);
            // Neither interaction is given an online flow manager; the AI seat is driven by
            // FixedAI.
            aiBossPlayer.PlayerInteraction = new AIPlayerInteraction(gameboard, aiBossPlayer, new FixedAI(), null);

            gameboard.Players = new List<Boss>() { humanBossPlayer, aiBossPlayer };

            return humanBossInfo;
        }

        public static void InititalizeGameBoardTestingOnline(this GameBoard gameboard, OnlineFlowManager onlineFlowManager, DBMGameModel.Logic.LogicLogger.GameBoardFlowInfo gameboardFlowInfo)
        {
            foreach (var gameboardPlayer in gameboard.Players)
            {
            }
        }

        /// <summary>
        /// Sets up an online board, then gives the local player's seat to a FixedAI. The local boss
        /// is found by matching CardNumber, so any other player with the same boss card number
        /// would also be switched to AI.
        /// </summary>
        public static void InititalizeGameBoardTestingOnline(this GameBoard gameboard, BossInfo localHumanBoss, List<BossInfo> remoteHumanBosses,
                                                            IEnumerable<CardInfo> initialCards, OnlineFlowManager onlineFlowManager,
                                                            bool simulateHumanDelays)
        {
            // Passes false for initializeLogger.
            gameboard.InititalizeGameBoardOnline(localHumanBoss, remoteHumanBosses, initialCards, onlineFlowManager, false);

            foreach(Boss player in gameboard.Players)
            {
                if(player.CardNumber == localHumanBoss.CardNumber)
                {
                    // Replaces the HumanPlayerInteraction that InititalizeGameBoardOnline created
                    // for this seat.
                    player.PlayerInteraction = new AIPlayerInteraction(gameboard, player, new FixedAI(), onlineFlowManager) { SimulateHumanDelays = simulateHumanDelays };
                }
            }
        }

        /// <summary>
        /// Seats the local human and every remote human, with no AI players. The total must be 2 to
        /// 4, or InternalInititalizeGameBoard throws NotSupportedException before any player is
        /// created.
        /// </summary>
        public static void InititalizeGameBoardOnline(this GameBoard gameboard, BossInfo localHumanBoss, List<BossInfo> remoteHumanBosses,
                                                      IEnumerable<CardInfo> initialCards, OnlineFlowManager onlineFlowManager, bool initializeLogger = true)
        {
            int totalPlayers = remoteHumanBosses.Count + 1;
            int uniqueID = InternalInititalizeGameBoard(gameboard, totalPlayers, initialCards);

            // Remote bosses come first and the local boss last. OrderByDescending is stable, so
            // this list order decides the seating among equal XP.
            var totalHumanBossInfos = new List<BossInfo>(remoteHumanBosses);
            totalHumanBossInfos.Add(localHumanBoss);

            int playerId = 1;
            gameboard.Players = new List<Boss>();
            // The highest XP gets PlayerId 1 and the first place in Players. Example: remote
            // players with XP 30 and 10 and a local player with XP 20 give remote(30) id 1, local
            // id 2 and remote(10) id 3.
            foreach (var remotePlayerBossInfo in totalHumanBossInfos.OrderByDescending(boss => boss.XP))
            {
                var humanBossPlayer = new Boss(remotePlayerBossInfo, uniqueID++, gameboard) { PlayerId = playerId++ };

                // The local seat is recognised by == against localHumanBoss. Every other seat
                // becomes RemoteHuman, driven through onlineFlowManager.
                if (remotePlayerBossInfo == localHumanBoss)
                {
                    humanBossPlayer.PlayerType = Boss.PlayerTypes.Human;
                    humanBossPlayer.PlayerInteraction = new HumanPlayerInteraction(gameboard, humanBossPlayer, onlineFlowManager);
                    
                }
                else
                {
                    humanBossPlayer.PlayerType = Boss.PlayerTypes.RemoteHuman;
                    humanBossPlayer.PlayerInteraction = new RemotePlayerInteraction(gameboard, humanBossPlayer, onlineFlowManager);
                }

                gameboard.Players.Add(humanBossPlayer);
            }
        }

        /// <summary>
        /// Fills numberOfPlayers seats with the chosen humans plus random AI bosses taken from
        /// initialCards.
        /// </summary>
        public static void InititalizeGameBoard(this GameBoard gameboard, int numberOfPlayers, List<BossInfo> selectedHumanBosses, IEnumerable<CardInfo> initialCards)
        {
            var uniqueID = InternalInititalizeGameBoard(gameboard, numberOfPlayers, initialCards);

            // Boss infos in the pool, minus the human choices, are shuffled, and the first
            // numberOfPlayers minus the human count are taken. If the pool holds fewer, fewer AI
            // bosses come back and the unfilled slots of Players stay null.
            var randomAIBosses = RandomProvider.Shuffle(
                            initialCards
                                .Where(card => card is BossInfo)
                                .Except(selectedHumanBosses), true)
                                .Take(numberOfPlayers - selectedHumanBosses.Count())
                                .Cast<BossInfo>().ToList();

            var orderedBossInfos = selectedHumanBosses.Concat(randomAIBosses).ToList();

            int playerId = 1;
            // Pre-filling with null lets the loop write each boss at its index in
            // orderedBossInfos. Seat order in Players is therefore humans then AI, while PlayerId
            // follows XP.
            gameboard.Players = Enumerable.Repeat<Boss>(null, numberOfPlayers).ToList();
            foreach (var bossInfo in orderedBossInfos.OrderByDescending(boss => boss.XP))
            {
                // Example: humans [A with XP 5] and AI [B with XP 10, C with XP 1]. The loop
                // visits B, A, C and gives them PlayerIds 1, 2, 3, yet Players ends as [A, B, C].
                // IndexOf returns the first equal entry.
                int bossIndex = orderedBossInfos.IndexOf(bossInfo);
                var bossPlayer = new Boss(bossInfo, uniqueID++, gameboard) { PlayerId = playerId++ };
                // Indices below the human count are human seats, because the humans were
                // concatenated first.
                if (bossIndex < selectedHumanBosses.Count())
                {
                    bossPlayer.PlayerType = Boss.PlayerTypes.Human;
                    bossPlayer.PlayerInteraction = new HumanPlayerInteraction(gameboard, bossPlayer, null);
                }
                else
                {
                    bossPlayer.PlayerType = Boss.PlayerTypes.AI;
                    bossPlayer.PlayerInteraction = new AIPlayerInteraction(gameboard, bossPlayer, new FixedAI(), null);
                }

                gameboard.Players[bossIndex] = bossPlayer;
            }
        }

        /// <summary>
        /// Checks the player count, builds all four decks and returns the next unused unique ID.
        /// IDs are assigned to heroes, then rooms, then spells, then items, one ID per copy.
        /// </summary>
        private static int InternalInititalizeGameBoard(this GameBoard gameboard, int numberOfPlayers, IEnumerable<CardInfo> initialCards)
        {
            int uniqueID = 1;
            if (numberOfPlayers < 2 || numberOfPlayers > 4)
            {
                throw new NotSupportedException("Number of players must be between 2 and 4. Both inclusive");
            }

            // Cards whose MinimumPlayers exceeds the player count are left out of every deck.
            var deckCards = initialCards.Where(card => card.MinimumPlayers <= numberOfPlayers).ToList();

            var deckHeroes = GetLogicCards<Hero>(deckCards.Where(card => card is HeroInfo), ref uniqueID);
            // OrderBy is stable, so the shuffle only mixes heroes within each HeroType group. The
            // groups themselves stay in HeroType order.
            gameboard.DeckHeroes = new Queue<Hero>(RandomProvider.Shuffle<Hero>(deckHeroes, true).OrderBy(hero => hero.HeroType));
            var deckRooms = GetLogicCards<Room>(deckCards.Where(card => card is RoomInfo), ref uniqueID);
            gameboard.DeckRooms = new Queue<Room>(RandomProvider.Shuffle<Room>(deckRooms, true));
            var deckSpells = GetLogicCards<Spell>(deckCards.Where(card => card is SpellInfo), ref uniqueID);
            gameboard.DeckSpells = new Queue<Spell>(RandomProvider.Shuffle<Spell>(deckSpells, true));
            var deckItems = GetLogicCards<Item>(deckCards.Where(card => card is ItemInfo), ref uniqueID);
            gameboard.DeckItems = new Queue<Item>(RandomProvider.Shuffle<Item>(deckItems, true));
            return uniqueID;
        }

        /// <summary>
        /// Creates Quantity logic cards for each info. The branch is chosen by the runtime type of
        /// each info, not by T, and callers pre-filter so only one branch matches. The list is
        /// filled before returning, so uniqueID has already advanced by the total quantity.
        /// Cast&lt;T&gt; is deferred and would throw on enumeration if a card of another type were
        /// present.
        /// </summary>
        private static IEnumerable<T> GetLogicCards<T>(IEnumerable<CardInfo> cards, ref int uniqueID) where T : ILogicCard
        {
            var created = new List<ILogicCard>();
            foreach (var card in cards)
            {
                if (card is HeroInfo)
                {
                    for (int i = 0; i < card.Quantity; i++)
                    {
                        created.Add(new Hero(card as HeroInfo, uniqueID++));
                    }
                }
                if (card is RoomInfo)
                {
                    int artIndex = 0;
                    for (int i = 0; i < card.Quantity; i++)
                    {
                        // With AlternativeArts 2 and Quantity 5, artIndex goes 1, 2, 3, 1, 2,
                        // cycling through 1 to AlternativeArts+1. With no alternative arts, every
                        // copy keeps index 0.
                        if (card.AlternativeArts > 0)
                        {
                            artIndex = (artIndex % (card.AlternativeArts + 1)) + 1;
                        }
                        created.Add(new Room(card as RoomInfo, uniqueID++, artIndex));
                    }
                }
                if (card is SpellInfo)
                {
                    int artIndex = 0;
                    for (int i = 0; i < card.Quantity; i++)
                    {
                        if (card.AlternativeArts > 0)
						{
							artIndex = (artIndex % (card.AlternativeArts + 1)) + 1;
						}
                        created.Add(new Spell(card as SpellInfo, uniqueID++, artIndex));
                    }
                }
                if (card is ItemInfo)
                {
                    for (int i = 0; i < card.Quantity; i++)
                    {
                        // Items always get art index 0, and heroes take no art index.
                        created.Add(new Item(card as ItemInfo, uniqueID++, 0));
                    }
                }
            }
            return created.Cast<T>();
        }

        /// <summary>
        /// Moves the listed cards to the front in the given order; the rest keep their relative
        /// order. For each number, First takes the earliest remaining match and throws
        /// InvalidOperationException if none is left, so a number listed twice needs two copies.
        /// The ref parameter is reassigned, so the caller's field ends up holding a new queue.
        /// </summary>
        private static void PrioritizeQueueCards<T>(ref Queue<T> source, params string[] prioritizedCardNumbers) where T :ILogicCard 
        {
            var sourceList = source.ToList();
            var aux = new List<T>();
            foreach (var cardNumber in prioritizedCardNumbers)
            {
                var first = sourceList.First(c => c.CardNumber == cardNumber);
                aux.Add(first);
                sourceList.Remove(first);
            }
            source = new Queue<T>(aux.Concat(sourceList));
        }

        /// <summary>
        /// Copies the board for simulation. Each card and boss is copied through ShallowCopy, and
        /// visited records original to copy.
        /// </summary>
        public static GameBoard Clone(this GameBoard gameboard)
        {
            var visited = new Dictionary<ILogicCard, ILogicCard>();
            // After the shallow copy, the clone's collections still point at the original ones.
            // Each CloneDeck below therefore reads original cards, and the assignment swaps in a
            // new collection of copies.
            var clone = gameboard.ShallowCopy();

            clone.DeckHeroes = new Queue<Hero>(CloneDeck(clone.DeckHeroes, ref visited));
            clone.DeckItems = new Queue<Item>(CloneDeck(clone.DeckItems, ref visited));
            clone.DeckRooms = new Queue<Room>(CloneDeck(clone.DeckRooms, ref visited));
            clone.DeckSpells = new Queue<Spell>(CloneDeck(clone.DeckSpells, ref visited));
            clone.DiscardPileRooms = new List<Room>(CloneDeck(clone.DiscardPileRooms, ref visited));
            clone.DiscardPileSpells = new List<Spell>(CloneDeck(clone.DiscardPileSpells, ref visited));
            clone.HeroesInTownQueue = new List<Hero>(CloneDeck(clone.HeroesInTownQueue, ref visited));
            clone.PendingToAttachItems = new List<Item>(CloneDeck(clone.PendingToAttachItems, ref visited));
            // Each boss copy still holds its original inner collections, which the loop replaces
            // one by one.
            clone.Players = new List<Boss>(CloneDeck(clone.Players, ref visited));
            foreach (var player in clone.Players)
            {
                if (player.HasItem)
                {
                    player.SetActiveItem(player.ActiveItem.Clone(ref visited));
                }

                // Every copy is switched to a FixedAI-driven AI, humans included, so a simulated
                // game runs without input.
                player.PlayerType = Boss.PlayerTypes.AI;
                player.PlayerInteraction = new AIPlayerInteraction(clone, player, new FixedAI(), null);

                player.DiscardItems = new List<Item>(CloneDeck(player.DiscardItems, ref visited));
                player.EntranceQueue = new Queue<Hero>(CloneDeck(player.EntranceQueue, ref visited));
                player.RoomsInHand = new List<Room>(CloneDeck(player.RoomsInHand, ref visited));
                player.SpellsInHand = new List<Spell>(CloneDeck(player.SpellsInHand, ref visited));
                // canExists true is passed where a hero may already have been copied from another
                // collection. With false, Clone's visited.Add would throw ArgumentException on a
                // second copy of the same original.
                player.SoulsHeroes = new List<Hero>(CloneDeck(player.SoulsHeroes, ref visited, true));
                player.WoundsHeroes = new List<Hero>(CloneDeck(player.WoundsHeroes, ref visited, true));

                Hero clonedActiveHero = null;
                if(player.IsActivePlayer && gameboard.ActiveHero != null)
                {
                    // Clones or reuses the board's active hero only while handling the active
                    // player, so its InsideDungeonSlot can be re-pointed to this player's copied
                    // slot below.
                    clonedActiveHero = gameboard.ActiveHero.Clone(ref visited, true);
                }

                var clonedDungeonSlots = new List<DungeonSlot>();
                foreach (var slot in player.Dungeon)
                {
                    var clonedSlot = slot.ShallowCopy();
                    // Enumerating a Stack yields the top first, and the Stack constructor pushes
                    // in sequence, so reversing first keeps the order. Example: R3 on top of R2 on
                    // top of R1 enumerates as R3, R2, R1; reversed and pushed, R3 is on top again.
                    clonedSlot.RoomStack = new Stack<Room>(CloneDeck(clonedSlot.RoomStack, ref visited).Reverse());

                    // Check if this slot is the Hero's slot to update the reference
                    if(clonedActiveHero != null && clonedActiveHero.InsideDungeonSlot == slot)
                    {
                        clonedActiveHero.InsideDungeonSlot = clonedSlot;
                    }

                    clonedDungeonSlots.Add(clonedSlot);
                }
                player.Dungeon = clonedDungeonSlots;
            }

            var clonedPendingTransactions = new List<AbilityTransaction>();
            foreach (var transaction in clone.PendingAbilityTransactions)
            {
                // Each pending transaction is copied against the new board with the same visited
                // map, so it can resolve its cards to the copies.
                clonedPendingTransactions.Add(transaction.ShallowCopy(clone, ref visited));
            }
            clone.PendingAbilityTransactions = clonedPendingTransactions;

            // These bosses were already copied into Players; canExists true returns those same
            // copies.
            clone.PendingExtraBuiltTurns = new List<Boss>(CloneDeck(clone.PendingExtraBuiltTurns, ref visited, true));
            clone.PendingSpellBattlePlayers = new List<Boss>(CloneDeck(clone.PendingSpellBattlePlayers, ref visited, true));
            // A null Winner stays null; otherwise the existing boss copy is reused.
            clone.Winner = clone.Winner.Clone(ref visited, true);
            return clone;
        }

        /// <summary>
        /// Works like Clone, but treats only knownPlayer's hand as fixed. The other hands are
        /// redealt with the room and spell decks, and the hero and item decks are reshuffled. The
        /// player loop skips RoomsInHand and SpellsInHand, which ShuffleSpells and ShuffleRooms set
        /// later.
        /// </summary>
        public static GameBoard Clone(this GameBoard gameboard, Boss knownPlayer)
        {
            var visited = new Dictionary<ILogicCard, ILogicCard>();
            var clone = gameboard.ShallowCopy();

            // Sorting by HeroType after the shuffle keeps the grouping that
            // InternalInititalizeGameBoard gives the hero deck.
            clone.DeckHeroes = new Queue<Hero>(RandomProvider.Shuffle<Hero>(CloneDeck(clone.DeckHeroes, ref visited), true).OrderBy(h => h.HeroType));
            clone.DeckItems = new Queue<Item>(RandomProvider.Shuffle<Item>(CloneDeck(clone.DeckItems, ref visited), true));
            clone.DiscardPileRooms = new List<Room>(CloneDeck(clone.DiscardPileRooms, ref visited));
            clone.DiscardPileSpells = new List<Spell>(CloneDeck(clone.DiscardPileSpells, ref visited));
            clone.HeroesInTownQueue = new List<Hero>(CloneDeck(clone.HeroesInTownQueue, ref visited));
            clone.PendingToAttachItems = new List<Item>(CloneDeck(clone.PendingToAttachItems, ref visited));
            clone.Players = new List<Boss>(CloneDeck(clone.Players, ref visited));
            foreach (var player in clone.Players)
            {
                if (player.HasItem)
                {
                    player.SetActiveItem(player.ActiveItem.Clone(ref visited));
                }

                player.PlayerType = Boss.PlayerTypes.AI;
                player.PlayerInteraction = new AIPlayerInteraction(clone, player, new FixedAI(), null);

                player.DiscardItems = new List<Item>(CloneDeck(player.DiscardItems, ref visited));
                player.EntranceQueue = new Queue<Hero>(CloneDeck(player.EntranceQueue, ref visited));
                player.SoulsHeroes = new List<Hero>(CloneDeck(player.SoulsHeroes, ref visited, true));
                player.WoundsHeroes = new List<Hero>(CloneDeck(player.WoundsHeroes, ref visited, true));

                Hero clonedActiveHero = null;
                if (player.IsActivePlayer && gameboard.ActiveHero != null)
                {
                    clonedActiveHero = gameboard.ActiveHero.Clone(ref visited, true);
                }

                var clonedDungeonSlots = new List<DungeonSlot>();
                foreach (var slot in player.Dungeon)
                {
                    var clonedSlot = slot.ShallowCopy();
                    clonedSlot.RoomStack = new Stack<Room>(CloneDeck(clonedSlot.RoomStack, ref visited).Reverse());

                    // Check if this slot is the Hero's slot to update the reference
                    if (clonedActiveHero != null && clonedActiveHero.InsideDungeonSlot == slot)
                    {
                        clonedActiveHero.InsideDungeonSlot = clonedSlot;
                    }

                    clonedDungeonSlots.Add(clonedSlot);
                }
                player.Dungeon = clonedDungeonSlots;
            }

            // These copies enter every deck card into visited. ShuffleSpells and ShuffleRooms then
            // replace both queues, and because they pass canExists true they reuse these copies
            // rather than calling visited.Add again.
            clone.DeckRooms = new Queue<Room>(CloneDeck(clone.DeckRooms, ref visited));
            clone.DeckSpells = new Queue<Spell>(CloneDeck(clone.DeckSpells, ref visited));
            // Both calls read hand sizes and deck contents from the original gameboard, which is
            // unchanged.
            ShuffleSpells(gameboard, clone, knownPlayer, ref visited, true);
            ShuffleRooms(gameboard, clone, knownPlayer, ref visited, true);

            var clonedPendingTransactions = new List<AbilityTransaction>();
            foreach (var transaction in clone.PendingAbilityTransactions)
            {
                clonedPendingTransactions.Add(transaction.ShallowCopy(clone, ref visited));
            }
            clone.PendingAbilityTransactions = clonedPendingTransactions;

            clone.PendingExtraBuiltTurns = new List<Boss>(CloneDeck(clone.PendingExtraBuiltTurns, ref visited, true));
            clone.PendingSpellBattlePlayers = new List<Boss>(CloneDeck(clone.PendingSpellBattlePlayers, ref visited, true));
            clone.Winner = clone.Winner.Clone(ref visited, true);
            
            return clone;
        }

        /// <summary>
        /// Copies each card through Clone, sharing visited. The list is filled before returning, so
        /// visited is up to date when the caller continues.
        /// </summary>
        private static IEnumerable<T> CloneDeck<T>(this IEnumerable<T> sourceDeck, ref Dictionary<ILogicCard, ILogicCard> visited, bool canExists = false) where T:class, ILogicCard
        {
            List<ILogicCard> cloned = new List<ILogicCard>();
            foreach (T card in sourceDeck)
            {
                var clone = card.Clone(ref visited, canExists);
                cloned.Add(clone);
            }
            return cloned.Cast<T>();
        }

        /// <summary>
        /// Null stays null. With canExists, an already-copied original returns its existing copy.
        /// Otherwise a new ShallowCopy is made and recorded, and Dictionary.Add throws
        /// ArgumentException if that original was already copied.
        /// </summary>
        private static T Clone<T>(this T original, ref Dictionary<ILogicCard, ILogicCard> visited, bool canExists = false) where T :class, ILogicCard
        {
            T clone;
            if (original == null)
            {
                clone = null;
            }
            else if (canExists && visited.ContainsKey(original))
            {
                clone = (T)visited[original];
            }
            else
            {
                clone = (T)original.ShallowCopy();
                visited.Add(original, clone);
            }
            return clone;
        }

        /// <summary>
        /// Pools the spell deck with every other player's hand, shuffles the pool and deals it
        /// back. Each other player gets as many cards as they held, and the remainder becomes the
        /// deck. knownPlayer is compared against the original board's players; if it matches none,
        /// the index stays -1 and every hand is redealt.
        /// </summary>
        private static void ShuffleSpells(GameBoard gameboard, GameBoard clone, Boss knownPlayer, ref Dictionary<ILogicCard, ILogicCard> visited, bool canExists = false)
        {
            List<Spell> transcientCards = new List<Spell>(gameboard.DeckSpells);
            int knownPlayerCardIndex = -1;
            for (int i = 0; i < gameboard.Players.Count; i++)
            {
                if (gameboard.Players[i] != knownPlayer)
                {
                    transcientCards.AddRange(gameboard.Players[i].SpellsInHand);
                }
                else
                {
                    knownPlayerCardIndex = i;
                }
            }
            transcientCards = RandomProvider.Shuffle(transcientCards, true).ToList();
            var counter = 0;
            // Example: a deck of 10 and other hands of 3 and 2 make a pool of 15. The first player
            // gets positions 0 to 2, the second gets 3 to 4, and the deck gets 5 to 14. Index i
            // matches between clone.Players and gameboard.Players because the clone list was built
            // in the same order.
            for (int i = 0; i < clone.Players.Count; i++)
            {
                if (i != knownPlayerCardIndex)
                {
                    var cards = transcientCards.Skip(counter).Take(gameboard.Players[i].SpellsInHand.Count);
                    clone.Players[i].SpellsInHand = new List<Spell>(CloneDeck(cards, ref visited, canExists));
                    counter += gameboard.Players[i].SpellsInHand.Count;
                }
                else
                {
                    // The known player keeps a copy of their own hand.
                    clone.Players[i].SpellsInHand = new List<Spell>(CloneDeck(gameboard.Players[i].SpellsInHand, ref visited, canExists));
                }
            }
            // The cards left after every hand is dealt become the deck, in shuffled order.
            clone.DeckSpells = new Queue<Spell>(CloneDeck(transcientCards.Skip(counter), ref visited, canExists));
        }

        /// <summary>
        /// Redeals room hands and the room deck with the same steps and the same index pairing as
        /// ShuffleSpells.
        /// </summary>
        private static void ShuffleRooms(GameBoard gameboard, GameBoard clone, Boss knownPlayer, ref Dictionary<ILogicCard, ILogicCard> visited, bool canExists = false)
        {
            List<Room> transcientCards = new List<Room>(gameboard.DeckRooms);
            int knownPlayerCardIndex = -1;
            for (int i = 0; i < gameboard.Players.Count; i++)
            {
                if (gameboard.Players[i] != knownPlayer)
                {
                    transcientCards.AddRange(gameboard.Players[i].RoomsInHand);
                }
                else
                {
                    knownPlayerCardIndex = i;
                }
            }
            transcientCards = RandomProvider.Shuffle(transcientCards, true).ToList();
            var counter = 0;
            for (int i = 0; i < clone.Players.Count; i++)
            {
                if (i != knownPlayerCardIndex)
                {
                    var cards = transcientCards.Skip(counter).Take(gameboard.Players[i].RoomsInHand.Count);
                    clone.Players[i].RoomsInHand = new List<Room>(CloneDeck(cards, ref visited, canExists));
                    counter += gameboard.Players[i].RoomsInHand.Count;
                }
                else
                {
                    clone.Players[i].RoomsInHand = new List<Room>(CloneDeck(gameboard.Players[i].RoomsInHand, ref visited, canExists));
                }
            }
            clone.DeckRooms = new Queue<Room>(CloneDeck(transcientCards.Skip(counter), ref visited, canExists));
        }
    }
}
