using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     Journal files are named "xamJournal-{13-digit ms}{6-digit counter}-{apiKey}.gz" (".json" when gzip is not
	///     supported), so that their names sort oldest first.
	/// </summary>
	internal static class JournalManager
	{
		private const string Prefix = "xamJournal-";
		/// <summary>
		/// 13 digits of milliseconds plus 6 counter digits.
		/// </summary>
		private const int StampLength = 19;
		private static long counter;

		public static string NewJournalName(string apiKey)
		{
			// Example: milliseconds 1400000000000 and counter 42 give
			// "xamJournal-1400000000000000042". The modulo keeps the counter at six digits and
			// wraps it to 0 after 999999.
			var stamp = string.Format("{0}{1:D13}{2:D6}", Prefix, Utilities.GetMillisecondsSinceEpoch(), Interlocked.Increment(ref counter) % 1000000);
			return Core.GetResourceId(stamp, apiKey, Device.PlatformServices.IsCompressedStreamSupported() ? ".gz" : ".json");
		}

		/// <returns>The oldest journal of this api key on disk, or null.</returns>
		public static Journal GetOldestJournalFilenameFromConfigDirectory(string apiKey)
		{
			var name = Device.PlatformServices.GetDirectoryListing()
				.Select(Path.GetFileName)
				.Where(file => IsJournalOf(file, apiKey))
				.OrderBy(file => file, StringComparer.Ordinal)
				.FirstOrDefault();
			return name == null ? null : new Journal(name);
		}

		public static void DeleteJournal(string journalName)
		{
			Device.PlatformServices.DeleteFile(journalName);
		}

		private static bool IsJournalOf(string file, string apiKey)
		{
			// Names too short to hold a stamp are skipped. This also keeps Substring in range.
			if (!file.StartsWith(Prefix, StringComparison.Ordinal) || file.Length <= Prefix.Length + StampLength)
				return false;
			var rest = file.Substring(Prefix.Length + StampLength);
			// Only an exact key match counts, so journals of a key that merely shares a prefix are
			// not picked up.
			return rest == "-" + apiKey + ".gz" || rest == "-" + apiKey + ".json";
		}
	}
}
