/*
 * Boots the game: Initialize registers the engine services the game uses, sets a uniformly
 * stretched 1440x1080 viewport, builds the purchase service and then shows the loading scene.
 * InitializePurchase starts with LoadStorageGameData, which reads or creates the saved
 * GameSettings and GameStats and registers both in the component catalog. The startup scene
 * depends on that order, because a timer 0.1 seconds after navigation fetches GameSettings from
 * the catalog and applies it. OnlineSuspend is how the host activity pauses or resumes the
 * registered OnlineService.
 */
using System;
using System.Linq;
using WaveEngine.Common;
using WaveEngine.Framework;
using WaveEngine.Framework.Services;
using WaveEngine.Common.Input;
using WaveEngine.Common.Math;

using DBM.Scenes.MainMenu;
using DBMGameProject.Storage;
using DBM.Services;
using DBM.Services.Online;
using DBM.Interfaces;
using WaveEngine.Framework.Managers;
using DBM.Services.Log;
using DBM.Services.StopWatchService;
using DBM.Storage;
using DBM.Services.AppPurchase;

namespace DBM
{
    public class Game : WaveEngine.Framework.Game
    {
        #region Properties

        // Variables fundamentales
        public static readonly string XAMARIN_INSIGHTS_KEY = "YOUR_XAMARIN_INSIGHTS_KEY";
        public static readonly int MAX_SCREEN_WIDTH = 1920;
        public static readonly int MAX_SCREEN_HEIGHT = 1080;
        /// <summary>
        /// Virtual resolution handed to the viewport manager; with Uniform stretch this 4:3 area is
        /// scaled to fit the screen while keeping its aspect ratio.
        /// </summary>
        public static readonly float VIEWPORT_WIDTH = 1440;
        public static readonly float VIEWPORT_HEIGHT = 1080;
        /// <summary>
        /// CURRENT_VERSION and LAST_TUTORIAL_VERSION are both passed to
        /// GameStats.CheckForcePlayTutorial while the stats load.
        /// </summary>
        public static readonly string CURRENT_VERSION = "2.4.12";
        public static readonly string CURRENT_PHOTON_VERSION = "2.4.12";
        public static readonly string LAST_TUTORIAL_VERSION = "2.2.4";

        /// <summary>
        /// If this is non-null when InitializePurchase runs, it becomes the purchase backend and
        /// the engine's registered InAppPurchase service is unregistered; otherwise it is filled
        /// from WaveServices.
        /// </summary>
        public WaveEngine.Framework.Services.InAppPurchase InAppPurchase;
        public ILocalStorage LocalStorageService;
        #endregion

        /// <summary>
        /// Initialize the game and register the default services.
        /// This method is invoked just once when the game application has started.
        /// </summary>
        /// <param name="application">Game host.</param>
        public override void Initialize(IApplication application)
        {
            base.Initialize(application);

            // register services
            WaveServices.TouchPanel.MaxTouchPoints = 1; // Mobile
            // Each registered instance can later be fetched with WaveServices.GetService<T>(),
            // which is how OnlineSuspend reaches OnlineService.
            WaveServices.RegisterService(new CardInfoService());
            WaveServices.RegisterService(new CardAssetService());
            WaveServices.RegisterService(new OnlineService());
            WaveServices.RegisterService(new ModalSceneService());
            WaveServices.RegisterService(new AudioService());
            WaveServices.RegisterService(new CommonStopWatchService());
            WaveServices.RegisterService(new InternetAccessChecker());

            // CustomService - Register alternative service depending on implementation provided.
            if (WaveServices.GetService<CustomService>() == null)
            {
                WaveServices.RegisterService(new CustomService()); // fill with your own CustomService-derived implementation on each platform if needed.
            }

            // Activate the viewport using the default resolution
            WaveServices.ViewportManager.Activate(
                Game.VIEWPORT_WIDTH,
                Game.VIEWPORT_HEIGHT,
                WaveEngine.Framework.Services.ViewportManager.StretchMode.Uniform,
                true
            );

            // Runs before navigation because it also puts GameSettings and GameStats into the
            // catalog, which the startup timer reads.
            this.InitializePurchase();

            // Navigate to the first scene
            this.GoToStartupScene();
        }

