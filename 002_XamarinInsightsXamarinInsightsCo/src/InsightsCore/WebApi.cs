using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     Turns the SDK's calls into messages in the current journal; the journal is taken for sending,
	///     saved to disk on request, and rolled over to disk when it grows past Resources.Numbers.MaxJournalSize.
	/// </summary>
	internal class WebApi
	{
		private readonly string apiKey;
		private readonly object syncRoot = new object();
		private Journal journal;

		public WebApi(string apiKey)
		{
			this.apiKey = apiKey;
			// Every journal gets a fresh name from the API key, so each one has its own file when
			// saved.
			journal = new Journal(JournalManager.NewJournalName(apiKey));
		}

		public string LinkedIdentity { get; set; }

		public string JournalName {
			// Locked because TakeJournal and Add replace the journal field from other threads.
			get { lock (syncRoot) return journal.JournalName; }
		}

		public Task SubmitExceptionAndSave(Exception exception, Insights.Severity warningLevel, string kind)
		{
			SubmitException(exception, warningLevel, kind);
			// The report is saved to disk before this returns, not left only in memory.
			return Save();
		}

		/// <param name="kind">"X-Handled-Exception" or "X-Unhandled-Exception", sent as the report's Source.</param>
		public void SubmitException(Exception exception, Insights.Severity warningLevel, string kind)
		{
			var report = RawException.GetRawException(LinkedIdentity, exception, warningLevel);
			report.Source = kind;
			Add(new ApiBlob(Resources.Api.Crash, report));
		}

		public void SubmitCrashBlob(byte[] blob, string type)
		{
			var data = new Dictionary<string, object> {
				{"DeviceId", Device.Id},
				{"LinkedIdentity", LinkedIdentity},
				{"Timestamp", Utilities.GetMillisecondsSinceEpoch()},
				{"Type", type},
				{"Blob", Convert.ToBase64String(blob)}
			};
			Add(new ApiBlob(Resources.Api.CrashBlob, 6, TinyJson.Serialize(data)));
		}

		public void SubmitIdentifyInformation(string uid, IDictionary<string, string> traits)
		{
			Add(new ApiBlob(Resources.Api.Identity, new Identity(uid, traits)));
		}

		public void SubmitTrackInformation(string id, IDictionary<string, string> table)
		{
			Add(new ApiBlob(Resources.Api.Track, new Track(LinkedIdentity, id, table)));
		}

		public void SubmitDeviceInfo(DeviceInfo deviceInfo)
		{
			Add(new ApiBlob(Resources.Api.Device, deviceInfo));
		}

		public bool HasCachedData()
		{
			lock (syncRoot)
				return journal.Count > 0;
		}

		/// <summary>
		///     Hands the current journal over for sending and starts a new one.
		/// </summary>
		public Journal TakeJournal()
		{
			lock (syncRoot) {
				var taken = journal;
				journal = new Journal(JournalManager.NewJournalName(apiKey));
				return taken;
			}
		}

		/// <summary>
		///     Takes back a journal that could not be sent; its messages go before the current ones.
		/// </summary>
		public void AddBlobsToCache(Journal unsent)
		{
			if (unsent == null)
				return;
			lock (syncRoot) {
				// Prepending keeps the unsent messages ahead of newer ones. Once the file is
				// deleted, those messages exist only in the current journal until it is saved
				// again.
				journal.Prepend(unsent);
				JournalManager.DeleteJournal(unsent.JournalName);
			}
		}

		/// <summary>
		///     Writes the current journal to disk, where it is found again if it is not sent in this run.
		/// </summary>
		public Task Save()
		{
			lock (syncRoot) {
				// An empty journal is never written.
				if (journal.Count > 0)
					journal.Save();
			}
			return Utilities.GetCompletedTask();
		}

		private void Add(ApiBlob blob)
		{
			// Runs before the lock is taken, so whatever work it does does not hold up other
			// callers.
			blob.LazyCacheDataString();
			lock (syncRoot) {
				journal.Add(blob);
				// Past the size limit the full journal is saved and replaced. TakeJournal never
				// returns the saved one; it stays on disk.
				if (journal.Size > Resources.Numbers.MaxJournalSize) {
					journal.Save();
					journal = new Journal(JournalManager.NewJournalName(apiKey));
				}
			}
		}
	}
}
