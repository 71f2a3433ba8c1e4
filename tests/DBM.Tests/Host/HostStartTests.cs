/*
 * Starts the Android host's main activity in a Device with a new storage folder, taps from the
 * intro to the main menu and then to the tutorial question, and closes it. A second Device is then
 * started and closed to show that the stats written by the first run are loaded again.
 */
using System;
using System.IO;
using AndroidHost;
using Xunit;

namespace DBM.Tests.Host
{
    /// <summary>The start as the device stand-in does it: the real MainLauncher activity to the main menu.</summary>
    [Collection("Engine")]
    public class HostStartTests
    {
        [Fact]
        public void StartGoesThroughIntroToMainMenuAndTheNextStartReadsTheStatsBack()
        {
            // A new folder makes this a first run; the analytics URL gets the same local default
            // as the assembly's settings when it is unset.
            string storage = Path.Combine(Path.GetTempPath(), "dbm-host-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DBM_STORAGE_DIR", storage);
            if (Environment.GetEnvironmentVariable("INSIGHTS_API_URL") == null)
                Environment.SetEnvironmentVariable("INSIGHTS_API_URL", "http://127.0.0.1:9/api");

            var device = new Device(typeof(AndroidActivity).Assembly);
            try
            {
                Assert.Contains("TAP TO START", Run(device, "wait 3", "screen"));
                string menu = Run(device, "tap 720 540", "wait 2", "screen");
                Assert.Contains("SINGLE PLAYER", menu);
                Assert.Contains("OPTIONS", menu);
                // Reaching the menu has already written the settings file into this folder.
                Assert.True(File.Exists(Path.Combine(storage, "DBMGameProject.Storage.GameSettings.json")));
                Assert.Contains("DO YOU WANT TO PLAY A TUTORIAL GAME?", Run(device, "tap 470 410", "wait 1", "screen"));
            }
            finally
            {
                device.Close();
            }

            // The next start reads the stats back: the first SINGLE PLAYER tap is remembered.
            device = new Device(typeof(AndroidActivity).Assembly);
            device.Close();
            Assert.False(WaveEngine.Components.Catalog.GetItem<DBMGameProject.Storage.GameStats>().IsFirstGameplay);
        }

        private static string Run(Device device, params string[] commands)
        {
            var output = new StringWriter();
            foreach (string command in commands)
                device.Execute(command, output);
            return output.ToString();
        }
    }
}
