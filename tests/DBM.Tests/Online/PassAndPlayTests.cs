/*
 * Plays a pass-and-play game in this process, with both players as humans on one device. It first
 * checks that multiplayer asks for the full game, then marks the full game bought and opens the
 * multiplayer scene directly. Setup is done by hand: each human discards two cards from the middle
 * carousel, then drags a room card from the hand onto a yellow slot of their own dungeon, after
 * which both humans autoplay. Cards are located by matching board entities to CardRenderer entries
 * in ScreenRecord by entity name. The first human is then removed, and the test checks that the
 * other is shown as the winner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBM.Common.Components;
using DBM.Scenes.GamePlay;
using DBM.Scenes.MainMenu;
using DBM.Services.PlayerInteraction;
using DBMGameModel.Logic;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using Xunit;

namespace DBM.Tests.Online
{
    /// <summary>
    /// Being in the Engine collection keeps xUnit from running this in parallel with other tests of
    /// that collection.
    /// </summary>
    [Collection("Engine")]
    public class PassAndPlayTests
    {
        [Fact]
        public void UnpaidMultiplayerNeedsTheFullGameThenTwoHumansDiscardAndBuildByHandInTurnAndTheHumanWhoWinsIsShown()
        {
            // A fresh storage directory, so the full game starts unbought.
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "dbm-pap-" + Guid.NewGuid().ToString("N")));
            var game = new GameInstance();
            try
            {
                game.Tap("MULTIPLAYER"); // unpaid
                game.WaitFor("FULL GAME NEEDED!");
                game.Run("key back", "wait 3");

                game.MarkFullGameBought();
                WaveServices.ScreenContextManager.Push(new ScreenContext(new MultiplayerScene())); // opened by nothing in the game
                game.Tap("PASS AND PLAY");
                game.Tap("ok_bt");
                game.WaitUntil(() => game.Current<GamePlayPaPScene>() != null, 30);
                var scene = game.Current<GamePlayPaPScene>();
                var board = game.Board;
                var humans = board.GetPlayerInteractions<HumanPlayerInteraction>().Select(human => human.PlayerOwner).ToList();
                Assert.Equal(2, humans.Count);
                Entity hand = scene.EntityManager.Find("HandEntity");
                Entity selector = scene.EntityManager.Find("MiddleCarrouselEntity").FindChild("CarouselSelectorEntity");

                // both humans are asked to discard at once: each picks two cards in turn, over their own hand
                var discarding = new List<Boss>();
                // One round per human; the round's owner is found from the cards offered, not from
                // the loop variable.
                foreach (var unused in humans)
                {
                    Boss owner = null;
                    game.WaitUntil(
                        () =>
                        {
                            var options = Cards(selector);
                            // The owner is the human not yet done discarding who holds all 7
                            // offered cards; it stays null until the carousel shows exactly 7.
                            owner = humans.Except(discarding).FirstOrDefault(human => options.Count == 7 && options.All(human.AllCardsInHand.Contains));
                            return owner != null;
                        },
                        60);
                    // The hand must also show 7 cards, all held by that owner.
                    game.WaitUntil(() => Cards(hand).Count == 7, 30);
                    Assert.True(Cards(hand).All(owner.AllCardsInHand.Contains));
                    game.Run("wait 2"); // the options are laid out
                    foreach (var card in CardEntities(selector).Take(2))
                    {
                        // Picks the first two options, each tapped 40 right and 150 down from the
                        // card's top left.
                        game.Run(At("tap", OnScreen(card), 40, 150), "wait 0.5");
                    }

                    game.Tap("continue_button");
                    discarding.Add(owner);
                }

                // then each builds a room, in turn, dragged from their own hand to a slot of their own dungeon
                var builders = new List<Boss>();
                foreach (var unused in humans)
                {
                    // Waits for the pass timer, a current player who has not built yet, and a
                    // 5-card hand (7 minus the 2 discarded).
                    game.WaitUntil(() => game.Find("pass_button_timer") != null && !builders.Contains(scene.PlayerBoss) && Cards(hand).Count == 5, 60);
                    game.Run("wait 1"); // the hand is in place
                    Boss builder = scene.PlayerBoss;
                    Assert.True(Cards(hand).All(builder.AllCardsInHand.Contains));
                    // The first Room card in the hand that is enabled.
                    Entity room = CardEntities(hand).First(card => card.FindComponent<CardAttributesComponent>().LogicCard is Room && card.FindComponent<CardAttributesComponent>().IsCardEnabled);
                    var onScreen = OnScreen(room);
                    var others = CardEntities(hand).Where(card => card != room).Select(card => OnScreen(card).Rectangle).ToList();
                    // left is the right edge of the nearest card lying further left, or the room's
                    // own left edge when there is none.
                    float left = others.Where(other => other.X < onScreen.Rectangle.X).Select(other => other.X + other.Width).DefaultIfEmpty(onScreen.Rectangle.X).Max();
                    // right is the left edge of the nearest card lying further right, or the
                    // room's own right edge when there is none.
                    float right = others.Where(other => other.X > onScreen.Rectangle.X).Select(other => other.X).DefaultIfEmpty(onScreen.Rectangle.X + onScreen.Rectangle.Width).Min();
                    // Example: room at X 300, left 350, right 450 gives x = 400 - 300 = 100.
                    float x = ((left + right) / 2) - onScreen.Rectangle.X; // where no other card of the hand lies over it
                    // Press 100 below the room's top; subtracting the room's Y makes the moves
                    // land at screen heights 800 and then 600.
                    game.Run(At("down 0", onScreen, x, 100), "wait 0.2", At("move 0", onScreen, x, 800 - onScreen.Rectangle.Y), "wait 0.2", At("move 0", onScreen, x, 600 - onScreen.Rectangle.Y), "wait 0.3"); // up out of the hand (README)
                    // The first glowing yellow slot below screen height 500 is taken as the
                    // builder's own.
                    var slot = ScreenRecord.LastFrame.First(e => e.EntityPath.EndsWith(".SlotGlow", StringComparison.Ordinal) && e.Opacity > 0 && e.Content.Contains("yellow") && e.Rectangle.Y > 500);
                    game.Run(At("move 0", slot, 50, 50), "wait 0.3", "up 0", "wait 1");
                    // The dragged card must now be the top room of one of the builder's dungeon
                    // slots.
                    Assert.Contains(room.FindComponent<CardAttributesComponent>().LogicCard, builder.Dungeon.Select(dungeonSlot => (ILogicCard)dungeonSlot.TopRoom));
                    builders.Add(builder);
                    // Autoplay starts only once the last human has placed a room, before that
                    // human taps done.
                    if (builders.Count == humans.Count)
                    {
                        // from now on both users play the game's own random moves (the built rooms' choices too)
                        board.GetPlayerInteractions<HumanPlayerInteraction>().ToList().ForEach(human => human.AutoPlayMode = true);
                    }

                    // Taps the done button 20 in from its top left.
                    game.Run(At("tap", game.WaitFor("done_button_timer"), 20, 20), "wait 0.5");
                }

                // Waits until the board leaves the Setup_b phase.
                game.WaitUntil(() => board.CurrentGamePhase != GameBoard.GamePhases.Setup_b, 30);
                var firstHuman = board.Players.First(player => player.PlayerType == Boss.PlayerTypes.Human);
                firstHuman.PlayerInteraction.KillManually(); // the first human leaves: the other one wins

                // No turn limit, and up to 3600 seconds of waiting.
                string winner = game.PlayToTheEnd(int.MaxValue, 3600);
                Assert.Equal(humans.Single(human => human != firstHuman), board.Winner);
                Assert.NotNull(game.Current<WinnerScene>()); // both humans are users of this device
                // PlayToTheEnd returns the UIName of the boss that the winner scene holds.
                Assert.Equal(board.Winner.UIName, winner);
                game.Run("wait 2"); // the winner scene comes in
                game.Tap("ok_bt");
                game.WaitUntil(() => game.Current<MainMenuScene>() != null, 30);
            }
            finally
            {
                game.Device.Close();
            }
        }

        private static List<Entity> CardEntities(Entity parent)
        {
            // Only direct children that carry a CardAttributesComponent, in child order.
            return parent.ChildEntities.Where(entity => entity.FindComponent<CardAttributesComponent>() != null).ToList();
        }

        private static List<ILogicCard> Cards(Entity parent)
        {
            return CardEntities(parent).Select(entity => entity.FindComponent<CardAttributesComponent>().LogicCard).ToList();
        }

        private static ScreenRecordEntry OnScreen(Entity card)
        {
            // The last CardRenderer whose path ends with the card's name; Last throws if the card
            // is not drawn.
            return ScreenRecord.LastFrame.Last(entry => entry.DrawableType == "CardRenderer" && entry.EntityPath.EndsWith("." + card.Name, StringComparison.Ordinal));
        }

        /// <summary>A touch command at a point of what the screen shows (from its top left corner).</summary>
        private static string At(string command, ScreenRecordEntry entry, float x, float y)
        {
            // Offsets are added to the entry's top left to give screen coordinates.
            return GameInstance.Touch(command, entry.Rectangle.X + x, entry.Rectangle.Y + y);
        }
    }
}
