/*
 * Drives single-player games through the screen the way a user would. Each test starts a
 * GameInstance with its own storage folder, sends touch and wait commands through
 * GameInstance.Run, and reads the outcome back from ScreenRecord.LastFrame and the game board.
 * PlayUserMoves is the poll handed to WaitUntil: on each look it answers at most one question
 * (continue button, carousel card, highlighted target, a room to build, or the done button) and
 * reports true once a winner or lose scene is current. StartGame reuses it to play up to a chosen
 * phase and turn, and the test then takes that build step by hand. DragCard, SlotX and BottomSlotY
 * share the screen layout of the hand and the dungeon row, so they must change together.
 */
using System;
using System.IO;
using System.Linq;
using DBM.Scenes.GamePlay;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.GamePlay.UITargetResolution;
using DBM.Tests.Online;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using DBMGameProject.Storage;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using Xunit;

namespace DBM.Tests.GamePlay
{
    /// <summary>
    /// A single-player game against the computer on the device stand-in; the user's moves are touches on what
    /// the screen shows (hand cards dragged to dungeon slots, the done button, carousel cards, highlighted targets).
    /// </summary>
    [Collection("Engine")]
    public class SinglePlayerTests
    {
        /// <summary>
        /// Y of the dungeon row on the virtual screen, where DragCard releases a card; the X of
        /// each slot comes from SlotX.
        /// </summary>
        private const float BottomSlotY = 723;

        [Fact]
        public void AGameFromTheMainMenuEndsInTheWinnerOrLoseSceneWithTheStatsSaved()
        {
            var game = Start();
            try
            {
                // Read before the game so the saved count can be compared afterwards: a win must
                // add exactly one and a loss nothing.
                int winsBefore = WaveEngine.Components.Catalog.GetItem<GameStats>().SPWins;
                game.Tap("SINGLE PLAYER");
                game.Tap("Cancel"); // no tutorial
                game.Tap("ok_bt"); // 2 players
                game.Tap("ok_bt"); // no expansions
                game.Tap("BOSS MONSTER!");
                game.WaitUntil(() => game.Current<GamePlaySPScene>() != null, 30);
                var board = game.Board;
                Assert.Equal(2, board.Players.Count);
                Assert.Contains(board.Players, p => p.PlayerType == Boss.PlayerTypes.AI && p.CardNumber == "BMA003"); // trial
                // Set only after the scene exists; the next wait then polls PlayUserMoves until
                // the game ends.
                game.Speed = 1000;
                game.WaitUntil(() => PlayUserMoves(game), 3600);
                bool won = game.Current<WinnerScene>() != null;
                Assert.True(won || game.Current<LoseScene>() != null);
                // The count is read through Storage, so the result must already have been saved
                // and not only held in the catalog.
                Assert.Equal(winsBefore + (won ? 1 : 0), WaveServices.Storage.Read<GameStats>().SPWins);

                // After a pause, the ok button of the end scene must lead back to the main menu.
                game.Run("wait 2");
                game.Tap("ok_bt");
                game.WaitUntil(() => game.Current<DBM.Scenes.MainMenu.MainMenuScene>() != null, 30);
            }
            finally
            {
                // Closed in finally so that a failed assertion does not leave this device open
                // while the next test uses the process-wide engine services.
                game.Device.Close();
            }
        }

