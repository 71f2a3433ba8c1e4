using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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
        private const float BottomSlotY = 723;

        [Fact]
        public void AGameFromTheMainMenuEndsInTheWinnerOrLoseSceneWithTheStatsSaved()
        {
            var game = Start();
            try
            {
                int winsBefore = WaveEngine.Components.Catalog.GetItem<GameStats>().SPWins;
                game.Tap("SINGLE PLAYER");
                TapAt(game, WaitFor(game, e => e.Content.Contains("Cancel"))); // no tutorial
                game.Tap("ok_bt");
                game.Tap("ok_bt");
                game.WaitUntil(() => game.Current<GamePlaySPScene>() != null, 30);
                var board = game.Board;
                Assert.Equal(2, board.Players.Count);
                Assert.Contains(board.Players, p => p.PlayerType == Boss.PlayerTypes.AI && p.CardNumber == "BMA003"); // trial
                game.Speed = 1000;
                game.WaitUntil(() => PlayUserMoves(game), 3600);
                bool won = game.Current<WinnerScene>() != null;
                Assert.True(won || game.Current<LoseScene>() != null);
                Assert.Equal(winsBefore + (won ? 1 : 0), WaveServices.Storage.Read<GameStats>().SPWins);

                game.Run("key back", "wait 2");
                game.WaitUntil(() => game.Current<DBM.Scenes.MainMenu.MainMenuScene>() != null, 30);
            }
            finally
            {
                game.Device.Close();
            }
        }

        [Fact]
        public void ARoomDroppedOnASlotItMayNotTakeGoesBackToTheHandAndTheDoneButtonEndsTheBuildStep()
        {
            var game = StartGame();
            try
            {
                game.WaitUntil(() => (game.Board.CurrentGamePhase == GameBoard.GamePhases.Setup_b && IsWaitingForUser(game)) || PlayUserMoves(game), 600);
                var user = UserBoss(game);
                var room = EnabledHandCards(game).First(c => c.Item1 is Room);

                // The first room may only go to the first slot: the third one refuses it
                DragCard(game, room.Item2, SlotX(2));
                Assert.All(user.Dungeon, slot => Assert.Null(slot.TopRoom));
                Assert.Contains(room.Item1 as Room, user.RoomsInHand);

                DragCard(game, EnabledHandCards(game).First(c => c.Item1 == room.Item1).Item2, SlotX(0));
                Assert.Same(room.Item1, user.Dungeon.First().TopRoom);

                game.Tap("done_button_timer");
                game.WaitUntil(() => game.Board.CurrentGamePhase != GameBoard.GamePhases.Setup_b, 30);
            }
            finally
            {
                game.Device.Close();
            }
        }

        private static GameInstance Start()
        {
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "dbm-sp-" + Guid.NewGuid().ToString("N")));
            return new GameInstance();
        }

        private static GameInstance StartGame()
        {
            var game = Start();
            WaveServices.ScreenContextManager.To(new ScreenContext("GamePlayScene", new GamePlaySPScene(2, new GameDecks[0], null, 7)));
            game.WaitUntil(() => game.Current<GamePlaySPScene>() != null, 30);
            game.Speed = 1000;
            return game;
        }

        /// <summary>One look at the screen: the user answers what the game asks. True once the game has ended.</summary>
        private static bool PlayUserMoves(GameInstance game)
        {
            if (game.Current<WinnerScene>() != null || game.Current<LoseScene>() != null)
            {
                return true;
            }

            var boss = Find(e => e.Content.Contains("BOSS MONSTER!"));
            if (boss != null)
            {
                TapAt(game, boss);
                return false;
            }

            var scene = game.Current<GamePlayBaseScene>();
            if (scene == null || !IsWaitingForUser(game))
            {
                return false;
            }

            var selector = ScreenRecord.LastFrame.Where(e => e.EntityPath.StartsWith("MiddleCarrouselEntity.CarouselSelectorEntity.") && e.DrawableType == "CardRenderer").ToList();
            var manager = (TargetResolverManager)Field(scene, "targetResolverManager");
            if (selector.Any())
            {
                foreach (var card in selector.Take(2))
                {
                    game.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", card.Rectangle.X + 40, card.Rectangle.Y + 150), "wait 0.5");
                }

                TapAt(game, WaitFor(game, e => e.EntityPath.EndsWith("ContinueCarouselButton")));
            }
            else if (manager.HasUnresolvedTargets)
            {
                var target = ScreenRecord.LastFrame.LastOrDefault(e => e.Content.Contains("yellow") && e.Opacity > 0.5f);
                if (target != null)
                {
                    TapAt(game, target);
                }
            }
            else if (game.Board.IsPlayerBuildTurn(UserBoss(game)))
            {
                var room = EnabledHandCards(game).FirstOrDefault(c => c.Item1 is Room);
                int built = UserBoss(game).Dungeon.Count(s => s.TopRoom != null);
                if (room != null && !UserBoss(game).Dungeon.Any(s => s.PendingToBeBuilt))
                {
                    DragCard(game, room.Item2, SlotX(built < 5 ? built : 0));
                }

                var done = Find(e => e.EntityPath == "DoneButtonEntity" && e.Content.Contains("button"));
                if (done != null)
                {
                    TapAt(game, done);
                    TapAt(game, done);
                }
            }

            return false;
        }

        private static bool IsWaitingForUser(GameInstance game)
        {
            var scene = game.Current<GamePlayBaseScene>();
            return scene != null && WaveServices.GetService<DBM.Services.ModalSceneService>().CurrentModalScene == null
                && (scene.IsUserInteractionActive || UserBoss(game).PlayerInteraction.WaitingInternalPlayerActions);
        }

        private static Boss UserBoss(GameInstance game)
        {
            return game.Current<GamePlayBaseScene>().PlayerBoss;
        }

        private static float SlotX(int dungeonIndex)
        {
            return (WaveServices.ViewportManager.VirtualWidth / 2f) + 344 - (140 * dungeonIndex);
        }

        private static Tuple<ILogicCard, WaveEngine.Common.Math.Vector2>[] EnabledHandCards(GameInstance game)
        {
            var hand = game.Current<GamePlayBaseScene>().EntityManager.Find<HandEntity>("HandEntity");
            return hand.CardManagerComponent.Cards.Where(c => c.Attributes.IsCardEnabled)
                .Select(c => Tuple.Create(c.Attributes.LogicCard, c.Transform2D.Position)).ToArray();
        }

        private static void DragCard(GameInstance game, WaveEngine.Common.Math.Vector2 from, float toX)
        {
            game.Run(
                string.Format(CultureInfo.InvariantCulture, "down 0 {0} {1}", from.X, from.Y + 40),
                "wait 0.2",
                string.Format(CultureInfo.InvariantCulture, "move 0 {0} 800", from.X),
                "wait 0.2",
                string.Format(CultureInfo.InvariantCulture, "move 0 {0} {1}", toX, BottomSlotY),
                "wait 0.3",
                "up 0",
                "wait 1");
        }

        private static ScreenRecordEntry Find(Func<ScreenRecordEntry, bool> match)
        {
            return ScreenRecord.LastFrame.LastOrDefault(e => e.Opacity > 0.5f && match(e));
        }

        private static ScreenRecordEntry WaitFor(GameInstance game, Func<ScreenRecordEntry, bool> match)
        {
            game.WaitUntil(() => Find(match) != null, 30);
            return Find(match);
        }

        private static void TapAt(GameInstance game, ScreenRecordEntry entry)
        {
            game.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", entry.Rectangle.X + (entry.Rectangle.Width / 2), entry.Rectangle.Y + (entry.Rectangle.Height / 2)), "wait 1");
        }

        private static object Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return field.GetValue(owner);
                }
            }

            return null;
        }
    }
}
