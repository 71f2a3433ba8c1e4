using System.Collections.Generic;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     A batch of messages waiting to be sent, kept on disk under JournalName (".gz": gzip) when saved.
	///     Its JSON is an array of ApiBlobs: {"ApiRevision":n,"Endpoint":"track","DataString":"{envelope}"}.
	/// </summary>
	internal class Journal
	{
		/// <summary>
		/// The ".gz" ending decides whether Save compresses.
		/// </summary>
		public readonly string JournalName;

		private readonly List<ApiBlob> blobs = new List<ApiBlob>();
		/// <summary>
		/// Counts the characters of each DataString. It is not the JSON length and not the size on
		/// disk.
		/// </summary>
		private int size;

		public Journal(string journalName)
		{
			JournalName = journalName;
		}

		public int Count {
			get { lock (blobs) return blobs.Count; }
		}

		/// <summary>
		///     The characters of the messages' data strings.
		/// </summary>
		public int Size {
			get { lock (blobs) return size; }
		}

		public string JsonRepresentation {
			// The list is serialized under the lock, so an Add cannot change it in the middle of
			// writing.
			get { lock (blobs) return TinyJson.Serialize(blobs); }
		}

		public void Add(ApiBlob blob)
		{
			lock (blobs) {
				blobs.Add(blob);
				size += blob.DataString.Length;
			}
		}

		/// <summary>
		///     Puts an older journal's messages before this one's.
		/// </summary>
		public void Prepend(Journal older)
		{
			// The older journal is locked first, then this one. Keep that order anywhere two
			// journals are locked together.
			lock (older.blobs)
			lock (blobs) {
				// The older messages go to the front, so they stay ahead of the newer ones.
				blobs.InsertRange(0, older.blobs);
				size += older.size;
			}
		}

		public void Save()
		{
			IOWriter.WriteDiskImage(JournalName, JsonRepresentation, JournalName.EndsWith(".gz") ? CompressionMode.Compress : CompressionMode.Uncompressed);
		}
	}
}
