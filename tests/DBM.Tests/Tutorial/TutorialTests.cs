using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DBM.Scenes.GamePlay;
using DBM.Scenes.MainMenu;
using DBM.Scenes.Tutorial;
using DBM.Services.PlayerInteraction;
using DBM.Tests.Online;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using Xunit;

namespace DBM.Tests.Tutorial
{
    /// <summary>
    /// A new player's first SINGLE PLAYER: the tutorial question, then GamePlayTutScene with its lessons over the game
    /// (each passed by tapping on, the discard by picking the cards it points at), the game to its end, back to the menu;
    /// the second SINGLE PLAYER goes straight to the player number choice.
    /// </summary>
    [Collection("Engine")]
    public class TutorialTests
    {
        [Fact]
        public void FirstSinglePlayerPlaysTheTutorialLessonsToTheEndAndAsksOnlyOnce()
        {
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "dbm-tut-" + Guid.NewGuid().ToString("N")));
            var game = new GameInstance();
            try
            {
                game.Tap("SINGLE PLAYER");
                game.WaitFor("DO YOU WANT TO PLAY A TUTORIAL GAME?");
                var ok = ScreenRecord.LastFrame.First(e => e.Content == "bt_apply_effects"); // OK, left of Cancel
                game.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", ok.Rectangle.X + 50, ok.Rectangle.Y + 50), "wait 1.5");
                game.WaitUntil(() => game.Current<GamePlayTutScene>() != null, 30);

                var lessons = new List<Scene>();
                var texts = new HashSet<string>();
                game.Speed = 1000;
                game.WaitUntil(() => Step(game, lessons, texts), 3600);

                Assert.IsType<TutorialIntroScene>(lessons.First());
                Assert.Contains(lessons, l => l is TutorialDiscardTwoCardsScene);
                Assert.Contains(texts, t => t.StartsWith("OH, THERE YOU ARE, FINALLY!"));
                Assert.Contains(texts, t => t.StartsWith("YOU LOSE IF YOU GAIN FIVE WOUNDS:"));
                Assert.Contains(texts, t => t.StartsWith("YOU START WITH SEVEN CARDS."));

                game.Run("key back", "wait 2");
                game.WaitUntil(() => game.Current<MainMenuScene>() != null, 30);
                game.Tap("SINGLE PLAYER");
                game.WaitUntil(() => game.Current<PlayerNumberScene>() != null, 30);
                Assert.Null(game.Find("DO YOU WANT TO PLAY A TUTORIAL GAME?"));
            }
            finally
            {
                game.Device.Close();
            }
        }

        /// <summary>One move of the player; true once the game shows its winner.</summary>
        private static bool Step(GameInstance game, List<Scene> lessons, HashSet<string> texts)
        {
            ScreenContext context = WaveServices.ScreenContextManager.CurrentContext;
            Scene top = context[context.Count - 1];
            if (top is TutorialBaseScene)
            {
                if (!lessons.Contains(top))
                {
                    lessons.Add(top);
                }

                texts.UnionWith(ScreenRecord.LastFrame.Where(e => e.DrawableType == "TextDrawable" && e.Opacity > 0 && !string.IsNullOrEmpty(e.Content)).Select(e => e.Content));
                game.Run("wait 0.5", "tap 720 540");
                return false;
            }

            if (top is RandomBossSelectionScene)
            {
                if (game.Find("bt_apply_effects") != null)
                {
                    game.Tap("bt_apply_effects");
                }

                return false;
            }

            // The discard: the tutorial selector points (hand) at the two cards to pick.
            var pointed = ScreenRecord.LastFrame.Where(e => e.Content == "hand" && e.EntityPath.Contains("CarouselSelectorEntity.")).ToList();
            if (pointed.Count > 0)
            {
                foreach (var hand in pointed)
                {
                    string cardPath = hand.EntityPath.Substring(0, hand.EntityPath.LastIndexOf('.'));
                    var card = ScreenRecord.LastFrame.First(e => e.EntityPath == cardPath && e.DrawableType == "CardRenderer");
                    game.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", card.Rectangle.X + 50, card.Rectangle.Y + (card.Rectangle.Height / 2)), "wait 0.5");
                }

                game.Tap("continue_button");
                return false;
            }

            // The rest of the user's turns: the game's own moves for the human player.
            var gameplay = game.Current<GamePlayTutScene>();
            if (gameplay != null && game.Board.CurrentGamePhase != DBMGameModel.Logic.GameBoard.GamePhases.Setup_a)
            {
                foreach (var human in game.Board.GetPlayerInteractions<HumanPlayerInteraction>())
                {
                    human.AutoPlayMode = true;
                }
            }

            return game.Current<WinnerScene>() != null || game.Current<LoseScene>() != null;
        }
    }
}
