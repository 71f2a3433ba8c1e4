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
        public void StartGoesThroughIntroToMainMenuAndCreatesStorage()
        {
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
                Assert.True(File.Exists(Path.Combine(storage, "DBMGameProject.Storage.GameSettings.json")));
                Assert.True(File.Exists(Path.Combine(storage, "DBMGameProject.Storage.GameStats.json")));
            }
            finally
            {
                device.Close();
            }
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
