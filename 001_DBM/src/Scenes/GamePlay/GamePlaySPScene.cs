/*
 * Runs a single-player game on the shared gameplay base scene. It picks the user's boss, hands the
 * players, the bosses and the card pool to the gameboard, and builds the task chains that the base
 * scene runs at start, at the end of setup and for each step. Start-up shows up to two tutorial
 * modals in turn, and the chain waits until no modal is open before it goes on. A handler
 * registered in the constructor resumes this scene when the power-up tutorial is deactivated, and
 * Dispose removes it. A win raises the stored single-player win count before the base handling
 * runs.
 */
namespace DBM.Scenes.GamePlay
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DBM.Common;
    using DBM.Extensions;
    using DBM.Factories;
    using DBM.Scenes.MainMenu;
    using DBM.Services;
    using DBM.Services.AppPurchase;
    using DBM.Services.Log;
    using DBMGameModel;
    using DBMGameModel.Info;
    using DBMGameModel.Logic;
    using DBMGameProject.Storage;
    using WaveEngine.Components;
    using WaveEngine.Extensions.Behaviors;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Services;

    public class GamePlaySPScene : GamePlayBaseScene
    {
        /// <summary>
        /// Boss chosen by the user, or null to let InitializeGameboard draw one at random.
        /// </summary>
        private BossInfo forceBoss;

        public GamePlaySPScene(int numberOfPlayers, IEnumerable<GameDecks> expansions, BossInfo userSelectedBoss = null, int? predefinedRandomSeed = null)
            : base(numberOfPlayers, expansions, predefinedRandomSeed)
        {
            this.forceBoss = userSelectedBoss;

            // Subscribed here and removed in Dispose; without the removal the event would keep a
            // reference to a disposed scene.
            WaveServices.ScreenContextManager.OnDesactivatingScene += this.ScreenContextManager_OnDesactivatingScene;
        }

        protected override void InitializeGameboard()
        {
            // Only used for the log line, where "NONE" marks that no boss was forced.
            var bossName = this.forceBoss != null ? this.forceBoss.Name : "NONE";
            LogService.Instance.LogInfo(LogCategory.UI, string.Format("Single player game. {0} players. Random Seed: {1}. ForceBoss: {2}", this.numberOfPlayers, RandomProvider.Seed, bossName));

            var userAppPurchaseService = WaveServices.GetService<AppPurchaseService>();
            bool isFullGameEnabled = userAppPurchaseService.LocalMarket.IsFullGameUnlocked;
            var allInfoCards = WaveServices.GetService<CardInfoService>().GetCardInfoFromDeck(this.cardDecks);

            // Boss choice has three cases. A forced boss wins outright. Trial mode draws one of
            // three fixed boss cards and trims the pool. The full game draws any boss in the
            // selected decks. Take(1) leaves the list empty if no boss card is found.
            if (this.forceBoss != null)
            {
                this.userSelectedBosses = new List<BossInfo> { this.forceBoss };
            }
            else if (!isFullGameEnabled)
            {
                // In trial mode only a few bosses can be chosen
                var trialModeBosses = allInfoCards.Where(info => info is BossInfo)
                                                    .Where(boss => boss.CardNumber == "BMA001" || boss.CardNumber == "BMA005" || boss.CardNumber == "BMA007");
                this.userSelectedBosses = RandomProvider.Shuffle(trialModeBosses, true).Take(1).Cast<BossInfo>().ToList();

                // In trial mode every boss card except BMA003 is dropped from the pool given to
                // the gameboard, while all non-boss cards stay; the boss pick above was already
                // materialized by ToList, so this filter does not change it.
                allInfoCards = allInfoCards.Where(
                    info =>
                    {
                        if (info is BossInfo)
                        {
                            return info.CardNumber == "BMA003";
                        }

                        return true;
                    });
            }
            else
            {
                this.userSelectedBosses = RandomProvider.Shuffle(allInfoCards.Where(info => info is BossInfo), true).Take(1).Cast<BossInfo>().ToList();
            }

            RandomProvider.Seed = RandomProvider.Seed;
            // Receives the player count, the single chosen boss and the card pool, which is
            // trimmed in trial mode.
            this.gameboard.InititalizeGameBoard(
                    this.numberOfPlayers,
                    this.userSelectedBosses,
                    allInfoCards);
        }

        protected override ITask CreateInitialiceStartTask()
        {
            // The first action runs at once, and the following wait blocks the chain while the
            // power-up tutorial is open, so the two tutorials never show at the same time.
            return TaskFactory.CreateActionTask(this, () =>
            {
                if (this.MustShowTPUTutorial())
                {
                    this.modalSceneService.ShowModalScene(new PowerUpTutorialScene());
                }
            })
                              .AndWaitConditionActively(() => this.modalSceneService.CurrentModalScene == null)
                              .ContinueWith(() =>
                              {
                                  if (MustShowTHKTutorial())
                                  {
                                      this.modalSceneService.ShowModalScene(new ToolsHeroKindTutorialScene());
                                  }
                              })
                              .AndWaitConditionActively(() => this.modalSceneService.CurrentModalScene == null);
        }

        protected override ITask CreateInitialiceEndTask()
        {
            // The GUI is refreshed and input enabled before the fade-in, and the first game step
            // runs only after the fade finishes.
            return TaskFactory.CreateActionTask(this, () =>
            {
                this.RefreshGUI(this.gameboard.Players);
                this.IsUserInteractionActive = true;
            })
                              .ContinueWith(this.VisibleTopDungeon.FadeBehavior.CreateFadeInTask())
                              .ContinueWith(() => this.DoNextStepAndRefresh());
        }

        protected override ITask CreateNextStepTask()
        {
            return TaskFactory.CreateActionTask(this, () =>
            {
                // Wraps a single gameboard step in a task so it can be chained with other tasks.
                gameboard.NextStep();
            });
        }

        protected override void OnUserPlayerVictory()
        {
                // The win count is saved to disk before the base victory handling runs.
                var gameStats = Catalog.GetItem<GameStats>();
                gameStats.SPWins = gameStats.SPWins + 1;
                gameStats.SaveToDisk();

            base.OnUserPlayerVictory();
        }

        private bool MustShowTPUTutorial()
        {
            var gameStats = Catalog.GetItem<GameStats>();
            // True when the power-up deck is in play and the stored stats say its tutorial has not
            // been shown; this method does not set that flag.
            return this.cardDecks.Contains(GameDecks.PowerUp) && !gameStats.TPUTutorialShown;
        }

        private bool MustShowTHKTutorial()
        {
            var gameStats = Catalog.GetItem<GameStats>();
            return this.cardDecks.Contains(GameDecks.ToolsHeroKind) && !gameStats.THKTutorialShown;
        }

        /// <summary>
        /// Fires for every scene that is deactivated, but only the power-up tutorial triggers a
        /// resume of this scene.
        /// </summary>
        private void ScreenContextManager_OnDesactivatingScene(Scene scene)
        {
            if (scene is PowerUpTutorialScene)
            {
                this.Resume();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            WaveServices.ScreenContextManager.OnDesactivatingScene -= this.ScreenContextManager_OnDesactivatingScene;
        }
    }
}
