/*
 * Sends collected journals to the collector endpoint on a background task. QueueCommunication
 * allows one attempt at a time through the communicationQueued flag. It runs AttemptCommunication
 * on the thread pool and turns any exception into a Failure result that carries the journal, so
 * the caller can keep it. AttemptCommunication probes connectivity, drains older journal files
 * from the config directory oldest first, then posts the fresh journal's JSON. Connectivity is
 * checked again before each old journal and before the fresh data.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	class CommunicationWorker
	{
		private const int queueWaitTime = 5000;

		private readonly INetworkAvailability networkAvailability;

		private readonly IWebPoster webPoster;

		private bool communicationQueued;

		private readonly string apiKey;

		// The collector's address: INSIGHTS_API_URL when set.
		static private string ApiHost
		{
			// Read on every access, so a changed environment variable applies to the next probe or
			// post.
			get { return Environment.GetEnvironmentVariable("INSIGHTS_API_URL") ?? "https://api.telemetry.example/api"; }
		}

		/// <summary>
		/// Matches blank text or an empty JSON array such as "[]" or " [ ] ", so a journal with no
		/// entries is never posted.
		/// </summary>
		static private readonly Regex emptyJournal = new Regex(@"^\s*\[?\s*\]?\s*$");

        /// <summary>
        /// Success is a default value with both fields null; a failure carries the exception and
        /// the journal that was not delivered.
        /// </summary>
        public struct CommunicationResult
        {
            public Exception Exception;

            public Journal QueuedJournal;

            public static CommunicationResult Failure(Exception failure, Journal journal)
            {
                return new CommunicationResult
                {
                    Exception = failure,
                    QueuedJournal = journal
                };
            }


            public static CommunicationResult Success()
            {
                return new CommunicationResult();
            }
        };

	    /// <summary>
	    /// True from the moment QueueCommunication accepts a journal until its task finishes.
	    /// </summary>
	    public bool IsBusy
	    {
	        get { return communicationQueued; }
	    }

	    public CommunicationWorker(string apiKey)
	    :this(apiKey, new NetworkAvailability(Device.PlatformServices.CreateWebPoster()), Device.platformServices.CreateWebPoster())
	    {
			
	    }

	    public CommunicationWorker(string apiKey, INetworkAvailability networkAvailability)
	    :this(apiKey, networkAvailability, Device.platformServices.CreateWebPoster())
	    {
	    }

	    public CommunicationWorker(string apiKey, INetworkAvailability networkAvailability, IWebPoster webPoster)
	    {
	        this.networkAvailability = networkAvailability;
	        this.apiKey = apiKey;
	        this.webPoster = webPoster;
	    }



        /// <summary>
        /// While an attempt is running, this returns an already completed failure instead of
        /// waiting. The flag is cleared inside the task whether the attempt returned or threw.
        /// </summary>
        public Task<CommunicationResult> QueueCommunication(Journal upstreamedData)
		{
			if (communicationQueued) {
                return Utilities.GetCompletedTask(CommunicationResult.Failure(new Exception("Communication already queued."), upstreamedData));
			}

			communicationQueued = true;

		    return Task.Run(() =>
		    {
                CommunicationResult result;
		        try
		        {
		            result = AttemptCommunication(upstreamedData);
		        }
		        catch (Exception ex)
		        {
		            result = CommunicationResult.Failure(ex, upstreamedData);
		        }
                communicationQueued = false;

		        return result;
		    });
		}

		/// <summary>
		/// Skips empty payloads. When the platform supports compression, the UTF-8 bytes are
		/// gzipped into memory and posted as GZip; otherwise the string is posted uncompressed.
		/// </summary>
		private void SendData(string data)
		{

			if (String.IsNullOrWhiteSpace(data) || emptyJournal.IsMatch (data)) {
				return;
			}
			if (Device.PlatformServices.IsCompressedStreamSupported ()) {
				using (var memstream = new MemoryStream ()) {
					var gzip = Device.PlatformServices.GetCompressedStream (memstream, CompressionMode.Compress);
					byte[] rawData = Encoding.UTF8.GetBytes (data);
					gzip.Write (rawData, 0, rawData.Length);
					gzip.Flush ();
					// The compressed stream is disposed before the buffer is read so its last
					// bytes are written; when the platform returns memstream itself, the using
					// block disposes it.
					if (gzip != memstream)
						gzip.Dispose ();

					SendData (memstream.ToArray (), CompressionType.GZip);
				}
			} else {
				string endpoint = string.Format ("{0}/{1}?apikey={2}", ApiHost, "collected", apiKey);
				webPoster.WebPostString (endpoint, data, CompressionType.None);
			}
		}

		private void SendData(byte[] data, CompressionType compressionType)
		{
            if (data.Length < 1)
                return;
			// Endpoint has the form "{ApiHost}/collected?apikey={apiKey}", the same as the
			// uncompressed path above.
			string endpoint = string.Format ("{0}/{1}?apikey={2}", ApiHost, "collected", apiKey);
			webPoster.WebPostBytes (endpoint, data, compressionType);
		}

		/// <summary>
		/// Returns false as soon as the network is reported inactive. Each journal is deleted after
		/// it is posted, and the one named skipJournalFilename is deleted without being posted. The
		/// loop ends because every file is removed before the next lookup. If a post throws, that
		/// file is kept and the exception propagates.
		/// </summary>
		public bool SendOldJournals(string skipJournalFilename)
		{
			if (!networkAvailability.IsActive)
				return false;

			var journalFilename = JournalManager.GetOldestJournalFilenameFromConfigDirectory(apiKey);
			while (journalFilename != null)
			{
				if (journalFilename.JournalName != skipJournalFilename)
				{
					if (!networkAvailability.IsActive)
						return false;

				    Device.PlatformServices.LogDebug("sending old data to insights: " + journalFilename.JournalName);
					var journalRawData = IOWriter.ReadRawDiskImage(journalFilename.JournalName);
					// Raw bytes are sent as stored; only a ".gz" suffix decides whether they are
					// labelled GZip.
					SendData(journalRawData, journalFilename.JournalName.EndsWith(".gz") ? CompressionType.GZip : CompressionType.None);
				}

				JournalManager.DeleteJournal (journalFilename.JournalName);

			    journalFilename = JournalManager.GetOldestJournalFilenameFromConfigDirectory(apiKey);
            }

		    return true;
		}

		private CommunicationResult AttemptCommunication (Journal upstreamedData)
		{
			// Probes ApiHost first so that IsActive reflects the current connection.
			networkAvailability.TestCommunication(ApiHost);
			if (networkAvailability.IsActive) {
				if (SendOldJournals (upstreamedData.JournalName)) {
					// re-test connectivity in case it went away while we were sending an enormous block of old data
					if (networkAvailability.IsActive) {
						// send the fresh data
						if (upstreamedData != null && upstreamedData.Count > 0) {
							try
							{
							    Device.PlatformServices.LogDebug("sending fresh data to insights: " + upstreamedData.JournalName);
								SendData(upstreamedData.JsonRepresentation);
							}
							catch(Exception e)
							{
							    return CommunicationResult.Failure(e, upstreamedData);
							}
						}
						Device.PlatformServices.LogDebug ("Data sent without exception");
                        return CommunicationResult.Success();
					}
				}
			}

			// Reached when the probe fails, when old journals were interrupted, or when the
			// network dropped after them.
			return CommunicationResult.Failure(new Exception(networkAvailability.IsActiveReason), upstreamedData);
		}
	}
}
