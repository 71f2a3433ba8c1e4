/*
 * Connects the game to the platform's in-app store, keeps the LocalMarket's purchase record and
 * unlock flags in step with it, buys items and applies activation codes checked by a web server.
 * Purchases, store ownership, activation codes and win unlocks all record items through
 * LocalMarket.UnlockAndPurchaseItem, and those records are then persisted. ConnectToMarket first
 * runs store initialization, which sets Connected. It then runs ReloadProducsAndUpdate, which
 * needs Connected and copies ownership and prices into the LocalMarket. ValidateCode returns a
 * parsed server response, and Unlock turns its code variant into unlocked items and a chain of
 * congratulation scenes.
 */
using DBM.Services.Log;
using DBM.Storage;
using DBMGameModel;
using DBMGameModel.ActivationResponses;
using DBMGameProject.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using WaveEngine.Common;
using WaveEngine.Common.Guide;
using WaveEngine.Components;
using WaveEngine.Framework.Services;

namespace DBM.Services.AppPurchase
{
    public class AppPurchaseService : Service
    {
        /// <summary>
        /// Set only from the store's Initialize result; it keeps its old value if that call throws.
        /// </summary>
        public bool Connected { get; private set; }

        private const string ValidationURL = "https://activation-server.example/DBM/ValidateCodeWithPlatform/";
        protected const string pathToMarketIntems = "Content/Assets/Common/marketItems.json";

        private const string ANDROID_PUBLICKEY = "Android.PublicKey";
        private const int RETRY_INTERVAL = 5;
        /// <summary>
        /// Cleared at the start of each ConnectToMarket call; when true, the retry loop ends after
        /// the current pass.
        /// </summary>
        private bool stopInAppPurchaseInitialization;

        public LocalMarket LocalMarket;

        private InAppPurchase inAppPurchase;
        private IDBMPurchaser purchaser;
        public LogService LogService;

        public AppPurchaseService(InAppPurchase inAppPurchase, LocalMarket itemManager, IDBMPurchaser purchaser)
        {
            this.inAppPurchase = inAppPurchase;
            this.purchaser = purchaser;
            LocalMarket = itemManager;
            LogService = LogService.Instance;
        }

        /// <summary>
        /// Applies saved purchases and the GameStats win count to the item unlock flags.
        /// </summary>
        protected override void Initialize()
        {
            var gameStats = Catalog.GetItem<GameStats>();
            LocalMarket.UpdateUnlocks(gameStats.TotalWins());
        }

        protected override void Terminate()
        {
        }

        public bool IsLocalPurchased(string id)
        {
            return LocalMarket.IsLocalPurchased(id);
        }

        /// <summary>
        /// Simulation mode gives the store the LocalMarket's fixed products, and ConnectToMarket
        /// then returns without connecting.
        /// </summary>
        public void SetSimulated()
        {
            if (!inAppPurchase.SimulationMode)
            {
                inAppPurchase.SimulationMode = true;
            }
            inAppPurchase.SetSimulatedProducts(LocalMarket.GetSimulatedProducts());
        }

        /// <summary>
        /// Each pass initializes the store and reloads products; a failed reload waits
        /// RETRY_INTERVAL seconds, even when withRetry is false. The loop repeats only while
        /// withRetry holds, the stop flag is clear and either step failed. A reload succeeds only
        /// when Connected, so one success ends the loop. Example: store unreachable and withRetry
        /// true: init fails, the reload returns false, it waits 5 s, then tries again.
        /// </summary>
        public async Task ConnectToMarket(bool forceReconnect = false, bool withRetry = true)
        {
            this.stopInAppPurchaseInitialization = false;
            if ((Connected && !forceReconnect) || inAppPurchase.SimulationMode)
            {
                return;
            }

            var reconnecting = false;
            do
            {
                await InitializeInAppPurchaseService();
                var success = await ReloadProducsAndUpdate();

                if (!success)
                {
                    await Task.Delay(TimeSpan.FromSeconds(RETRY_INTERVAL));
                }
                reconnecting = withRetry && !stopInAppPurchaseInitialization && (!Connected || !success);

            } while (reconnecting);

        }

        /// <summary>
        /// Exceptions are logged and swallowed, so callers see a failure only through Connected.
        /// </summary>
        private async Task InitializeInAppPurchaseService()
        {
            try
            {
                var dataItems = new Dictionary<string, string>();
                dataItems.Add(ANDROID_PUBLICKEY, PurchaseId.MARKETDBMKey);
                Connected = await inAppPurchase.Initialize(dataItems);
            }
            catch (Exception e)
            {
                LogService.LogError(LogCategory.Purchase, "Unable to Initialize purchases with exception: " + e.ToString());
            }
        }