        [Fact]
        public void ARoomDroppedOnASlotItMayNotTakeGoesBackToTheHandAnotherRoomTakenOutReplacesTheBuiltOneAndTheDoneButtonEndsTheBuildStep()
        {
            // StartGame stops at the build step of Setup_b on turn 0, where no slot holds a room
            // yet, which the first assertion below relies on.
            var game = StartGame(GameBoard.GamePhases.Setup_b, 0);
            try
            {
                var user = UserBoss(game);
                // Item1 is the logic card and Item2 its position on screen, which DragCard uses as
                // the start of the drag.
                var room = EnabledHandCards(game).First(c => c.Item1 is Room);

                // The first room may only go to the first slot: the third one refuses it
                DragCard(game, room.Item2, SlotX(2));
                Assert.All(user.Dungeon, slot => Assert.Null(slot.TopRoom));
                Assert.Contains(room.Item1 as Room, user.RoomsInHand);

                // The hand is read again for the card's current position, because the refused card
                // was laid back into the hand.
                DragCard(game, EnabledHandCards(game).First(c => c.Item1 == room.Item1).Item2, SlotX(0));
                Assert.Same(room.Item1, user.Dungeon.First().TopRoom);

                // Changing one's mind: the built room goes back to the hand (face up again) and the other takes its slot
                var other = EnabledHandCards(game).First(c => c.Item1 is Room && c.Item1 != room.Item1);
                DragCard(game, other.Item2, SlotX(0));
                Assert.Same(other.Item1, user.Dungeon.First().TopRoom);
                Assert.Contains(room.Item1 as Room, user.RoomsInHand);

                // Once the room is built, done must move the board out of Setup_b within the wait.
                TapDone(game);
                game.WaitUntil(() => game.Board.CurrentGamePhase != GameBoard.GamePhases.Setup_b, 2);
            }
            finally
            {
                game.Device.Close();
            }
        }

        [Fact]
        public void ASpellNeedingATargetAsksForOneAndPlaysOnThePickedCardThenARoomIsBuiltInTheSameStep()
        {
            var game = StartGame(GameBoard.GamePhases.BuildPhase_a, 2); // the opponent has revealed rooms
            try
            {
                var board = game.Board;
                // DrawToHand changes only the board, so the scene's hand is refreshed by running
                // its task, and the wait lets the card show as enabled.
                Assert.True(board.DrawToHand(UserBoss(game), "BMA046", true)); // Cave-In: destroy a room in an opponent's dungeon
                game.Current<GamePlayBaseScene>().CreateRefreshHandTask().Run();
                game.WaitUntil(() => EnabledHandCards(game).Any(c => c.Item1.CardNumber == "BMA046"), 5);
                game.Run("wait 2"); // drawn into its place
                var spell = EnabledHandCards(game).First(c => c.Item1.CardNumber == "BMA046");

                // This matches DragCard up to the point over the board (y 600 rather than the slot
                // row), but there is no "up 0": the finger stays down so the scene can ask for a
                // target while the spell is held.
                game.Run(GameInstance.Touch("down 0", spell.Item2.X, spell.Item2.Y + 40), "wait 0.2", GameInstance.Touch("move 0", spell.Item2.X, 800), "wait 0.2", GameInstance.Touch("move 0", spell.Item2.X, 600), "wait 1");
                // Target entity paths contain the card number in lower case, which is how the
                // opponent's room is matched below.
                var target = Find(IsTarget);
                Assert.NotNull(target);
                var opponentRoom = board.Players.First(p => p.PlayerType == Boss.PlayerTypes.AI).Dungeon.Select(s => s.TopRoom)
                    .First(r => r != null && target.EntityPath.Contains("." + r.CardNumber.ToLowerInvariant()));
                // Reads the scene's private targetResolverManager field to confirm that the pick
                // is still open.
                Assert.True(((TargetResolverManager)GameInstance.Field(game.Current<GamePlayBaseScene>(), "targetResolverManager")).HasUnresolvedTargets);
                Assert.Contains(ScreenRecord.LastFrame, e => e.Content != null && e.Content.Contains("ROOM, MINION!")); // the boss's hint

                // Moving the held finger to the target's centre and lifting it there picks that
                // card.
                game.Run(GameInstance.Touch("move 0", Center(target).Item1, Center(target).Item2), "wait 0.3", "up 0");
                game.WaitUntil(() => board.DiscardPileRooms.Contains(opponentRoom), 15); // once the opponent lets it resolve
                Assert.DoesNotContain(UserBoss(game).SpellsInHand, s => s.CardNumber == "BMA046");

                game.Run("wait 1"); // the battle is over: the rooms in the hand may be built again
                // Slots fill from index 0, so built is the index of the next free slot; with built
                // = 1 the room is dropped at SlotX(1).
                int built = UserBoss(game).Dungeon.Count(s => s.TopRoom != null);
                DragCard(game, EnabledHandCards(game).First(c => c.Item1 is Room).Item2, SlotX(built));
                // A dropped room stays pending until the step ends, and the user's build turn must
                // still be on.
                Assert.Contains(UserBoss(game).Dungeon, s => s.PendingToBeBuilt);
                Assert.True(game.Board.IsPlayerBuildTurn(UserBoss(game)));
            }
            finally
            {
                game.Device.Close();
            }
        }

