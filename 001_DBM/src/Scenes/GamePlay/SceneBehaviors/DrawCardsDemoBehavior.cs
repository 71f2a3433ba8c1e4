/*
 * Provides keyboard cheats for gameplay. Each Update compares the current keyboard state with last
 * frame's, so most keys fire once per press. Enter raises EnterKeyRelease, while holding Space
 * enables combos that grant cards, add wounds or souls, discard the hand, kill the boss or refresh
 * the dungeons. Keys held together with Space pick the target boss and the treasure type.
 * lastKeyboardState must be saved at the end of every Update for these press checks to work.
 */
using DBM.Common.Components;
using DBM.Common.Entities;
using DBM.Extensions;
using DBM.Scenes.GamePlay.Components;
using DBM.Scenes.GamePlay.Entities;
using DBM.Services;
using DBM.Services.PlayerInteraction;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using System;
using System.Linq;
using WaveEngine.Common.Input;
using WaveEngine.Extensions.ITasks;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;

namespace DBM.Scenes.GamePlay.SceneBehaviors
{
    public class DrawCardsDemoBehavior : SceneBehavior
    {
        private GamePlayBaseScene gameScene;

        private KeyboardState lastKeyboardState;

        private GameBoard gameboard;

        /// <summary>
        /// Raised on the frame Enter goes from released to pressed; the Space cheats are skipped on
        /// that frame.
        /// </summary>
        public EventHandler EnterKeyRelease;

        public DrawCardsDemoBehavior(GameBoard gameboard)
        {
            this.gameboard = gameboard;
        }

        protected override void ResolveDependencies()
        {
            this.gameScene = base.Scene as GamePlayBaseScene;
        }

        protected override void Update(TimeSpan gameTime)
        {
            KeyboardState keyboardState = WaveServices.Input.KeyboardState;
            // Fires only when Enter was released last frame and is pressed now, so holding Enter
            // raises the event once.
            if (this.lastKeyboardState.IsKeyReleased(Keys.Enter) && keyboardState.IsKeyPressed(Keys.Enter))
            {
                if (this.EnterKeyRelease != null)
                {
                    this.EnterKeyRelease(this, EventArgs.Empty);
                }
            }
            else if (keyboardState.IsKeyPressed(Keys.Space))
            {
                // Space is checked as held, not as a fresh press; the keys below need a fresh
                // press each while Space is down.
                bool multiTreasure;
                Boss boss = this.ReadPressedBossId();
                CardInfo.TreasureTypes treasureType = this.ReadPressedTreasuse(out multiTreasure);
                bool isShiftPressed = keyboardState.IsKeyPressed(Keys.RightShift);
                // Card grants pass a count of 4; the key checked in DrawCard decides which kind of
                // card.
                this.DrawCard(boss, 4, treasureType, multiTreasure);
                if (this.lastKeyboardState.IsKeyReleased(Keys.Down) && keyboardState.IsKeyPressed(Keys.Down))
                {
                    boss.PlayerInteraction.KillManually();
                }
                if (this.lastKeyboardState.IsKeyReleased(Keys.F) && keyboardState.IsKeyPressed(Keys.F))
                {
                    this.gameboard.DiscardFromHand(boss, boss.AllCardsInHand.ToList());
                    this.gameScene.CreateRefreshHandTask().Run();
                }
                if (this.lastKeyboardState.IsKeyReleased(Keys.Q) && keyboardState.IsKeyPressed(Keys.Q))
                {
                    // With RightShift held, the count becomes whatever brings the boss up to
                    // GameBoard.WOUNDS_TO_DIE from its current wounds; without it, one wound is
                    // added.
                    int woundsToAdd = 1;
                    if (isShiftPressed)
                    {
                        woundsToAdd = GameBoard.WOUNDS_TO_DIE - boss.WoundsHeroes.Count();
                    }
                    for (int i = 0; i < woundsToAdd; i++)
                    {
                        // OrderBy on a bool puts false before true, so LastOrDefault takes an
                        // Ordinary hero when the deck has one, otherwise the last other hero, or
                        // null for an empty deck.
                        boss.AddWound(
                            this.gameboard.DeckHeroes.OrderBy((Hero h) => h.HeroType == HeroInfo.HeroTypes.Ordinary).LastOrDefault());
                    }
                }
                if (this.lastKeyboardState.IsKeyReleased(Keys.S) && keyboardState.IsKeyPressed(Keys.S))
                {
                    int soulsToAdd = 1;
                    if (isShiftPressed)
                    {
                        // Works like wounds, but counts against GameBoard.SOULS_TO_WIN and the
                        // boss's current souls.
                        soulsToAdd = GameBoard.SOULS_TO_WIN - boss.SoulsHeroes.Count();
                    }
                    for (int j = 0; j < soulsToAdd; j++)
                    {
                        boss.AddSoul(
                            this.gameboard.DeckHeroes.OrderBy((Hero h) => h.HeroType == HeroInfo.HeroTypes.Ordinary).LastOrDefault());
                    }
                }
                if (this.lastKeyboardState.IsKeyReleased(Keys.R) && keyboardState.IsKeyPressed(Keys.R))
                {
                    // The same R press also triggers the room grant in DrawCard, since both checks
                    // run in the same frame.
                    this.gameScene.VisibleTopDungeon.Refresh(this.gameboard).Run();
                    this.gameScene.BottomDungeon.Refresh(this.gameboard).Run();
                }
            }
            this.lastKeyboardState = keyboardState;
        }