        /// <summary>
        /// Loads the five catalogue product IDs and applies the result; returns false when not
        /// connected or when loading throws, and lets no exception out.
        /// </summary>
        public async Task<bool> ReloadProducsAndUpdate()
        {
            var result = false;
            try
            {
                if (Connected)
                {
                    var ids = new List<string>
                    {
                        PurchaseId.MARKETFG,
                        PurchaseId.MARKETPU,
                        PurchaseId.MARKETHH,
                        PurchaseId.MARKETTHK,
                        PurchaseId.MARKETTPC
                    };

                    var products = await inAppPurchase.LoadProductsAsync(ids);

                    result = true;
                    UpdatePurchasedProducts(products);
                }
                else
                {
                    LogService.LogError(LogCategory.Purchase, "Unable to load purchases");
                }
            }
            catch (Exception e)
            {
                LogService.LogError(LogCategory.Purchase, "Unable to Load purchases with exception: " + e.Message);
            }
            return result;
        }

        /// <summary>
        /// An item already in the local record is never sent to the store. Only a true purchase
        /// result records and unlocks the item, and that record is saved at once; a false result or
        /// an exception leaves local state unchanged.
        /// </summary>
        public async Task PurchaseItem(string id)
        {
            if (!LocalMarket.IsLocalPurchased(id))
            {
                try
                {
                    var wasBought = await purchaser.PurchaseProductAsync(id);

                    if (wasBought)
                    {
                        LocalMarket.UnlockAndPurchaseItem(id);
                    }

                }
                catch (Exception e)
                {
                    LogService.LogError(LogCategory.Purchase, string.Format("Unable tu buy with Exception: {0}", e));
                }
            }
            else
            {
                LogService.LogWarning(LogCategory.Purchase, string.Format("Product:{0}, already Purchased", id));
            }
        }

        /// <summary>
        /// Records each flagged item without saving, queues one scene per flag in the fixed order
        /// below, shows the first scene, and saves once at the end.
        /// </summary>
        public void Unlock(DBMActivationCodeResponse result)
        {
            var screensToShow = new Queue<DBM.Scenes.MainMenu.UnlockScene>();
            ModalSceneService modalService = WaveServices.GetService<ModalSceneService>();

            // Given to every scene; it ignores its argument and shows the next queued scene, or
            // closes all modal scenes when none is left. Example: with FullGame and HiddenHeroes
            // set, the queue is [FG, HH]; FG is shown below, its callback shows HH, and HH's
            // callback closes all.
            Action<DBM.Scenes.MainMenu.UnlockScene> setNextScreen = (scene) =>
            {
                if (screensToShow.Any())
                {
                    modalService.ShowModalScene(screensToShow.Dequeue(), true);
                }
                else
                {
                    modalService.CloseAllModalScenes();
                }
            };

            // Only marks the player as a backer in GameStats and saves the stats; no market item
            // is unlocked.
            if (result.LegendaryEdition)
            {
                var gameStats = Catalog.GetItem<GameStats>();
                gameStats.IsBacker = true;
                gameStats.SaveToDisk();

                var scene = new DBM.Scenes.MainMenu.UnlockScene(
                    "CONGRATULATIONS!",
                    "YOU'VE UNLOCKED\r\n LEGENDARY EDITION EXPANSION",
                    DBM.Resources.Atlas.Expansions.le_cover_unlocked, false, setNextScreen);

                screensToShow.Enqueue(scene);
            }

            if (result.FullGame)
            {
                // With autosave false, the SaveChanges call at the end persists all unlocks
                // together.
                this.LocalMarket.UnlockAndPurchaseItem(PurchaseId.MARKETFG, false);
                var scene = new DBM.Scenes.MainMenu.UnlockScene(
                    "CONGRATULATIONS!",
                    "YOU'VE UNLOCKED\r\n FULL GAME EXPANSION",
                    DBM.Resources.Atlas.Expansions.fg_cover_unlocked, false, setNextScreen);
                screensToShow.Enqueue(scene);
            }

            if (result.HiddenHeroes)
            {
                this.LocalMarket.UnlockAndPurchaseItem(PurchaseId.MARKETHH, false);
                var scene = new DBM.Scenes.MainMenu.UnlockScene(
                    "CONGRATULATIONS!",
                    "YOU'VE UNLOCKED\r\n HIDDEN HEROES EXPANSION",
                    DBM.Resources.Atlas.Expansions.hh_cover_unlocked, false, setNextScreen);
                screensToShow.Enqueue(scene);
            }

            if (result.PlayerChoice)
            {
                this.LocalMarket.UnlockAndPurchaseItem(PurchaseId.MARKETTPC, false);
                var scene = new DBM.Scenes.MainMenu.UnlockScene(
                    "CONGRATULATIONS!",
                    "YOU'VE UNLOCKED\r\n PLAYER CHOICE EXPANSION",
                    DBM.Resources.Atlas.Expansions.pc_cover_unlocked, false, setNextScreen);
                screensToShow.Enqueue(scene);
            }

            if (result.PowerUpPack)
            {
                this.LocalMarket.UnlockAndPurchaseItem(PurchaseId.MARKETPU, false);
                var scene = new DBM.Scenes.MainMenu.UnlockScene(
                    "CONGRATULATIONS!",
                    "YOU'VE UNLOCKED\r\n POWER PACK EXPANSION",
                    DBM.Resources.Atlas.Expansions.pp_cover_unlocked, false, setNextScreen);
                screensToShow.Enqueue(scene);
            }

            if (result.ToolsHeroKind)
            {
                this.LocalMarket.UnlockAndPurchaseItem(PurchaseId.MARKETTHK, false);
                var scene = new DBM.Scenes.MainMenu.UnlockScene(
                    "CONGRATULATIONS!",
                    "YOU'VE UNLOCKED\r\n TOOL HERO KIND EXPANSION",
                    DBM.Resources.Atlas.Expansions.thk_cover_unlocked, false, setNextScreen);
                screensToShow.Enqueue(scene);
            }

            if (screensToShow.Any())
            {
                modalService.ShowModalScene(screensToShow.Dequeue());
            }

            SaveChanges();
        }


