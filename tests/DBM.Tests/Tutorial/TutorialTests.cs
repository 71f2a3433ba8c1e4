/*
 * Plays the first single player tutorial end to end by polling the screen: Step is called again
 * and again, records each tutorial lesson's visible text, and answers what is on screen with taps
 * and drags placed from ScreenRecord.LastFrame entries and from the game's entities and GameBoard,
 * read by reflection. After the first turn the user's moves are handed to auto play until a winner
 * or lose scene appears. The main test then checks the recorded lessons by scene name and text
 * fragment, and that a second SINGLE PLAYER skips the tutorial question.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using DBM.Scenes.GamePlay;
using DBM.Scenes.GamePlay.Entities;
using DBM.Scenes.GamePlay.UITargetResolution;
using DBM.Scenes.MainMenu;
using DBM.Scenes.Tutorial;
using DBM.Services.PlayerInteraction;
using DBM.Tests.Online;
using DBMGameModel.Logic;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using Xunit;

namespace DBM.Tests.Tutorial
{
    /// <summary>
    /// A new player's first SINGLE PLAYER: the tutorial question, then GamePlayTutScene with its lessons over the game,
    /// each passed by the move it teaches (the discard of the pointed cards, the forced rooms dragged to their slots,
    /// done, the room ability from its description, the spell dragged to the hero), the game to its end, back to the
    /// menu; the second SINGLE PLAYER goes straight to the player number choice.
    /// </summary>
    [Collection("Engine")]
    public class TutorialTests
    {
        /// <summary>
        /// Lesson lines in the form "SceneType: text | text"; a line equal to the previous one is
        /// not added again.
        /// </summary>
        private readonly List<string> lessons = new List<string>();
        /// <summary>
        /// Started with the test object; Step fails once 20 minutes have passed.
        /// </summary>
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private GameInstance game;
        /// <summary>
        /// Set after the first tap on done during Setup_b, so that tap happens only once.
        /// </summary>
        private bool triedLockedDone;

        [Fact]
        public void FirstSinglePlayerPlaysTheTutorialLessonsToTheEndAndAsksOnlyOnce()
        {
            // A fresh storage directory makes this the first single player game, so the tutorial
            // question appears.
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "dbm-tut-" + Guid.NewGuid().ToString("N")));
            this.game = new GameInstance();
            try
            {
                this.game.Tap("SINGLE PLAYER");
                this.game.WaitFor("DO YOU WANT TO PLAY A TUTORIAL GAME?");
                this.TapAt(ScreenRecord.LastFrame.First(e => e.Content == "bt_apply_effects")); // OK, left of Cancel
                this.game.WaitUntil(() => Find<GamePlayTutScene>() != null, 30);
                // A high speed lets the whole tutorial game finish within the WaitUntil limit.
                this.game.Speed = 1000;
                this.game.WaitUntil(this.Step, 3600);

                string all = string.Join("\n", this.lessons);
                // Each entry is split on its first ": " into scene type and text fragment;
                // "TutorialLevelUpScene: " gives an empty fragment, so for it only the scene's
                // appearance is checked.
                foreach (string[] lesson in new[] { "TutorialIntroScene: OH, THERE YOU ARE", "TutorialIntroScene: YOU LOSE IF YOU GAIN FIVE WOUNDS", "TutorialDiscardTwoCardsScene: YOU START WITH SEVEN CARDS",
                                                  "TutorialDragCardScene: THEN IT'S TIME FOR THE MEAT", "TutorialDoneButtonScene: WHEN THE \"PASS TURN\"", "TutorialDragCardScene: NOW YOU CAN BUILD AN EXTRA ROOM",
                                                  "TutorialFirstDrawedCardScene: \nAT THE BEGINNING", "TutorialBaitScene: THE HEROES SHOW UP", "TutorialDragCardScene: YOU HAVE REACHED THE BUILD PHASE",
                                                  "TutorialAdventureScene: NOW THE ADVENTURE PHASE BEGINS", "TutorialAdventureScene: TAP THE ROOM DESCRIPTION", "TutorialDragCardScene: \nLOOKS LIKE SOMEONE HAS VISIT",
                                                  "TutorialAdventureScene: HAHA! LOOK WHAT YOU DID!", "TutorialLevelUpScene: " }.Select(l => l.Split(new[] { ": " }, 2, StringSplitOptions.None)))
                {
                    // the lesson's scene showing its text (the game's texts drawn under it come first)
                    Assert.True(this.lessons.Any(l => l.StartsWith(lesson[0] + ": ") && l.Contains(lesson[1])), string.Join(": ", lesson) + " not seen in:\n" + all);
                }

                // Back leaves the finished game for the main menu, where SINGLE PLAYER is tapped a
                // second time.
                this.game.Run("key back", "wait 2");
                this.game.WaitUntil(() => this.game.Current<MainMenuScene>() != null, 30);
                this.game.Tap("SINGLE PLAYER");
                this.game.WaitUntil(() => this.game.Current<PlayerNumberScene>() != null, 30);
                Assert.Null(this.game.Find("DO YOU WANT TO PLAY A TUTORIAL GAME?"));
            }
            finally
            {
                this.game.Device.Close();
            }
        }

        /// <summary>The scene of that type in any open screen context (the lessons are pushed over the game's).</summary>
        private static T Find<T>() where T : Scene
        {
            // contexts is a private field of the manager, read by reflection; the last context
            // holding the scene is returned, the one pushed latest.
            var contexts = (List<ScreenContext>)GameInstance.Field(WaveServices.ScreenContextManager, "contexts");
            return contexts.Select(c => c.FindScene<T>()).LastOrDefault(s => s != null);
        }

        private static ScreenRecordEntry Seen(Func<ScreenRecordEntry, bool> match)
        {
            // The last matching entry of the frame, taking only entries more than half opaque with
            // content, so hidden or fading elements are never tapped; match can read Content
            // without a null check.
            return ScreenRecord.LastFrame.LastOrDefault(e => e.Opacity > 0.5f && e.Content != null && match(e));
        }

        /// <summary>One look at the screen and the user's answer; true once the game shows its winner.</summary>
        private bool Step()
        {
            // Fails with the lessons seen so far, so a stuck tutorial shows where it stopped.
            Assert.True(this.clock.Elapsed < TimeSpan.FromMinutes(20), "the tutorial game took too long; lessons seen:\n" + string.Join("\n", this.lessons));
            ScreenContext context = WaveServices.ScreenContextManager.CurrentContext;
            Scene top = context[context.Count - 1];
            if (top is TutorialBaseScene)
            {
                // Only visible text drawables with content, under paths starting with "entity", go
                // into the line, joined by " | ".
                string lesson = top.GetType().Name + ": " + string.Join(" | ", ScreenRecord.LastFrame.Where(e => e.DrawableType == "TextDrawable" && e.Opacity > 0 && e.EntityPath.StartsWith("entity") && !string.IsNullOrEmpty(e.Content)).Select(e => e.Content));
                if (lesson != this.lessons.LastOrDefault())
                {
                    this.lessons.Add(lesson);
                }

                // Tapping the middle of the screen advances the lesson; the step ends here so the
                // next call sees what follows.
                this.game.Run("wait 0.5", "tap 720 540");
                return false;
            }

            if (this.game.Current<WinnerScene>() != null || this.game.Current<LoseScene>() != null)
            {
                return true;
            }

            var gameplay = Find<GamePlayTutScene>();
            // With any other scene on top, or the gameplay scene not yet found, only the boss
            // selection is answered, with its play button; other overlays are waited out.
            if (top is RandomBossSelectionScene || gameplay == null || top != gameplay)
            {
                var play = Seen(e => e.Content == "bt_apply_effects");
                if (top is RandomBossSelectionScene && play != null)
                {
                    this.TapAt(play);
                }

                return false;
            }

            // The board and later the target resolver are private fields of the gameplay scene,
            // read by reflection.
            var board = (GameBoard)GameInstance.Field(gameplay, "gameboard");
            var user = gameplay.PlayerBoss;
            var hand = gameplay.EntityManager.Find<HandEntity>("HandEntity");
            var selector = ScreenRecord.LastFrame.Where(e => e.EntityPath.StartsWith("MiddleCarrouselEntity.CarouselSelectorEntity.") && e.DrawableType == "CardRenderer").ToList();
            if (selector.Any())
            {
                // The carousel: continue once it shows, else the cards the tutorial points at (the discard), else the first
                var next = Seen(e => e.Content == "continue_button");
                if (next != null)
                {
                    this.TapAt(next);
                    return false;
                }

                // Each visible "hand" pointer sits one path level under the card it points at, so
                // cutting its last path segment gives that card's path.
                var pointed = ScreenRecord.LastFrame.Where(e => e.Content == "hand" && e.Opacity > 0.5f && e.EntityPath.StartsWith("MiddleCarrouselEntity.CarouselSelectorEntity.")).Select(h => h.EntityPath.Substring(0, h.EntityPath.LastIndexOf('.'))).ToList();
                var pick = selector.Where(c => pointed.Contains(c.EntityPath)).ToList();
                foreach (var card in pick.Any() ? pick : selector.Take(1).ToList())
                {
                    // Each card is tapped 40 to the right of and 150 below its rectangle's
                    // top-left corner.
                    this.game.Run(F("tap {0} {1}", card.Rectangle.X + 40, card.Rectangle.Y + 150), "wait 0.5");
                }

                this.game.Run("wait 1");
                return false;
            }

            // NumberOfTurns above zero means the first turn, and with it the lessons, is over.
            if (board.NumberOfTurns > 0)
            {
                // The lessons are over: the rest of the game by the game's own moves for the user
                ((HumanPlayerInteraction)user.PlayerInteraction).AutoPlayMode = true;
                return false;
            }

            // While targets wait to be chosen, the last visible entry whose content contains
            // "yellow" is tapped; without one the step just waits.
            if (((TargetResolverManager)GameInstance.Field(gameplay, "targetResolverManager")).HasUnresolvedTargets)
            {
                var target = Seen(e => e.Content.Contains("yellow"));
                if (target != null)
                {
                    this.TapAt(target);
                }

                return false;
            }

            // The room ability (pages 15 and 24): the room, then its description on the zoom
            var border = Seen(e => e.EntityPath.StartsWith("CardDetailZoom.") && e.EntityPath.EndsWith("CardAbilityBorder"));
            string last = this.lessons.LastOrDefault() ?? string.Empty;
            if (border != null)
            {
                this.TapAt(border);
                return false;
            }

            // Without a zoom open, the room in bottom dungeon slot 2 is tapped to open it, but
            // only while the last lesson asks to hit the room and a hero is active.
            if (last.Contains("HIT THIS ROOM") && Seen(e => e.EntityPath.StartsWith("CardDetailZoom.")) == null && board.ActiveHero != null && gameplay.BottomDungeon.Slots[2].TopRoom != null)
            {
                Vector2 room = gameplay.BottomDungeon.Slots[2].TopRoom.Transform2D.Position;
                this.game.Run(F("tap {0} {1}", room.X, room.Y), "wait 1");
                return false;
            }

            // The card the lesson asks to drag: a spell to the hero (page 27), the rooms to the next free slot
            var forced = hand.CardExtractBehavior.ForcedToExtractCard;
            var forcedCard = hand.CardManagerComponent.Cards.FirstOrDefault(c => c.Attributes.LogicCard == forced);
            var hero = gameplay.VisibleTopDungeon.TopHeroEntity;
            // The spell drag needs the forced card in hand, a hero shown on top of the dungeon and
            // the lesson asking for it.
            if (forced is Spell && forcedCard != null && hero != null && last.Contains("DRAG THIS SPELL"))
            {
                this.Drag(forcedCard.Transform2D.Position, hero.Transform2D.Position);
                return false;
            }

            if (board.IsPlayerBuildTurn(user))
            {
                // Only once, in Setup_b, with the user's input active.
                if (board.CurrentGamePhase == GameBoard.GamePhases.Setup_b && !this.triedLockedDone && gameplay.IsUserInteractionActive)
                {
                    this.triedLockedDone = true;
                    this.game.Run("tap 1290 990", "wait 1"); // done while a room must be built: the drag lesson
                }
                else if (forcedCard != null && !user.Dungeon.Any(s => s.PendingToBeBuilt))
                {
                    // The drop point moves 140 left for each slot with a room: x is 1064 with
                    // none, 924 with one, 784 with two, always at y 723.
                    this.Drag(forcedCard.Transform2D.Position, new Vector2(720 + 344 - (140 * user.Dungeon.Count(s => s.TopRoom != null)), 723));
                }
                else if (user.Dungeon.Any(s => s.PendingToBeBuilt))
                {
                    // A room waiting to be built is completed by tapping done.
                    this.game.Run("tap 1290 990", "wait 1");
                }
            }

            return false;
        }

        private static string F(string format, params object[] args)
        {
            // Invariant culture writes the decimal coordinates from Vector2 with a point, so the
            // commands read the same whatever the machine's locale.
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private void TapAt(ScreenRecordEntry entry)
        {
            // Taps the centre of the entry's rectangle.
            this.game.Run(F("tap {0} {1}", entry.Rectangle.X + (entry.Rectangle.Width / 2), entry.Rectangle.Y + (entry.Rectangle.Height / 2)), "wait 1");
        }

        private void Drag(Vector2 from, Vector2 to)
        {
            // Presses 40 below the start point, moves at the same x to y 800, then on to the
            // target before lifting, with short waits between the moves.
            this.game.Run(F("down 0 {0} {1}", from.X, from.Y + 40), "wait 0.2", F("move 0 {0} 800", from.X), "wait 0.2", F("move 0 {0} {1}", to.X, to.Y), "wait 0.3", "up 0", "wait 1");
        }
    }
}