        /// <summary>
        /// Numpad 1 to 4 pick Thief, Fighter, Cleric or Mage, checked in that order; with none held
        /// the result is Any. F sets multiTreasure instead of a type, and because F is also the
        /// discard key, one F press with Space does both.
        /// </summary>
        private CardInfo.TreasureTypes ReadPressedTreasuse(out bool multiTreasure)
        {
            multiTreasure = false;
            CardInfo.TreasureTypes treasure = CardInfo.TreasureTypes.Any;
            if (WaveServices.Input.KeyboardState.IsKeyPressed(Keys.NumPad1))
            {
                treasure = CardInfo.TreasureTypes.Thief;
            }
            else if (WaveServices.Input.KeyboardState.IsKeyPressed(Keys.NumPad2))
            {
                treasure = CardInfo.TreasureTypes.Fighter;
            }
            else if (WaveServices.Input.KeyboardState.IsKeyPressed(Keys.NumPad3))
            {
                treasure = CardInfo.TreasureTypes.Cleric;
            }
            else if (WaveServices.Input.KeyboardState.IsKeyPressed(Keys.NumPad4))
            {
                treasure = CardInfo.TreasureTypes.Mage;
            }
            else if (WaveServices.Input.KeyboardState.IsKeyPressed(Keys.F))
            {
                multiTreasure = true;
            }
            return treasure;
        }

        private void DrawCard(Boss player, int count, CardInfo.TreasureTypes treasure, bool multiTreasure)
        {
            // Only the first matching key grants cards, because each branch returns. Hero and D1
            // item grants pass a null boss, and P and L differ only in the last flag.
            KeyboardState keyboardState = WaveServices.Input.KeyboardState;
            if (this.lastKeyboardState.IsKeyReleased(Keys.W) && keyboardState.IsKeyPressed(Keys.W))
            {
                this.gameScene.CheatGetCard(player, typeof(Spell), treasure, count, false, false);
                return;
            }
            if (this.lastKeyboardState.IsKeyReleased(Keys.R) && keyboardState.IsKeyPressed(Keys.R))
            {
                this.gameScene.CheatGetCard(player, typeof(Room), treasure, count, multiTreasure, false);
                return;
            }
            if (this.lastKeyboardState.IsKeyReleased(Keys.Oemtilde) && keyboardState.IsKeyPressed(Keys.Oemtilde))
            {
                this.gameScene.CheatGetCard(player, typeof(Item), treasure, count, false, false);
                return;
            }
            if (this.lastKeyboardState.IsKeyReleased(Keys.P) && keyboardState.IsKeyPressed(Keys.P))
            {
                this.gameScene.CheatGetCard(null, typeof(Hero), treasure, count, multiTreasure, false);
                return;
            }
            if (this.lastKeyboardState.IsKeyReleased(Keys.L) && keyboardState.IsKeyPressed(Keys.L))
            {
                this.gameScene.CheatGetCard(null, typeof(Hero), treasure, count, multiTreasure, true);
                return;
            }
            if (this.lastKeyboardState.IsKeyReleased(Keys.D1) && keyboardState.IsKeyPressed(Keys.D1))
            {
                this.gameScene.CheatGetCard(null, typeof(Item), treasure, count, false, false);
            }
        }

        private Boss ReadPressedBossId()
        {
            // Holding D0 selects the visible top dungeon's boss; otherwise the player's boss is
            // used.
            Boss playerBoss = null;
            if (WaveServices.Input.KeyboardState.IsKeyPressed(Keys.D0))
            {
                playerBoss = this.gameScene.VisibleTopDungeon.Boss;
            }
            else
            {
                playerBoss = this.gameScene.PlayerBoss;
            }
            return playerBoss;
        }
    }
}
