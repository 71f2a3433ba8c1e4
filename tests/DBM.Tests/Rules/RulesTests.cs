/*
 * xUnit tests that check game rules by stepping a GameBoard with NextStep: whole computer games
 * reach a winner, one seed deals the same decks, rooms are built and undone, a level up fires,
 * heroes die or wound, spells resolve through the spell battle, an extra build phase runs, the
 * computer picks targets and ranks rooms, and online moves replay in order. Shared helpers make a
 * two player computer board with small fixed decks, new rooms with rising IDs, and a hero pushed
 * through the adventure phase. Card data comes from one CardInfoService registered on first use
 * and shared by every test. Most tests write state directly, such as pushing rooms or setting
 * NextGamePhase, to jump straight to the phase being tested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DBM.AI;
using DBM.Extensions;
using DBM.Services;
using DBM.Services.Online;
using DBM.Services.PlayerInteraction;
using DBMGameModel;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using DBMGameModel.Logic.OnlineModels;
using WaveEngine.Framework.Services;
using Xunit;

namespace DBM.Tests.Rules
{
    public class RulesTests
    {
        /// <summary>
        /// The four decks whose card info feeds InititalizeGameBoard in the tests that deal a whole
        /// game.
        /// </summary>
        private static readonly GameDecks[] Decks = { GameDecks.BaseDeck, GameDecks.PowerUp, GameDecks.PlayerChoice, GameDecks.ToolsHeroKind };

        /// <summary>
        /// Registers a CardInfoService the first time it is read; later reads return that same
        /// service, so all tests share one card catalog.
        /// </summary>
        private static CardInfoService Cards
        {
            get
            {
                if (WaveServices.GetService<CardInfoService>() == null)
                {
                    WaveServices.RegisterService(new CardInfoService());
                }

                return WaveServices.GetService<CardInfoService>();
            }
        }

        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void ComputerPlayersPlayAWholeGameToItsWinner(int numberOfPlayers)
        {
            // A fixed seed per player count, 9 for two players and 11 for four, so a failing game
            // plays out the same way on a rerun.
            RandomProvider.Seed = 7 + numberOfPlayers;
            var gameBoard = new GameBoard();
            gameBoard.InititalizeGameBoard(numberOfPlayers, new List<BossInfo>(), Cards.GetCardInfoFromDeck(Decks));

            // The cap of 100 turns stops a stuck game from looping forever; the phase assertion
            // below then fails instead.
            while (gameBoard.CurrentGamePhase != GameBoard.GamePhases.EndOfGame && gameBoard.NumberOfTurns < 100)
            {
                gameBoard.NextStep();
                // After each step every player acts, so the computer players answer the phase that
                // was just entered.
                foreach (var boss in gameBoard.Players)
                {
                    boss.PlayerInteraction.DoPlayerActions();
                }
            }

            Assert.Equal(GameBoard.GamePhases.EndOfGame, gameBoard.CurrentGamePhase);
            var winner = gameBoard.Winner;
            Assert.NotNull(winner);
            // Either end is accepted: the winner has enough souls, or at most one player is still
            // alive.
            Assert.True(winner.Souls >= GameBoard.SOULS_TO_WIN || gameBoard.Players.Count(p => p.IsAlive) <= 1);
        }

        [Fact]
        public void TheSameSeedDealsTheSameDecks()
        {
            // The seed is reset inside the lambda, so both calls start from the same random state;
            // joining the room IDs and then the hero IDs into one string makes the comparison
            // check order too.
            Func<string> deal = () =>
            {
                RandomProvider.Seed = 42;
                var gameBoard = new GameBoard();
                gameBoard.InititalizeGameBoard(2, new List<BossInfo>(), Cards.GetCardInfoFromDeck(Decks));
                return string.Join(",", gameBoard.DeckRooms.Select(r => r.UniqueID).Concat(gameBoard.DeckHeroes.Select(h => h.UniqueID)));
            };

            Assert.Equal(deal(), deal());
        }

        [Fact]
        public void RoomsAreBuiltOnlyWhereTheRulesAllow()
        {
            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            var ordinary = InHand(owner, "BMA016");
            var advanced = InHand(owner, "BMA024");

            // The ordinary room may not skip the empty slot 0 for slot 1, and the advanced room
            // may not go onto an empty slot; both calls must throw and change nothing.
            Assert.Throws<InvalidOperationException>(() => owner.PlayerInteraction.BuildRoom(ordinary, owner.Dungeon[1]));
            Assert.Throws<InvalidOperationException>(() => owner.PlayerInteraction.BuildRoom(advanced, owner.Dungeon[0]));

            owner.PlayerInteraction.BuildRoom(ordinary, owner.Dungeon[0]);

            Assert.Same(ordinary, owner.Dungeon[0].TopRoom);
            // A built room waits as pending in the slot rather than being final, which is what
            // lets UndoBuildRoom take it back to the hand.
            Assert.True(owner.Dungeon[0].PendingToBeBuilt);
            Assert.DoesNotContain(ordinary, owner.RoomsInHand);

            owner.PlayerInteraction.UndoBuildRoom(ordinary);
            Assert.True(owner.Dungeon[0].IsEmpty);
            Assert.Contains(ordinary, owner.RoomsInHand);
        }

        [Fact]
        public void BuildingTheFifthRoomLevelsUpAndFiresTheBossTrigger()
        {
            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            foreach (var number in new[] { "BMA016", "BMA022", "BMA020", "BMA032" })
            {
                // Each room goes into the slot at index DungeonSize, so the four fill slots 0 to 3
                // and the fifth can be built into slot 4 by the rules.
                owner.Dungeon[owner.DungeonSize].RoomStack.Push(NewRoom(number));
            }

            var fifth = InHand(owner, "BMA026");
            owner.PlayerInteraction.BuildRoom(fifth, owner.Dungeon[4]);
            // Setting NextGamePhase picks which phase the next NextStep runs, here the second part
            // of the build phase.
            gameBoard.NextGamePhase = GameBoard.GamePhases.BuildPhase_b;

            // The first step only unlocks the level up, and only for the boss that built the fifth
            // room.
            gameBoard.NextStep();
            Assert.True(owner.IsLevelUpUnlocked);
            Assert.False(opponent.IsLevelUpUnlocked);

            // The Lich's level up draws two spells when the pending transactions run.
            gameBoard.NextStep();
            Assert.Equal(2, owner.SpellsInHand.Count);
        }

        [Fact]
        public void AHeroDiesInADungeonStrongEnoughAndBecomesASoul()
        {
            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            // Five rooms are pushed without building, giving a full dungeon for the hero to go
            // through.
            foreach (var number in new[] { "BMA016", "BMA022", "BMA020", "BMA032", "BMA026" })
            {
                owner.Dungeon[owner.DungeonSize].RoomStack.Push(NewRoom(number));
            }

            var hero = SendHero(gameBoard, owner, "BMA059");

            Assert.Contains(hero, owner.SoulsHeroes);
            // The dead hero's soul value is added to the boss, and no wound is recorded.
            Assert.Equal(hero.Souls, owner.Souls);
            Assert.Equal(0, owner.Wounds);
        }

        [Fact]
        public void AHeroThatSurvivesTheDungeonWoundsTheBoss()
        {
            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            // A single room, too weak for the hero to die in, so it comes out the other end.
            owner.Dungeon[0].RoomStack.Push(NewRoom("BMA015"));

            var hero = SendHero(gameBoard, owner, "BMA059");

            Assert.Contains(hero, owner.WoundsHeroes);
            Assert.Equal(hero.Wounds, owner.Wounds);
            Assert.Equal(0, owner.Souls);
        }

        [Fact]
        public void ASpellTakesEffectWhenTheSpellBattleEnds()
        {
            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            // ID 90 keeps this spell apart from the board's cards (100 and up) and NewRoom's rooms
            // (200 and up).
            var windfall = new Spell(Cards.GetCardInfo<SpellInfo>("BMA048"), 90);
            owner.SpellsInHand.Add(windfall);

            owner.PlayerInteraction.PlaySpell(windfall);

            Assert.True(gameBoard.IsSpellBattleActive);
            // The spell has not taken effect yet, so the owner's hand is still empty while the
            // battle is open.
            Assert.Empty(owner.RoomsInHand);

            // The battle closes only once both players are ready; the effect then deals two rooms
            // each, which uses up all four rooms in the board's room deck.
            owner.PlayerInteraction.SetSpellBattleReady();
            opponent.PlayerInteraction.SetSpellBattleReady();

            Assert.False(gameBoard.IsSpellBattleActive);
            Assert.Equal(2, owner.RoomsInHand.Count);
            Assert.Equal(2, opponent.RoomsInHand.Count);
            Assert.Contains(windfall, gameBoard.DiscardPileSpells);
        }

        [Fact]
        public void OvertimePlayedAtTheEndOfTheTurnGivesAnExtraBuildBeforeTheNextTurnWithoutEndingTheTurnTwice()
        {
            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            var overtime = new Spell(Cards.GetCardInfo<SpellInfo>("BMA050"), 91);
            owner.SpellsInHand.Add(overtime);
            // The spell is played while the end of turn phase is next, so its extra build has to
            // come before the next turn starts.
            gameBoard.NextGamePhase = GameBoard.GamePhases.EndOfTurnPhase;

            owner.PlayerInteraction.PlaySpell(overtime);
            owner.PlayerInteraction.SetSpellBattleReady();
            opponent.PlayerInteraction.SetSpellBattleReady();
            Assert.Contains(owner, gameBoard.PendingExtraBuiltTurns);

            gameBoard.NextStep();
            // The end of turn step counts the turn once.
            Assert.Equal(1, gameBoard.NumberOfTurns);
            gameBoard.NextStep();
            // The next step opens the extra build phase for the owner instead of starting a new
            // turn.
            Assert.Equal(GameBoard.GamePhases.ExtraBuildPhase, gameBoard.CurrentGamePhase);
            owner.PlayerInteraction.BuildRoom(InHand(owner, "BMA016"), owner.Dungeon[0]);

            gameBoard.NextStep();
            // Leaving the extra build does not count the turn a second time; the room is no longer
            // pending, the owner is no longer active, and the next phase is the start of a new
            // turn.
            Assert.Equal(1, gameBoard.NumberOfTurns);
            Assert.False(owner.IsActivePlayer);
            Assert.False(owner.Dungeon[0].PendingToBeBuilt);
            Assert.Equal(GameBoard.GamePhases.BeginningOfTurn, gameBoard.NextGamePhase);
        }

        [Fact]
        public void AComputerTriggerThatFindsNoTargetDoesNotTakeThePreviousCardsTarget()
        {
            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            var discarded = NewRoom("BMA016");
            gameBoard.DiscardPileRooms.Add(discarded);
            // One calculator is used for both targets, so a target found for the first card could
            // carry over to the second.
            var calculator = new DBM.AI.Statistics.TriggerCalculator();

            // Bone Yard: a room of the discard pile goes to the hand
            var boneYard = NewRoom("BMA010").Ability.AbilityUnits[0].Effects[0].TargetsProviders[0];
            Assert.Contains(discarded, calculator.CalculateTriggerTargets(gameBoard, owner, boneYard));

            // King Croak's level up wants an advanced monster room, and none can be built now
            var kingCroak = new Boss(Cards.GetCardInfo<BossInfo>("BMA003"), 3, gameboard: gameBoard);
            var levelUp = kingCroak.Ability.AbilityUnits[0].Effects[0].TargetsProviders[0];
            // The discarded room found for Bone Yard must not turn up again as a target for the
            // level up.
            Assert.DoesNotContain(discarded, calculator.CalculateTriggerTargets(gameBoard, owner, levelUp));
        }

        [Fact]
        public void TheComputerRanksRoomsByTheHeroesTheirLossWouldSaveAndCountsNoTreasureOfARoomItTakesAway()
        {
            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            var armory = NewRoom("BMA015"); // 1 damage, Fighter treasure, alone in its slot
            owner.Dungeon[0].RoomStack.Push(armory);
            owner.Dungeon[0].Deal(3);
            var spikePit = NewRoom("BMA016"); // 2 damage
            owner.Dungeon[1].RoomStack.Push(spikePit);
            owner.EntranceQueue.Enqueue(new Hero(Cards.GetCardInfo<HeroInfo>("BMA060"), 300)); // 4 health

            // Without the buffed armory the hero lives; without the spike pit it dies all the same
            Assert.Same(armory, AIHelper.Instance.RoomsByWounds(gameBoard, owner).First().Item1);
            // Passing the armory as the room taken away must drop its Fighter treasure from the
            // dungeon's treasures.
            Assert.DoesNotContain(CardInfo.TreasureTypes.Fighter, owner.DungeonTreasures(null, armory));
        }

        [Fact]
        public void AnOnlineRoomBuiltAndTakenBackInOneStepIsReplayedInTheOrderSent()
        {
            // Registered once when absent and then shared by later tests, as with Cards.
            if (WaveServices.GetService<OnlineService>() == null)
            {
                WaveServices.RegisterService(new OnlineService());
            }

            Boss owner, opponent;
            var gameBoard = NewBoard(out owner, out opponent);
            // A remote interaction takes over the owner's moves from the computer player.
            var remote = new RemotePlayerInteraction(gameBoard, owner, null);
            owner.PlayerInteraction = remote;
            var room = InHand(owner, "BMA016");
            int step = gameBoard.CurrentNextStep + 1; // both arrive before the step they were sent in
            // The private handler for incoming build messages is called by reflection; the first
            // message builds into slot 0, and the second, with no slot, takes the room back.
            var receive = typeof(RemotePlayerInteraction).GetMethod("OnlineService_OnBuildRoom", BindingFlags.NonPublic | BindingFlags.Instance);
            receive.Invoke(remote, new object[] { null, new BuildRoomModel(owner, room, owner.Dungeon[0], step) });
            receive.Invoke(remote, new object[] { null, new BuildRoomModel(owner, room, null, step) });
            // CurrentNextStep is set by reflection to the step the messages carry, so both are due
            // when actions run.
            typeof(GameBoard).GetProperty("CurrentNextStep").SetValue(gameBoard, step);

            // Replaying build and then take back in the order received leaves slot 0 empty and the
            // room back in the owner's hand.
            remote.DoPlayerActions();

            Assert.True(owner.Dungeon[0].IsEmpty);
            Assert.Contains(room, owner.RoomsInHand);
            remote.Dispose();
        }

        /// <summary>
        /// A two player board of computer players (the Lich and the Vampire Lord) with rooms and spells in the decks.
        /// </summary>
        private static GameBoard NewBoard(out Boss owner, out Boss opponent)
        {
            // Every board starts from seed 1, so tests that draw cards see the same order each
            // time.
            RandomProvider.Seed = 1;
            var gameBoard = new GameBoard();
            owner = new Boss(Cards.GetCardInfo<BossInfo>("BMA001"), 1, gameboard: gameBoard) { PlayerId = 1 };
            opponent = new Boss(Cards.GetCardInfo<BossInfo>("BMA002"), 2, gameboard: gameBoard) { PlayerId = 2 };
            // Players are set directly rather than through InititalizeGameBoard, so the decks hold
            // only the cards queued below.
            gameBoard.Players = new List<Boss> { owner, opponent };
            foreach (var boss in gameBoard.Players)
            {
                boss.PlayerType = Boss.PlayerTypes.AI;
                boss.PlayerInteraction = new AIPlayerInteraction(gameBoard, boss, new FixedAI());
            }

            // IDs run from 100: rooms get 100 to 103 and spells get 104 to 106.
            int uniqueID = 100;
            foreach (var number in new[] { "BMA015", "BMA017", "BMA018", "BMA023" })
            {
                gameBoard.DeckRooms.Enqueue(new Room(Cards.GetCardInfo<RoomInfo>(number), uniqueID++));
            }

            foreach (var number in new[] { "BMA044", "BMA045", "BMA046" })
            {
                gameBoard.DeckSpells.Enqueue(new Spell(Cards.GetCardInfo<SpellInfo>(number), uniqueID++));
            }

            return gameBoard;
        }

        /// <summary>
        /// A static counter that is never reset, so rooms from all tests in a run keep unique IDs
        /// from 200 up.
        /// </summary>
        private static int nextRoomID = 200;

        private static Room NewRoom(string number)
        {
            return new Room(Cards.GetCardInfo<RoomInfo>(number), nextRoomID++);
        }

        private static Room InHand(Boss boss, string number)
        {
            var room = NewRoom(number);
            boss.RoomsInHand.Add(room);
            return room;
        }

        /// <summary>
        /// The hero goes through the boss's dungeon in the adventure phase, until it leaves the entrance queue.
        /// </summary>
        private static Hero SendHero(GameBoard gameBoard, Boss boss, string number)
        {
            // Every hero gets ID 300; one call makes only one hero, so this does not clash inside
            // a test.
            var hero = new Hero(Cards.GetCardInfo<HeroInfo>(number), 300);
            boss.EntranceQueue.Enqueue(hero);
            // The boss is made active and the adventure phase is queued, so the next steps take
            // this boss's heroes through its dungeon.
            boss.IsActivePlayer = true;
            gameBoard.NextGamePhase = GameBoard.GamePhases.AdventurePhase_b;

            // At most 20 steps, stopping as soon as the hero has left the entrance queue; the
            // assertion below fails if it never leaves.
            for (int step = 0; step < 20 && boss.EntranceQueue.Contains(hero); step++)
            {
                gameBoard.NextStep();
            }

            Assert.DoesNotContain(hero, boss.EntranceQueue);
            return hero;
        }
    }
}
