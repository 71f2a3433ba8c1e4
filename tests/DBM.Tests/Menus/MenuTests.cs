/*
 * Drives the game's menus through a Device built from the Android host assembly. It sends text
 * commands such as "tap X Y", "key back" and "wait N", then searches the last frame of
 * ScreenRecord for drawn entries by their content. Each test instance sets a new storage directory
 * through DBM_STORAGE_DIR before Start, so stored settings and stats start empty and can be
 * checked after a restart. Start leaves the main menu showing. Find and Tap only see entries above
 * half opacity, so faded items count as absent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AndroidHost;
using DBM.Services;
using DBMGameProject.Storage;
using WaveEngine.Components;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;
using Xunit;

namespace DBM.Tests.Menus
{
    /// <summary>The menus as a user goes through them on the device stand-in, from the main menu.</summary>
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance, so no two instances share stored files.
        /// </summary>
        private readonly string storage = Path.Combine(Path.GetTempPath(), "dbm-menus-" + Guid.NewGuid().ToString("N"));
        private Device device;

        public MenuTests()
        {
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", this.storage);
            // Kept if already set, for example by a TestCollector, otherwise pointed at a loopback
            // address.
            if (Environment.GetEnvironmentVariable("INSIGHTS_API_URL") == null)
                Environment.SetEnvironmentVariable("INSIGHTS_API_URL", "http://127.0.0.1:9/api");
            this.Start();
        }

        public void Dispose()
        {
            this.device.Close();
        }

        [Fact]
        public void BackFromTheMainMenuShowsTheIntroWhoseTapOpensTheMenuAgain()
        {
            // Runs twice, so the intro reached by back must also work after one full round trip.
            for (int i = 0; i < 2; i++)
            {
                this.Run("key back", "wait 3");
                Assert.NotNull(this.Find("TAP TO START"));
                Assert.Null(this.Find("SINGLE PLAYER"));
                // The same tap Start uses to leave the intro.
                this.Run("tap 720 540", "wait 3");
                Assert.NotNull(this.Find("SINGLE PLAYER"));
            }
        }

        [Fact]
        public void OptionsOpenAndTheBackKeyLeavesThem()
        {
            this.Tap("OPTIONS");
            Assert.NotNull(this.Find("CARD GALLERY"));
            this.Run("key back", "wait 2");
            Assert.NotNull(this.Find("SINGLE PLAYER"));
            Assert.Null(this.Find("CARD GALLERY"));
        }

        [Fact]
        public void SettingsAreStoredAndAppliedOnTheNextStart()
        {
            this.Tap("OPTIONS");
            this.Tap("SETTINGS");
            this.Tap("OFF"); // music
            this.Tap("FAST");
            this.Run("key back", "wait 2");
            Assert.NotNull(this.Find("CARD GALLERY"));

            // A new Device over the same DBM_STORAGE_DIR loads what the first one stored.
            this.device.Close();
            this.Start();
            Assert.Equal(0, Catalog.GetItem<GameSettings>().MusicVolume);
            Assert.Equal(SpeedEnum.Fast, Catalog.GetItem<GameSettings>().GameSpeed);
            // Checks that the stored volume reached the audio service, not only the settings
            // object.
            Assert.Equal(0, WaveServices.GetService<AudioService>().MusicVolume);
        }

        [Fact]
        public void GalleryListsTheCardsByCategoryAndOpensTheirDetail()
        {
            this.Tap("OPTIONS");
            this.Tap("CARD GALLERY");
            Assert.NotNull(this.Find("BOSS CARDS"));
            Assert.NotNull(this.Find("bma001"));
            this.Tap("back_room");
            Assert.NotNull(this.Find("ROOM CARDS"));
            this.Tap("tpu014");
            // The card detail counts as open while any CardRenderer entry is in the frame,
            // whatever its opacity.
            Assert.Contains(ScreenRecord.LastFrame, e => e.DrawableType == "CardRenderer");
            this.Run("key back", "wait 2");
            Assert.DoesNotContain(ScreenRecord.LastFrame, e => e.DrawableType == "CardRenderer");
            this.Run("key back", "wait 2");
            Assert.NotNull(this.Find("CREDITS"));
        }

        [Fact]
        public void BackFromSettingsTheOptionsShowOneLogoWhichFadesWhenTheCreditsOpen()
        {
            this.Tap("OPTIONS");
            this.Tap("SETTINGS");
            this.Run("key back", "wait 2");
            // Single fails if the frame holds two logos above half opacity.
            Assert.Single(ScreenRecord.LastFrame, e => e.Opacity > 0.5f && e.Content == "MenuLogo");
            this.Tap("CREDITS");
            Assert.Null(this.Find("MenuLogo"));
        }

        [Fact]
        public void CreditsScrollAndTheBackButtonClosesThem()
        {
            this.Tap("OPTIONS");
            this.Tap("CREDITS");
            float top = this.Find("BROTHERWISE GAMES").Rectangle.Y;
            this.Run("wait 3");
            // After 3 seconds the credits text must have moved up by more than 200.
            Assert.True(this.Find("BROTHERWISE GAMES").Rectangle.Y < top - 200);
            this.Tap("back_bt");
            Assert.Null(this.Find("BROTHERWISE GAMES"));
            Assert.NotNull(this.Find("CREDITS"));
        }

        [Fact]
        public void PowerUpTutorialPagesThroughItsImagesAndIsMarkedShown()
        {
            this.Tap("OPTIONS");
            this.Tap("TUTORIAL");
            this.Tap("POWER-UP PACK");
            float hand = this.Find("hand").Rectangle.Y;
            this.Run("tap 700 500", "wait 1");
            // Only checks that the hand image moved between pages, not where it went.
            Assert.NotEqual(hand, this.Find("hand").Rectangle.Y);
            this.Run("tap 700 500", "wait 1", "key back", "wait 2");
            Assert.Null(this.Find("hand"));
            Assert.NotNull(this.Find("TOOLS OF HERO-KIND"));
            Assert.True(Catalog.GetItem<GameStats>().TPUTutorialShown);
        }

        private void Start()
        {
            this.device = new Device(typeof(AndroidActivity).Assembly);
            // Waits for the intro, taps through it and waits for the main menu.
            this.Run("wait 3", "tap 720 540", "wait 3");
            Assert.NotNull(this.Find("SINGLE PLAYER"));
        }

        private void Run(params string[] commands)
        {
            foreach (string command in commands)
                this.device.Execute(command, TextWriter.Null);
        }

        private ScreenRecordEntry Find(string content)
        {
            // When several visible entries share the content, the one drawn last is returned.
            return ScreenRecord.LastFrame.LastOrDefault(e => e.Opacity > 0.5f && e.Content == content);
        }

        /// <summary>Taps a sprite at its centre; a label on the sprite of its button, else just inside its top left.</summary>
        private void Tap(string content)
        {
            // Unlike Find, this takes the first match; on failure the message lists the whole
            // frame.
            ScreenRecordEntry entry = ScreenRecord.LastFrame.FirstOrDefault(e => e.Opacity > 0.5f && e.Content == content);
            Assert.True(entry != null, content + " not on the screen:\n" + string.Join("\n", ScreenRecord.LastFrame));
            // Fallback point when no button sprite is found: 40 right and 20 down from the entry's
            // top left.
            float x = entry.Rectangle.X + 40, y = entry.Rectangle.Y + 20;
            // The path with its last dotted segment cut off, so "A.B.Label" gives "A.B"; a path
            // with no dot gives an empty parent, and then no button is searched.
            string parent = entry.EntityPath.Substring(0, Math.Max(0, entry.EntityPath.LastIndexOf('.')));
            // A non-text entry is its own button; for text, the first SpriteAtlasRenderer anywhere
            // under the same parent is used.
            ScreenRecordEntry button = entry.DrawableType != "TextDrawable" ? entry
                : ScreenRecord.LastFrame.FirstOrDefault(e => e.DrawableType == "SpriteAtlasRenderer" && parent.Length > 0 && e.EntityPath.StartsWith(parent + ".", StringComparison.Ordinal));
            if (button != null)
            {
                x = button.Rectangle.X + (button.Rectangle.Width / 2);
                y = button.Rectangle.Y + (button.Rectangle.Height / 2);
            }

            // Invariant culture keeps a dot as the decimal separator in the command.
            this.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", x, y), "wait 3");
        }
    }
}
