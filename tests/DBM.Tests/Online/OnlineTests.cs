/*
 * Runs the test assembly twice as separate processes in online mode, each playing one game, and
 * checks the lines they print. A lazily started server on a free loopback port is shared by all
 * tests in this process. Each GameProcess passes the server address, a loopback ping host, its own
 * storage directory and an insights URL through environment variables. Standard output lines go
 * into a blocking collection that ReadLine consumes, skipping lines until one with the wanted
 * prefix arrives. The last error lines are kept for the timeout message.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DBM.Tests.Online
{
    /// <summary>
    /// Two game processes (GameInstance.Main on the device stand-in) meet through the Photon server stand-in,
    /// started here in this process on a free loopback port, and play online.
    /// </summary>
    public class OnlineTests
    {
        /// <summary>
        /// Lazy makes the server start once, on the first GameProcess, and every later process gets
        /// the same address.
        /// </summary>
        private static readonly Lazy<string> Server = new Lazy<string>(() =>
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 makes the OS pick a free port; the probe is stopped so the server can take
            // it.
            string address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("PHOTON_SERVER", address);
            Servers.PhotonServer.Start(); // its listener ends with the test process
            return address;
        });

        [Fact]
        public void PrivateRoomByCodeIsPlayedToTheEndAndBothShowTheSameWinner()
        {
            using (var host = new GameProcess("host", "-"))
            {
                // Drops the 5 characters of "CODE ", leaving the room code that becomes the
                // guest's argument.
                string code = host.ReadLine("CODE ").Substring(5);
                using (var guest = new GameProcess("guest", code))
                {
                    // The guest must reach play before the two end lines are compared.
                    guest.ReadLine("PLAYING");
                    string hostEnd = host.ReadLine("END ");
                    Assert.Equal(hostEnd, guest.ReadLine("END "));
                    // The host must have a real winner rather than a return to the main menu.
                    Assert.NotEqual("END left the game", hostEnd);
                }
            }
        }

        [Fact]
        public void PublicRoomGameGoesOnWhenTheOtherPlayerLeavesMidGame()
        {
            using (var first = new GameProcess("public", "-"))
            {
                first.ReadLine("WAITING"); // the first room is listed before the other player looks for one
                // The extra argument 4 makes this process exit once its board counts 4 turns.
                using (var leaver = new GameProcess("public", "-", "4"))
                {
                    first.ReadLine("PLAYING");
                    string message = first.ReadLine("MESSAGE ");
                    Assert.Equal("MESSAGE You win by desertion. The game will now end.", message); // after turn 2
                    Assert.Equal("END left the game", first.ReadLine("END "));
                }

                // Read after the leaver is disposed, from the stats file the first game wrote into
                // its own storage directory.
                var stats = JObject.Parse(File.ReadAllText(Path.Combine(first.Storage, "DBMGameProject.Storage.GameStats.json")));
                Assert.Equal(1, (int)stats["OnlineWins"]);
                Assert.Equal(0, (int)stats["OnlineDefeats"]);
            }
        }

        private sealed class GameProcess : IDisposable
        {
            private readonly Process process;
            private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
            private readonly ConcurrentQueue<string> errors = new ConcurrentQueue<string>();
            public readonly string Storage = Path.Combine(Path.GetTempPath(), "dbm-online-" + Guid.NewGuid().ToString("N"));

            public GameProcess(params string[] args)
            {
                string dll = typeof(GameInstance).Assembly.Location;
                // Uses DOTNET_HOST_PATH when it is set, else dotnet from the PATH.
                var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
                {
                    Arguments = "\"" + dll + "\" online " + string.Join(" ", args),
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                };
                // Server.Value starts the server here if no earlier process has done so.
                info.Environment["PHOTON_SERVER"] = Server.Value;
                info.Environment["DBM_PING_HOST"] = "127.0.0.1";
                info.Environment["DBM_STORAGE_DIR"] = this.Storage;
                info.Environment["INSIGHTS_API_URL"] = "http://127.0.0.1:9/api";
                this.process = Process.Start(info);
                this.process.OutputDataReceived += (s, e) =>
                {
                    // A null line means standard output has closed; CompleteAdding then makes
                    // ReadLine's TryTake return false without waiting out its timeout.
                    if (e.Data != null) this.lines.Add(e.Data); else this.lines.CompleteAdding();
                };
                this.process.ErrorDataReceived += (s, e) =>
                {
                    string dropped;
                    this.errors.Enqueue(e.Data);
                    // Keeps only the last 80 error lines: when the 81st arrives, the oldest is
                    // dropped.
                    while (this.errors.Count > 80 && this.errors.TryDequeue(out dropped)) { }
                };
                this.process.BeginOutputReadLine();
                this.process.BeginErrorReadLine();
            }

            /// <summary>The next line starting with prefix, within 10 minutes and while the game runs.</summary>
            public string ReadLine(string prefix)
            {
                string line;
                // Each line may take up to 10 minutes to arrive; lines with other prefixes are
                // taken and discarded.
                while (this.lines.TryTake(out line, TimeSpan.FromMinutes(10)))
                {
                    if (line.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        return line;
                    }
                }

                // Reached on timeout or once the process's output has ended.
                throw new TimeoutException("the game printed no " + prefix + "\n" + string.Join("\n", this.errors));
            }

            public void Dispose()
            {
                if (!this.process.HasExited)
                {
                    // Kill(true) also ends the process's child processes.
                    this.process.Kill(true);
                }

                this.process.Dispose();
            }
        }
    }
}