        private void GoToStartupScene()
        {
            var startupContext = new ScreenContext(new LoadingScene());
            WaveServices.ScreenContextManager.To(startupContext, true);

            // Settings are applied 0.1 s after the switch to the loading scene, using the
            // GameSettings instance registered in the catalog by LoadStorageGameData.
            WaveServices.TimerFactory.CreateTimer(TimeSpan.FromSeconds(0.1f), () => 
                {
                    WaveEngine.Components.Catalog
                              .GetItem<GameSettings>().ApplySettings();
                }, false, null);
        }        

        private void InitializePurchase()
        {
            //Check the first time local storage file, and create it with defaults values
            //First the new game first time flags set up.
            this.LoadStorageGameData();

            // Falls back to DefaultLocalStorage when nothing set LocalStorageService; purchases
            // are loaded before the LocalMarket that wraps this storage is built.
            if (this.LocalStorageService == null)
            {
                //Use the default local file storage
                this.LocalStorageService = new DefaultLocalStorage();
            }
            this.LocalStorageService.LoadPurchases();

            if (this.InAppPurchase != null)
            {
                WaveServices.UnregisterService<WaveEngine.Framework.Services.InAppPurchase>();
            }
            else 
            {
                this.InAppPurchase = WaveServices.InAppPurchase;
            }
            
            // DBMPurchaser wraps the InAppPurchase backend and LocalMarket wraps local storage;
            // AppPurchaseService combines both with the backend and is registered for lookup
            // through WaveServices.
            IDBMPurchaser dbmPurchaser = new DBMPurchaser(this.InAppPurchase);
            LocalMarket localMarket = new LocalMarket(this.LocalStorageService);

            WaveServices.RegisterService<Services.AppPurchase.AppPurchaseService>(
                new Services.AppPurchase.AppPurchaseService(this.InAppPurchase, localMarket, dbmPurchaser));
        }

        /// <summary>
        /// Process the <see cref="OnlineSuspend"/> state transition.
        /// Event received from Activity.
        /// </summary>
        public void OnlineSuspend(bool isSuspended)
        {
            WaveServices.GetService<OnlineService>().IsSuspended = isSuspended;
        }

        private void LoadStorageGameData()
        {
            //Fill the Game Settings
            var gameSettings = new GameSettings();
            // Existing settings are read back; on first run the defaults are saved so later
            // launches find stored settings.
            if (WaveServices.Storage.Exists<GameSettings>())
            {
                gameSettings = StorageHelper.SafeStorageRead<GameSettings>();
            }
            else
            {
                gameSettings.SaveChanges();
            }
            WaveEngine.Components.Catalog.RegisterItem(gameSettings);
            
            //Fill the Game statistics
            GameStats gameStats = null;
            // When no GameStats is stored yet, they are built once from GameSettings (wins,
            // first-gameplay and backer flags) and, if present, from OnlineStorage (online wins,
            // defeats, avatar, user name), then saved so this migration does not repeat.
            if (!WaveServices.Storage.Exists<GameStats>())
            {
                gameStats = new GameStats();
                gameStats.SPWins = gameSettings.TotalWins;
                gameStats.IsFirstGameplay = gameSettings.IsFirstGameplay;
                gameStats.IsBacker = gameSettings.IsBacker;

                //Migrate online data
                if (WaveServices.Storage.Exists<OnlineStorage>())
                {
                    var onlineStorage = StorageHelper.SafeStorageRead<OnlineStorage>();
                    gameStats.OnlineWins = onlineStorage.Wins;
                    gameStats.OnlineDefeats = onlineStorage.Defeats;
                    gameStats.Avatar = onlineStorage.Avatar;
                    gameStats.UserName = onlineStorage.UserName;
                }

                gameStats.SaveToDisk();
            }
            else
            {
                gameStats = StorageHelper.SafeStorageRead<GameStats>();
            }
            // Applies to both new and loaded stats, and runs before the stats are registered in
            // the catalog.
            gameStats.CheckForcePlayTutorial(Game.CURRENT_VERSION, Game.LAST_TUTORIAL_VERSION);
            WaveEngine.Components.Catalog.RegisterItem(gameStats);
        }
    }
}