        /// <summary>
        /// Set before the GameInstance is made, so each run saves its settings and stats in a new
        /// empty folder.
        /// </summary>
        private static GameInstance Start()
        {
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "dbm-sp-" + Guid.NewGuid().ToString("N")));
            return new GameInstance();
        }

        /// <summary>A game straight into GamePlaySPScene, played by the user until its build step of the given phase and turn.</summary>
        private static GameInstance StartGame(GameBoard.GamePhases phase, int turn)
        {
            var game = Start();
            // Switches straight to the gameplay scene and skips the menu taps that the first test
            // makes.
            WaveServices.ScreenContextManager.To(new ScreenContext("GamePlayScene", new GamePlaySPScene(2, new GameDecks[0], null, 7)));
            game.Tap("BOSS MONSTER!");
            game.Speed = 1000;
            // Because || short-circuits, PlayUserMoves runs only while the wanted phase, turn and
            // build step are not yet reached, and && false keeps its result, even the end of the
            // game, from ever ending the wait.
            game.WaitUntil(() => (game.Board.CurrentGamePhase == phase && game.Board.NumberOfTurns == turn && IsBuildStep(game)) || (PlayUserMoves(game) && false), 600);
            return game;
        }

        /// <summary>One look at the screen: the user answers what the game asks, one touch at a time. True once the game has ended.</summary>
        private static bool PlayUserMoves(GameInstance game)
        {
            // An ended game needs no more moves; this true ends the caller's wait.
            if (game.Current<WinnerScene>() != null || game.Current<LoseScene>() != null)
            {
                return true;
            }

            if (!IsWaitingForUser(game))
            {
                return false;
            }

            // A carousel card still to be picked has no CardGlow child entity; a glowing one has
            // already been picked.
            var continueButton = Find(e => e.Content == "continue_button");
            var carouselCard = Find(e => e.EntityPath.StartsWith("MiddleCarrouselEntity.CarouselSelectorEntity.") && e.DrawableType == "CardRenderer"
                && Find(g => g.EntityPath == e.EntityPath + ".CardGlow") == null);
            var target = Find(IsTarget);
            // Only the first match in this order is acted on, so the next look sees the screen
            // after that move.
            if (continueButton != null)
            {
                TapAt(game, Center(continueButton));
            }
            else if (carouselCard != null)
            {
                TapAt(game, Tuple.Create(carouselCard.Rectangle.X + 40, carouselCard.Rectangle.Y + 150));
            }
            else if (target != null)
            {
                TapAt(game, Center(target));
            }
            else if (IsBuildStep(game))
            {
                // Worked example: with 2 rooms built the room goes to SlotX(2); from 5 built rooms
                // on it is dropped on slot 0, over a built room, which replaces it as in the
                // second test.
                int built = UserBoss(game).Dungeon.Count(s => s.TopRoom != null);
                DragCard(game, EnabledHandCards(game).First(c => c.Item1 is Room).Item2, SlotX(built < 5 ? built : 0));
                if (!UserBoss(game).Dungeon.Any(s => s.PendingToBeBuilt))
                {
                    TapDone(game); // refused there: the user builds nothing this turn
                }
            }
            else if (Find(IsDoneButton) != null)
            {
                // Nothing else is being asked, so the step is ended with done.
                TapDone(game);
            }

            return false;
        }

        private static bool IsBuildStep(GameInstance game)
        {
            // Once a room is pending this is false, so the next look in PlayUserMoves reaches the
            // done button instead of dragging again.
            return IsWaitingForUser(game) && game.Board.IsPlayerBuildTurn(UserBoss(game)) && !UserBoss(game).Dungeon.Any(s => s.PendingToBeBuilt)
                && EnabledHandCards(game).Any(c => c.Item1 is Room);
        }

        /// <summary>A card or boss highlighted for a pick (yellow border; a selected carousel card glows instead).</summary>
        private static bool IsTarget(ScreenRecordEntry e)
        {
            // Highlighted sprites carry _yellow in their content; glow sprites and slot glows are
            // excluded, so only cards and bosses that can be picked match.
            return e.Content != null && e.Content.Contains("_yellow") && !e.Content.Contains("glow") && !e.EntityPath.EndsWith("SlotGlow");
        }

        private static bool IsDoneButton(ScreenRecordEntry e)
        {
            // Content of this sprite is its atlas image name, which TapDone reads to tell pass
            // from done.
            return e.EntityPath == "DoneButtonEntity" && e.DrawableType == "SpriteAtlasRenderer";
        }

        /// <summary>Taps the done button away from the level up button that it overlaps; passing (nothing built) asks for a second tap.</summary>
        private static void TapDone(GameInstance game)
        {
            game.WaitUntil(() => Find(IsDoneButton) != null, 5);
            var done = Find(IsDoneButton);
            // Pass content starts the loop at 0 and gives two taps; any other content starts it at
            // 1 and gives one. Each tap lands 20 in from the button's top-left corner.
            for (int i = done.Content.StartsWith("pass", StringComparison.Ordinal) ? 0 : 1; i < 2; i++)
            {
                TapAt(game, Tuple.Create(done.Rectangle.X + 20, done.Rectangle.Y + 20));
            }
        }

        private static bool IsWaitingForUser(GameInstance game)
        {
            var scene = game.Current<GamePlayBaseScene>();
            // The user is being asked either when the scene's interaction flag is set or when the
            // user's boss waits for internal player actions; an open modal scene blocks both.
            return scene != null && WaveServices.GetService<DBM.Services.ModalSceneService>().CurrentModalScene == null
                && (scene.IsUserInteractionActive || UserBoss(game).PlayerInteraction.WaitingInternalPlayerActions);
        }

        private static Boss UserBoss(GameInstance game)
        {
            return game.Current<GamePlayBaseScene>().PlayerBoss;
        }

        private static float SlotX(int dungeonIndex)
        {
            // Slots run right to left, starting 344 right of the screen centre, 140 apart: with a
            // virtual width of 1280, slot 0 is at x 984 and slot 2 at 704.
            return (WaveServices.ViewportManager.VirtualWidth / 2f) + 344 - (140 * dungeonIndex);
        }

        private static Tuple<ILogicCard, WaveEngine.Common.Math.Vector2>[] EnabledHandCards(GameInstance game)
        {
            var hand = game.Current<GamePlayBaseScene>().EntityManager.Find<HandEntity>("HandEntity");
            // Disabled cards are left out, so callers see only cards the hand lets the user play.
            return hand.CardManagerComponent.Cards.Where(c => c.Attributes.IsCardEnabled)
                .Select(c => Tuple.Create(c.Attributes.LogicCard, c.Transform2D.Position)).ToArray();
        }

        /// <summary>A finger on the card, up out of the hand, over to the slot, and off.</summary>
        private static void DragCard(GameInstance game, WaveEngine.Common.Math.Vector2 from, float toX)
        {
            // The touch goes down 40 below the card's position, up to y 800 to leave the hand,
            // across to the slot row, and is released there; the last wait lets the drop settle
            // before the caller checks the board.
            game.Run(GameInstance.Touch("down 0", from.X, from.Y + 40), "wait 0.2", GameInstance.Touch("move 0", from.X, 800), "wait 0.2", GameInstance.Touch("move 0", toX, BottomSlotY), "wait 0.3", "up 0", "wait 1");
        }

        private static Tuple<float, float> Center(ScreenRecordEntry entry)
        {
            return Tuple.Create(entry.Rectangle.X + (entry.Rectangle.Width / 2), entry.Rectangle.Y + (entry.Rectangle.Height / 2));
        }

        private static ScreenRecordEntry Find(Func<ScreenRecordEntry, bool> match)
        {
            // Entries at opacity 0.5 or below count as hidden, and of the matches the last one in
            // the frame is returned.
            return ScreenRecord.LastFrame.LastOrDefault(e => e.Opacity > 0.5f && match(e));
        }

        private static void TapAt(GameInstance game, Tuple<float, float> point)
        {
            // Each tap is followed by a 0.5 wait so the next look sees the game's reaction.
            game.Run(GameInstance.Touch("tap", point.Item1, point.Item2), "wait 0.5");
        }
    }
}
