using System;
using Xamarin.InsightsCore.States;
using System.IO;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Unless DoNotHash is set, only the hash of the data is written to disk, so ToString returns
	/// "" after reloading.
	/// </summary>
	class CachedString
	{
		public delegate void SavedEventHandler(object sender);
		public event SavedEventHandler FlushedToDisk;

		private string hash;
		private string cache;
		private readonly string id;

		private object lockObj = new object ();

		private volatile bool flushQueued;
		public readonly bool DoNotHash;

		public CachedString(string id, bool doNotHash = false)
		{

		    cache = "";
		    DoNotHash = doNotHash;
			// On a failed read the state stays empty; non-missing-file errors also delete the
			// file.
			lock (lockObj) {
				try {
					if(DoNotHash)
						cache = IOWriter.ReadDiskImage(id);
					else
						hash = IOWriter.ReadDiskImage(id);
				} catch (System.IO.FileNotFoundException) {
					hash = cache = "";
				} catch (System.IO.IOException) {
					hash = cache = "";
					Device.PlatformServices.DeleteFile(id);
				} catch (Exception e) {
					Device.PlatformServices.LogWarning(string.Format ("Unexpected exception when reading disk image ({0}): {1}", id, e.Message));
					hash = cache = "";
					Device.platformServices.DeleteFile(id);
				}
			}

			flushQueued = false;

			this.id = id;
		}

		public override string ToString()
		{
			return cache;
		}

		/// Update the contents of the cached string, and then flush to disk if necessary.
		public bool Update(string data, bool sync = false)
		{
			lock (lockObj) {
				if (!DoNotHash) {
					string newHash = ComputeHash (data);
					// An unchanged hash means no write, and false is returned.
					if (string.Compare (newHash, hash) == 0) {
						// note that data just isn't necessarily cached yet, and that's fine
						return false;
					}

					hash = newHash;
				}

				cache = data;
				if (sync) {
					// A sync write happens at once and never raises FlushedToDisk.
					FlushToDisk (false);
				} else {
					QueueFlush ();
				}
			}

			return true;
		}

		/// <summary>
		/// Verify that we will flush to disk within a second.
		/// </summary>
		private void QueueFlush()
		{
			// At most one delayed flush is pending, and updates within that second share it.
			if (flushQueued) {
				return;
			}

			flushQueued = true;

			Utilities.Delay (1000).ContinueWith(task =>
				{
					FlushToDisk(true);

					// Cleared only after writing, so updates made during the write may not queue
					// another flush.
					flushQueued = false;
					return;
				}
			);

		}

		/// Flush to disk cache.
		private void FlushToDisk(bool fireEvent)
		{
			lock (lockObj) {
				// Flush to disk cache.
				IOWriter.WriteDiskImage (id, DoNotHash ? cache : hash, CompressionMode.Uncompressed);

				if (fireEvent && FlushedToDisk != null) {
					FlushedToDisk (this);
				}
			}
		}

		private static string ComputeHash(string data)
		{
			return Device.PlatformServices.GenerateHash (data);
		}
	}
}
