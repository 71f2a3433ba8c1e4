/*
 * Exercises the Xamarin Insights core directly: journals written by WebApi and found, read and
 * deleted through JournalManager; the JSON of a crash report; device state with a collection type
 * turned off; and sending through CommunicationWorker and Core to a TestCollector that answers
 * with a fixed status. Before any test runs, the static constructor gives the platform services an
 * Android activity and, when ANDROID_DATA is unset, a new folder for it. Each test uses its own
 * key from NewKey, so other tests' journals do not show up in its lookups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.InsightsCore;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;
using Xunit;
using CollectionTypes = Xamarin.Insights.CollectionTypes;
using Severity = Xamarin.Insights.Severity;

namespace DBM.Tests.Insights
{
	/// <summary>
	///     The Insights SDK's journal, message JSON and sending, on the Android stand-in's files folder
	///     and a collector on 127.0.0.1.
	/// </summary>
	public class InsightsTests
	{
		static InsightsTests()
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ANDROID_DATA")))
				Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(Path.GetTempPath(), "dbm-tests-android-" + Guid.NewGuid().ToString("N")));
			Device.PlatformServices = new PlatformServices(new Android.App.Activity());
		}

		private static string NewKey()
		{
			return "test-" + Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// Actually throwing gives the exception a stack trace, whose first frame the crash test
		/// expects to name Thrown.
		/// </summary>
		private static Exception Thrown(string message)
		{
			try {
				throw new InvalidOperationException(message);
			} catch (Exception e) {
				return e;
			}
		}

		[Fact]
		public void SavedJournalsAreReadBackOldestFirstAndRemoved()
		{
			var key = NewKey();
			var api = new WebApi(key);
			api.SubmitTrackInformation("Level Up", new Dictionary<string, string> { { "level", "3" } });
			api.Save();
			var first = api.JournalName;
			// TakeJournal moves on to a new journal, so the two tracks are saved in two files and
			// the first one is the oldest.
			api.TakeJournal();
			api.SubmitTrackInformation("Game Over", null);
			api.Save();

			var oldest = JournalManager.GetOldestJournalFilenameFromConfigDirectory(key);
			Assert.Equal(first, oldest.JournalName);
			// A saved journal is a JSON array of blobs, and each blob's DataString holds the
			// message as a JSON string of its own.
			var blob = JArray.Parse(IOWriter.ReadDiskImage(oldest.JournalName)).Single();
			Assert.Equal("track", (string)blob["Endpoint"]);
			Assert.Equal(1, (int)blob["ApiRevision"]);
			Assert.Equal("Level Up", (string)JObject.Parse((string)blob["DataString"])["TrackId"]);

			// Deleting the oldest file makes the second one the oldest; with both gone, the lookup
			// for this key gives null.
			JournalManager.DeleteJournal(first);
			Assert.Equal(api.JournalName, JournalManager.GetOldestJournalFilenameFromConfigDirectory(key).JournalName);
			JournalManager.DeleteJournal(api.JournalName);
			Assert.Null(JournalManager.GetOldestJournalFilenameFromConfigDirectory(key));
		}

		[Fact]
		public void CrashEnvelopeCarriesTheExceptionAndLeavesOutIgnoredFields()
		{
			var json = JObject.Parse(RawException.GetRawException("player-1", Thrown("deck is empty"), Severity.Error).ToString());

			Assert.Equal("player-1", (string)json["LinkedIdentity"]);
			Assert.Equal("1.11.0-tree", (string)json["ClientVersion"]);
			Assert.False(string.IsNullOrEmpty((string)json["DeviceId"]));
			// The envelope has no ApiRevision, unlike the journal blobs in the test above.
			Assert.Null(json["ApiRevision"]);
			var report = json["RawStackTrace"];
			Assert.Equal("error", (string)report["WarningLevel"]);
			Assert.Equal("deck is empty", (string)report["BaseException"]["Message"]);
			var stackTrace = report["GatheredData"]["X-Xamarin-StackTrace"];
			Assert.Equal("InvalidOperationException", (string)stackTrace["type"]);
			// Frame 0 is the method that threw.
			Assert.Contains("Thrown", (string)stackTrace["frames"][0]["method"]);
		}

		[Fact]
		public void DisabledCollectionTypesAreLeftOutOfTheDeviceState()
		{
			// DisabledCollectionTypes is static, so it is set back to None in finally for the
			// other tests.
			Device.DisabledCollectionTypes = CollectionTypes.NetworkInfo;
			try {
				var state = JObject.Parse(TinyJson.Serialize(Device.PlatformServices.GetDeviceState()));
				Assert.Null(state["NetworkState"]);
				Assert.Null(state["MobileOperator"]);
				Assert.Equal("landscape", (string)state["DeviceOrientation"]);
			} finally {
				Device.DisabledCollectionTypes = CollectionTypes.None;
			}
		}

		[Fact]
		public async Task FailedPostKeepsTheJournalForTheNextSend()
		{
			// With status 500 the post fails, and the worker hands back WebPostFailed in its
			// result instead of throwing.
			using (var collector = new TestCollector(500)) {
				var key = NewKey();
				var api = new WebApi(key);
				var poster = new WebPoster45();
				api.SubmitTrackInformation("Room Built", null);

				var result = await new CommunicationWorker(key, new NetworkAvailability(poster), poster).QueueCommunication(api.TakeJournal());

				Assert.IsType<WebPostFailed>(result.Exception);
				// The failed journal comes back in QueuedJournal; adding its blobs to the cache
				// puts the unsent track into the next journal.
				api.AddBlobsToCache(result.QueuedJournal);
				Assert.True(api.HasCachedData());
				Assert.Contains("Room Built", api.TakeJournal().JsonRepresentation);
			}
		}

		[Fact]
		public void GameErrorAndExceptionOfAHostRunReachTheCollectorByTheProcessEnd()
		{
			using (var collector = new TestCollector(200)) {
				var folder = Path.Combine(Path.GetTempPath(), "dbm-insights-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(Path.Combine(folder, "storage"));
				// Stats the game cannot read: its StorageHelper logs an error and the exception.
				File.WriteAllText(Path.Combine(folder, "storage", "DBMGameProject.Storage.GameStats.json"), "not json {");
				var host = Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll");
				// The host runs as a separate process, from DOTNET_HOST_PATH or else dotnet, with
				// its storage and Android data in the new folder, so its reports must be sent
				// before that process exits.
				var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + host + "\"") {
					UseShellExecute = false,
					RedirectStandardInput = true
				};
				info.Environment["DBM_STORAGE_DIR"] = Path.Combine(folder, "storage");
				info.Environment["ANDROID_DATA"] = Path.Combine(folder, "android");
				using (var device = Process.Start(info)) {
					device.StandardInput.WriteLine("wait 1");
					device.StandardInput.WriteLine("quit");
					// A short wait and then quit end the run; the process gets one minute to exit.
					Assert.True(device.WaitForExit(60000));
				}

				// Posts made under the game's own key are unpacked into the messages held in each
				// blob's DataString.
				var messages = collector.Posts.Where(post => post.Key == global::DBM.Game.XAMARIN_INSIGHTS_KEY)
					.SelectMany(post => JArray.Parse(post.Value)).Select(blob => JObject.Parse((string)blob["DataString"])).ToList();
				Assert.Contains(messages, message => (string)message["TrackId"] == "[Crash] WaveServices.Storage.Read fails 8 times.");
				Assert.Contains(messages, message => (string)message["Source"] == "X-Handled-Exception" && ((string)message["RawStackTrace"]["BaseException"]["Message"]).Contains("not json"));
			}
		}

		[Fact]
		public void CrashReportOfTheLastRunIsSentOnTheNextStart()
		{
			using (var collector = new TestCollector(200)) {
				var key = NewKey();
				// The last run crashed: what Core.OnUnhandledException leaves on disk.
				var lastRun = new WebApi(key);
				lastRun.SubmitException(Thrown("hero escaped"), Severity.Error, "X-Unhandled-Exception");
				lastRun.Save();
				// An empty .note file, named by Core.GetResourceId for this key, marks the crash
				// report as pending.
				IOWriter.WriteDiskImage(Core.GetResourceId("xamPendingCrashReport", key, ".note"), "", CompressionMode.Uncompressed);

				var nextRun = new Core();
				bool? startupCrash = null;
				// The handler records whether the crash happened at startup and purges the pending
				// reports, which sends the saved journal while Initialize is still running.
				EventHandler<bool> pending = (sender, isStartupCrash) => {
					startupCrash = isStartupCrash;
					nextRun.PurgePendingCrashReports().Wait();
				};
				Xamarin.Insights.HasPendingCrashReport += pending;
				try {
					var poster = new WebPoster45();
					nextRun.Initialize(key, new WebApi(key), new NetworkAvailability(poster), poster);
				} finally {
					Xamarin.Insights.HasPendingCrashReport -= pending;
				}

				// False rather than null: the event was raised during Initialize, and the crash
				// was not flagged as a startup crash.
				Assert.False(startupCrash);
				var sent = collector.Posts.Single(post => post.Key == key);
				var crash = JArray.Parse(sent.Value).Single(blob => (string)blob["Endpoint"] == "crash");
				var report = JObject.Parse((string)crash["DataString"]);
				Assert.Equal("X-Unhandled-Exception", (string)report["Source"]);
				Assert.Equal("hero escaped", (string)report["RawStackTrace"]["BaseException"]["Message"]);
				// After the send, both the pending marker and the last run's journal file are gone
				// from the files folder.
				var files = Device.PlatformServices.GetDirectoryListing();
				Assert.DoesNotContain(files, file => file.EndsWith(key + ".note"));
				Assert.DoesNotContain(lastRun.JournalName, files);
			}
		}
	}
}
