/*
 * Drives the app through Device text commands (taps, keys, waits, screen dumps) to check the store
 * and full-game gates, the wins unlock and redeem codes, reading results from the screen text,
 * from AppPurchaseService and from the purchases stored on disk. Each test gets a new temporary
 * storage directory, so purchases and stats never carry over, and a local activation server
 * answers redeem codes. Run joins the output of all the commands it is given, so the asserts
 * search that combined text.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AndroidHost;
using DBM.Scenes.GamePlay;
using DBM.Scenes.MainMenu;
using DBM.Services;
using DBM.Services.AppPurchase;
using DBMGameModel.Info;
using DBMGameProject.Storage;
using WaveEngine.Components;
using WaveEngine.Framework.Services;
using Xunit;

namespace DBM.Tests.Store
{
    /// <summary>
    /// The store, the full-game gates, the wins unlock and the redeem code, played on the device stand-in
    /// as a new user plays them; the billing stand-in answers unpaid unless a test marks a product bought.
    /// </summary>
    [Collection("Engine")]
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// Static initialization starts the activation server once for the class on a free loopback
        /// port and keeps its URL, so a test can point DBM_ACTIVATION_URL back at it after changing
        /// it.
        /// </summary>
        private static readonly string ActivationUrl = StartActivationServer();
        private readonly Device device;

        public StoreTests()
        {
            // A fresh directory per test object, so each test starts as a new user with no stored
            // purchases or wins.
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "dbm-store-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("DBM_PING_HOST", "127.0.0.1");
            // Filled only when unset, keeping a URL given outside the tests; otherwise port 9 on
            // loopback is used.
            if (Environment.GetEnvironmentVariable("INSIGHTS_API_URL") == null)
                Environment.SetEnvironmentVariable("INSIGHTS_API_URL", "http://127.0.0.1:9/api");
            this.device = new Device(typeof(AndroidActivity).Assembly);
            // The coordinates tapped in the tests assume the screen reached after this start-up
            // wait and tap.
            this.Run("wait 3", "tap 720 540", "wait 3");
        }

        public void Dispose()
        {
            this.device.Close();
        }

        /// <summary>
        /// The in-memory market state; StoredPurchase checks the same purchase as saved on disk.
        /// </summary>
        private static LocalMarket Market
        {
            get { return WaveServices.GetService<AppPurchaseService>().LocalMarket; }
        }

        [Fact]
        public void UnpaidTheFullGameStaysLockedAndPurchaseLeavesItUnbought()
        {
            this.Run("tap 1000 410");
            Assert.Contains("FULL GAME NEEDED!", this.Run("wait 1", "screen"));
            // Goes through the purchase flow while unpaid; afterwards no PURCHASE text remains,
            // and neither the market nor the disk records the product.
            this.Run("tap 720 605", "wait 2", "tap 150 600", "wait 2", "tap 1051 799");
            Assert.DoesNotContain("PURCHASE", this.Run("wait 1", "screen"));
            Assert.False(Market.IsFullGameUnlocked);
            Assert.False(StoredPurchase("com.dbm.fullgame"));

            this.Run("key back", "wait 1");
            this.Run("tap 470 410", "wait 1", "tap 936 605", "wait 2");
            Assert.Contains("HOW MANY PLAYERS?", this.Run("wait 1", "screen"));
            var players = WaveServices.ScreenContextManager.CurrentContext.FindScene<PlayerNumberScene>().playerSelectionEntity;
            // Choosing more players while locked shows the notice, and the selection stays at two
            // players.
            Assert.Contains("FULL GAME NEEDED!", this.Run("tap 1150 626", "wait 1", "screen"));
            Assert.Equal(2, players.Selected.NumberOfPlayers);
        }

        [Fact]
        public void FullGameMarkedBoughtByTheTestOpensMorePlayersAndMultiplayer()
        {
            // Marked bought before the flow, so the same taps as in the unpaid test now record the
            // product both in memory and on disk.
            WaveServices.InAppPurchase.TestOnlyMarkPurchased("com.dbm.fullgame");
            this.Run("tap 1000 620", "wait 2", "tap 150 600", "wait 2", "tap 1051 799", "wait 2");
            Assert.True(Market.IsFullGameUnlocked);
            Assert.True(StoredPurchase("com.dbm.fullgame"));

            this.Run("key back", "wait 1");
            this.Run("tap 470 410", "wait 1", "tap 936 605", "wait 2");
            Assert.DoesNotContain("FULL GAME NEEDED!", this.Run("wait 1", "tap 1150 626", "wait 1", "screen"));
            Assert.Equal(3, WaveServices.ScreenContextManager.CurrentContext.FindScene<PlayerNumberScene>().playerSelectionEntity.Selected.NumberOfPlayers);

            this.Run("key back", "wait 1");
            this.Run("tap 1000 410");
            Assert.DoesNotContain("FULL GAME NEEDED!", this.Run("wait 1", "screen"));
            Assert.Equal("ChangeNameAvatarScene", WaveServices.ScreenContextManager.CurrentContext.Name);
        }

        [Fact]
        public void FortyStoredWinsUnlockHiddenHeroesThroughTheWinnerScreen()
        {
            var stats = Catalog.GetItem<GameStats>();
            // Forty single player wins are written to disk before the winner screen is shown, so
            // the unlock comes from stored stats.
            stats.SPWins = 40;
            stats.SaveToDisk();
            var boss = new DBMGameModel.Logic.Boss(WaveServices.GetService<CardInfoService>().GetCardInfo<BossInfo>("BMA001"));
            WaveServices.GetService<ModalSceneService>().ShowModalScene(new WinnerScene(boss));
            this.Run("wait 2");
            this.Run("tap 1080 960");

            Assert.Contains("HIDDEN HEROES", this.Run("wait 1", "screen"));
            Assert.True(Market.AllItems.Single(i => i.ID == "com.dbm.fullgame2").IsUnlocked);
            Assert.True(StoredPurchase("com.dbm.fullgame2"));
        }

        [Fact]
        public void RedeemCodeIsCheckedForFormatThenRefusedByTheServer()
        {
            // A two-finger press held for 2.5 seconds opens the redeem code box.
            this.Run("down 1 240 775", "down 2 1200 775", "wait 2.5", "up 1", "up 2", "wait 1");
            Assert.Contains("INSERT REDEEM CODE", this.Run("screen"));

            // "abc" is refused for its format, so the activation URL needs no setting before it.
            Assert.Contains("INVALID FORMAT CODE", this.Submit("abc"));
            Environment.SetEnvironmentVariable("DBM_ACTIVATION_URL", ActivationUrl);
            string refused = this.Submit("abcd1234efgh5678");
            Assert.Contains("\"ABCD-1234-EFGH-5678\"", refused); // cleaned up as the box loses the focus
            Assert.Contains("INVALID CODE", refused);
            // A port taken from FreePort has nothing listening, so the request fails and the
            // screen must show SERVER ERROR.
            Environment.SetEnvironmentVariable("DBM_ACTIVATION_URL", "http://127.0.0.1:" + FreePort() + "/DBM/ValidateCodeWithPlatform/");
            Assert.Contains("SERVER ERROR", this.Submit("ABCD-1234-EFGH-5678"));
        }

        private string Submit(string code)
        {
            string screen = this.Run("tap 700 500", "text " + code, "tap 1240 960", "wait 1", "screen");
            // Polls up to 100 times for one of the three answers, as they appear only after the
            // server replies; the screen text of the last poll is returned.
            for (int i = 0; i < 100 && !new[] { "INVALID FORMAT CODE", "INVALID CODE", "SERVER ERROR" }.Any(screen.Contains); i++)
            {
                System.Threading.Thread.Sleep(100); // the server answers in real time
                screen = this.Run("wait 0.1", "screen");
            }

            // Dismisses the answer dialog so the next Submit starts from the code box.
            this.Run("tap 720 605", "wait 1");
            return screen;
        }

        private static bool StoredPurchase(string id)
        {
            // A new PurchasedItems loaded from storage, so the check sees what was persisted
            // rather than the market's memory.
            var stored = new PurchasedItems();
            stored.LoadPurchases();
            return stored.IsPurchased(id);
        }

        private static string StartActivationServer()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/DBM/ValidateCodeWithPlatform/";
            Environment.SetEnvironmentVariable("DBM_ACTIVATION_URL", url);
            Servers.ActivationServer.Start();
            return url;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once, so the
            // returned port is free with nothing listening on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private string Run(params string[] commands)
        {
            var output = new StringWriter();
            // Every command writes into one shared writer, so the returned text holds each
            // command's output in order.
            foreach (string command in commands)
                this.device.Execute(command, output);
            return output.ToString();
        }
    }
}
