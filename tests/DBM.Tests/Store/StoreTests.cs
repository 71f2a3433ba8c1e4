using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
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
        private static readonly string ActivationUrl = StartActivationServer();
        private readonly Device device;

        public StoreTests()
        {
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", Path.Combine(Path.GetTempPath(), "dbm-store-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("DBM_PING_HOST", "127.0.0.1");
            if (Environment.GetEnvironmentVariable("INSIGHTS_API_URL") == null)
                Environment.SetEnvironmentVariable("INSIGHTS_API_URL", "http://127.0.0.1:9/api");
            this.device = new Device(typeof(AndroidActivity).Assembly);
            this.Run("wait 3", "tap 720 540", "wait 2");
        }

        public void Dispose()
        {
            this.device.Close();
        }

        private static LocalMarket Market
        {
            get { return WaveServices.GetService<AppPurchaseService>().LocalMarket; }
        }

        [Fact]
        public void UnpaidTheFullGameStaysLockedAndPurchaseLeavesItUnbought()
        {
            this.Tap("MULTIPLAYER");
            Assert.Contains("FULL GAME NEEDED!", this.Run("wait 1", "screen"));
            this.Tap("BUY NOW!");
            this.Run("wait 1");
            this.Tap("full_game_front");
            this.Tap("PURCHASE");
            Assert.DoesNotContain("PURCHASE", this.Run("wait 1", "screen"));
            Assert.False(Market.IsFullGameUnlocked);
            Assert.False(StoredPurchase("com.dbm.fullgame"));

            this.Run("key back", "wait 1");
            this.Tap("SINGLE PLAYER");
            this.Tap("Cancel");
            Assert.Contains("HOW MANY PLAYERS?", this.Run("wait 1", "screen"));
            var players = WaveServices.ScreenContextManager.CurrentContext.FindScene<PlayerNumberScene>().playerSelectionEntity;
            Assert.Contains("FULL GAME NEEDED!", this.Run("tap 1150 626", "wait 1", "screen"));
            Assert.Equal(2, players.Selected.NumberOfPlayers);
        }

        [Fact]
        public void FullGameMarkedBoughtByTheTestOpensMorePlayersAndMultiplayer()
        {
            WaveServices.InAppPurchase.TestOnlyMarkPurchased("com.dbm.fullgame");
            this.Tap("IN-APP STORE");
            this.Tap("full_game_front");
            this.Tap("PURCHASE");
            this.Run("wait 1");
            Assert.True(Market.IsFullGameUnlocked);
            Assert.True(StoredPurchase("com.dbm.fullgame"));

            this.Run("key back", "wait 1");
            this.Tap("SINGLE PLAYER");
            this.Tap("Cancel");
            Assert.DoesNotContain("FULL GAME NEEDED!", this.Run("wait 1", "tap 1150 626", "wait 1", "screen"));
            Assert.Equal(3, WaveServices.ScreenContextManager.CurrentContext.FindScene<PlayerNumberScene>().playerSelectionEntity.Selected.NumberOfPlayers);

            this.Run("key back", "wait 1");
            this.Tap("MULTIPLAYER");
            Assert.DoesNotContain("FULL GAME NEEDED!", this.Run("wait 1", "screen"));
            Assert.Equal("ChangeNameAvatarScene", WaveServices.ScreenContextManager.CurrentContext.Name);
        }

        [Fact]
        public void FortyStoredWinsUnlockHiddenHeroesThroughTheWinnerScreen()
        {
            var stats = Catalog.GetItem<GameStats>();
            stats.SPWins = 40;
            stats.SaveToDisk();
            var boss = new DBMGameModel.Logic.Boss(WaveServices.GetService<CardInfoService>().GetCardInfo<BossInfo>("BMA001"));
            WaveServices.GetService<ModalSceneService>().ShowModalScene(new WinnerScene(boss));
            this.Run("wait 2");
            this.Tap("ok_bt");

            Assert.Contains("HIDDEN HEROES", this.Run("wait 1", "screen"));
            Assert.True(Market.AllItems.Single(i => i.ID == "com.dbm.fullgame2").IsUnlocked);
            Assert.True(StoredPurchase("com.dbm.fullgame2"));
        }

        [Fact]
        public void RedeemCodeIsCheckedForFormatThenRefusedByTheServer()
        {
            this.Run("down 1 240 775", "down 2 1200 775", "wait 2.5", "up 1", "up 2", "wait 1");
            Assert.Contains("INSERT REDEEM CODE", this.Run("screen"));

            Assert.Contains("INVALID FORMAT CODE", this.Submit("abc"));
            Environment.SetEnvironmentVariable("DBM_ACTIVATION_URL", ActivationUrl);
            Assert.Contains("INVALID CODE", this.Submit("abcd-1234-efgh-5678"));
            Environment.SetEnvironmentVariable("DBM_ACTIVATION_URL", "http://127.0.0.1:" + FreePort() + "/DBM/ValidateCodeWithPlatform/");
            Assert.Contains("SERVER ERROR", this.Submit("abcd-1234-efgh-5678"));
        }

        private string Submit(string code)
        {
            this.Tap("code_area_inact");
            this.Run("text " + code);
            this.Tap("ok_bt");
            string screen = this.Run("wait 3", "screen");
            this.Tap("ok_bt");
            this.Run("wait 1");
            return screen;
        }

        private static bool StoredPurchase(string id)
        {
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Taps the middle of the topmost drawn thing whose text or sprite holds the given words.</summary>
        private void Tap(string what)
        {
            string line = this.Run("screen").Split('\n').Last(l => l.Contains(what));
            Match m = Regex.Match(line, @"\[(-?[\d.]+),(-?[\d.]+) ([\d.]+)x([\d.]+)\]");
            float x = float.Parse(m.Groups[1].Value) + (float.Parse(m.Groups[3].Value) / 2);
            float y = float.Parse(m.Groups[2].Value) + (float.Parse(m.Groups[4].Value) / 2);
            this.Run(FormattableString.Invariant($"tap {x} {y}"), "wait 1");
        }

        private string Run(params string[] commands)
        {
            var output = new StringWriter();
            foreach (string command in commands)
                this.device.Execute(command, output);
            return output.ToString();
        }
    }
}