        /// <summary>
        /// The platform segment is always ANDROID. DBM_ACTIVATION_URL, when set, replaces the
        /// built-in base, and the code and platform are appended as path segments, e.g. base +
        /// "ABC/ANDROID". Empty reply text returns a default response with the web error flag.
        /// </summary>
        public async Task<Tuple<DBMActivationResponse, bool>> ValidateCode(string code)
        {
            DBMActivationResponse response = new DBMActivationResponse();

            var currentPlatform = PlatformType.INVALID;

            currentPlatform = PlatformType.ANDROID;

            var webResponse = await WebUtils.MakeRequest((Environment.GetEnvironmentVariable("DBM_ACTIVATION_URL") ?? ValidationURL) + code + "/" + currentPlatform, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(20));

            string resultText = webResponse.Item1;
            bool hasError = webResponse.Item2;

            if (!string.IsNullOrEmpty(resultText))
            {
                try
                {
                    // Parsed first as the base type only to read ResponseType, then parsed again
                    // as the matching derived type so callers can cast it. Other types keep the
                    // base object, and text that parses to null yields null.
                    response = JsonConvert.DeserializeObject<DBMActivationResponse>(resultText);

                    if (response != null)
                    {
                        if (response.ResponseType == ActivationResponseType.ERRORCODE)
                        {
                            response = JsonConvert.DeserializeObject<DBMActivationErrorResponse>(resultText);
                        }
                        else if (response.ResponseType == ActivationResponseType.VALIDATECODE)
                        {
                            response = JsonConvert.DeserializeObject<DBMActivationCodeResponse>(resultText);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure sets the error flag; response keeps what it held before the
                    // failing parse.
                    hasError = true;
                    var strExceptionMessage = String.Format("ServerActivation :: JsonDeserializeObject Exception raised :: {0}", ex.Message);
                    LogService.LogError(LogCategory.ServerActivation, strExceptionMessage);

                    string stackTrace = string.Format("ServerActivation :: JsonDeserializeObject Exception detail :: {0}", ex);
                    LogService.LogError(LogCategory.ServerActivation, stackTrace);

                }
            }

            return new Tuple<DBMActivationResponse, bool>(response, hasError);
        }

        public AppItemInfo GetItem(string id)
        {
            return LocalMarket.AllItems.FirstOrDefault(i => i.ID == id);
        }

        /// <summary>
        /// Unlocks a still-locked wins-based item once wins reach its threshold. The return value
        /// only checks whether wins equals the threshold exactly: with WinsToUnlock 40, wins 40
        /// gives true and wins 41 gives false.
        /// </summary>
        public bool UnlockFromWins(AppItemInfo item, int wins)
        {
            if (!item.IsUnlocked && LocalMarket.WinsToUnlockItems.Contains(item) && wins >= item.WinsToUnlock)
            {
                LocalMarket.UnlockAndPurchaseItem(item.ID);
            }
            return item.WinsToUnlock == wins;
        }

        public void SaveChanges()
        {
            LocalMarket.SaveChanges();
        }

        /// <summary>
        /// Records and unlocks each product the store reports as purchased, saving new records at
        /// once, and copies store prices onto matching AppStoreInfo entries. Hidden Heroes has no
        /// such entry, so it gets no price. Returns true whenever a purchased product's ID is in
        /// the catalogue, whether or not it is new.
        /// </summary>
        private bool UpdatePurchasedProducts(List<Product> products)
        {
            var rerender = false;
            if (products != null && products.Count > 0)
            {
                foreach (var product in products)
                {
                    var item = LocalMarket.StoreItems.FirstOrDefault(p => p.ID == product.ID);

                    if (product.Purchased && LocalMarket.UnlockAndPurchaseItem(product.ID))
                    {
                        rerender = true;
                    }
                    if (item != null)
                    {
                        item.FormattedPrice = SanitizePrice(product.FormattedPrice);
                    }

                }
            }

            return rerender;
        }

        /// <summary>
        /// Replaces no-break spaces (U+00A0) with ordinary spaces; null or empty input gives an
        /// empty string. Example: "6,00" followed by U+00A0 and "€" becomes "6,00 €".
        /// </summary>
        private string SanitizePrice(string p)
        {
            string result = string.Empty;
            if(!string.IsNullOrEmpty(p))
            {
                result = p.Replace('\u00A0',' ');
            }
            return result;
        }
    }
}
