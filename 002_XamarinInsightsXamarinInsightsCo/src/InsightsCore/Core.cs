/*
 * Core coordinates the library's data flow. Public calls and platform events pass through
 * DoChecks, hand their data to WebApi for journaling, and then call
 * GetLatestJournalAndQueueCommunication, which schedules one delayed upload through
 * CommunicationWorker. Initialize must run first, because WebApi stays null until then and
 * DoChecks throws while it is null. The disable flags are shared by every entry point, and the
 * upload-scheduling state is guarded by communicationWorkerLock. With Insights.DebugModeKey, the
 * debug stub classes at the end of the file replace the real poster and network availability,
 * every disable flag is set, and no platform handlers are attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// Device.Core creates one instance lazily, and every tracking method depends on Initialize
	/// having assigned WebApi first.
	/// </summary>
	internal class Core
	{
		/// <summary>
		///     Create a new instance of Core
		/// </summary>
		public Core()
		{
			// OnUnhandledException compares against this timestamp to tell a startup crash (under
			// 5000 ms since construction) from a later one.
			startupTime = Utilities.GetMillisecondsSinceEpoch ();
			DisableExceptionCatching = false;
			disableDataCommunication = false;
			silentDisable = false;
			disableCollection = false;
		}


		/// <summary>
		///     Turns off all communication with host if true
		/// </summary>
		private bool ClientDebugMode {
			get { return this.clientDebugMode; }
			// Setting true forces all four disable flags on, while setting false clears only
			// clientDebugMode and leaves those flags as they were.
			set {
				if (value) {
					this.silentDisable = true;
					this.disableCollection = true;
					this.disableDataCommunication = true;
					this.DisableExceptionCatching = true;
				}
				this.clientDebugMode = value;
			}
		}


		/// <summary>
		///     Enable communication if 'OnCommunication' is set to false
		/// </summary>
		public bool ForceDataCommunication {
			// This reads networkAvailability, which Initialize assigns, so it needs Initialize
			// first, and in debug mode it reads false whatever the underlying value is.
			get { return !this.ClientDebugMode && this.networkAvailability.ForceCommunication; }
			set {
				if (this.ClientDebugMode)
					return;
				this.networkAvailability.ForceCommunication = value;
			}
		}


		/// <summary>
		///     Prevents Insights from collecting any additional data
		/// </summary>
		public bool DisableCollection {
			get { return this.disableCollection; }
			set { this.disableCollection = value; }
		}


		/// <summary>
		///     Prevents Insights from sending up any additional data (this is the same as OnCommunication = false)
		/// </summary>
		public bool DisableDataCommunication {
			get { return this.disableDataCommunication; }
			set {
				// The flag is stored even in debug mode, but network availability is changed only
				// outside it, and re-enabling starts a queue attempt so journal data cached while
				// communication was off gets sent.
				this.disableDataCommunication = value;
				if (this.ClientDebugMode)
					return;
				this.networkAvailability.IsActive = !value;
				if (!value)
					this.GetLatestJournalAndQueueCommunication ();
			}
		}


		/// <summary>
		///     This is a safe mode only.  If set to true, Insights will throw all Exceptions it catches found instead of catching
		///     quietly.
		///     This is generally only used by Insights Development team.
		/// </summary>
		public bool DisableExceptionCatching { get; set; }

		public string UserIdentity {
			get { return this.userIdentity; }
			set {
				this.userIdentity = value;
				// The identity is mirrored into WebApi, so setting it before Initialize fails on
				// the null WebApi.
				this.WebApi.LinkedIdentity = this.userIdentity;
			}
		}

		#region ClientEnvironment 

		/// <summary>
		/// This stays null until Initialize, and its null state is the "not initialized" signal
		/// used by DoChecks and by the re-entry guard in Initialize.
		/// </summary>
		internal WebApi WebApi;

		#endregion

		private readonly long startupTime;

		/// <summary>
		/// These fields are volatile because upload continuations and platform event handlers read
		/// them from other threads.
		/// </summary>
		private volatile string apiKey;
		private volatile bool disableCollection;
		private volatile bool disableDataCommunication;
		private volatile bool silentDisable;
		private volatile bool clientDebugMode;
		private volatile INetworkAvailability networkAvailability;
		private volatile CommunicationWorker communicationWorker;
		private volatile string userIdentity = "";
		private readonly object communicationWorkerLock = new object();
		/// <summary>
		/// This is true from the moment an upload is scheduled until its continuation finishes, and
		/// while it is true further scheduling requests get the pending task instead of a new one.
		/// </summary>
		private bool communicationQueued;
		private Task communicationTask;


		/// <summary>
		///     Checks client state and throws exceptions of pre-request conditions are not met
		/// </summary>
		/// <returns>If true, callers should immediately silently exit, doing no work</returns>
		private bool DoChecks()
		{
			// In debug mode both silentDisable and disableCollection are true, so every caller of
			// DoChecks returns early.
			if (WebApi == null)
				throw new InsightsIsNotInitialized();
			return this.silentDisable || this.DisableCollection;
		}

		#region Initialization

		private void HandleInternalException ( object source , PortableUnhandledExceptionEventArgs arguments )
		{
			var exception = arguments.Exception;
			if ( DoChecks ( ) )
				return;

			// silentDisable makes every later DoChecks return true, but the exception that
			// triggered the disable is still submitted below.
			if ( arguments.DisableInsights ) {
				silentDisable = arguments.DisableInsights;
				Device.PlatformServices.LogWarning ( "Internal Exception Detected - Insights is now disabling itself: " + exception );
			} else {
				Device.PlatformServices.LogDebug ( "Internal Exception Detected: " + exception );
			}

			// Wait blocks the thread that raised the event until the submission task completes.
			WebApi.SubmitExceptionAndSave ( exception , Insights.Severity.Error , "X-Unhandled-Exception" ).Wait ( );
		}


		public void Initialize(string clientApiKey)
		{
			//no data will be send if empty key is provided
			if ( String.IsNullOrWhiteSpace ( clientApiKey ) ) {
				throw new InvalidInitialization ( "ApiKey is empty" );
			}

			//if key is the debug key trigger the debug modes
			IWebPoster webPoster;
			INetworkAvailability networkAvailability;
			// The debug key swaps in stubs that discard posts and report communication as
			// available.
			if (clientApiKey == Insights.DebugModeKey) {
				webPoster = new DebugModeWebPoster ();
				networkAvailability = new DebugNetworkAvailability ();
			} else {
				webPoster = Device.PlatformServices.CreateWebPoster ( );
				networkAvailability = new NetworkAvailability ( webPoster );
			}

			Initialize ( clientApiKey , new WebApi ( clientApiKey ) , networkAvailability , webPoster );
		}

		internal static string GetResourceId ( string baseId , string apiKey , string suffix = ".hash" )
		{
			return string.Format ( "{0}-{1}{2}" , baseId , apiKey , suffix );
		}


		public void Initialize(string apikey, WebApi webApi, INetworkAvailability givenNetworkAvailability, IWebPoster webPoster, bool blockOnStartupCrashes = false)
		{
			// Only the first successful Initialize takes effect, and a later call with a different
			// key is ignored.
			if (this.WebApi != null)
				return;
			this.apiKey = apikey;
			this.WebApi = webApi;
			this.networkAvailability = givenNetworkAvailability;
			this.communicationWorker = new CommunicationWorker(this.apiKey, this.networkAvailability, webPoster);


			// ClientDebugMode is set after the worker exists, and returning here in debug mode
			// skips every handler hookup, the "Started" event and the crash-marker scan.
			this.ClientDebugMode = this.apiKey == Insights.DebugModeKey;
			if (this.ClientDebugMode)
				return;
			SetupUnhandledExceptionHandlers ( );
			this.SetupPlatformServices ( );
			this.Track("X-App-State", "status", "Started");


			MessageBus.AddListener(MessageBusEvent.SendDeviceInfo, delegate { DeviceInfoCheck(); });
			// Device info is submitted once 5000 ms after startup and again each time the message
			// bus raises SendDeviceInfo.
			Utilities.Delay(5000).ContinueWith(task => DeviceInfoCheck());

			if (blockOnStartupCrashes) {
				// This handler is subscribed before CheckForPendingCrashReports runs, so it sees
				// the event raised from there, and Wait blocks that thread until the purge
				// finishes.
				Insights.HasPendingCrashReport += (sender, isStartupCrash) => {
					if (isStartupCrash) {
						Insights.PurgePendingCrashReports ( ).Wait ( );
					}
				};
			}

			this.CheckForPendingCrashReports();
		}

		private void CheckForPendingCrashReports()
		{
			// The listing is scanned for the empty marker files that OnUnhandledException writes,
			// matched by suffix.
			var files = Device.platformServices.GetDirectoryListing();
			bool pendingCrashFound = false, startupCrashFound = false;
			var pendingToken = GetResourceId("xamPendingCrashReport", this.apiKey, ".note");
			var pendingStartToken = GetResourceId("xamPendingStartupCrashReport", this.apiKey, ".note");
			foreach (var file in files) {
				if (file.EndsWith(pendingToken))
					pendingCrashFound = true;
				if (file.EndsWith(pendingStartToken)) {
					startupCrashFound = true;
					// The scan stops at the first startup marker, so a regular marker listed after
					// it is not seen in this pass.
					break;
				}
			}
			// The event reports whether a startup crash was found, and the markers are then
			// deleted so each crash is announced once.
			if (pendingCrashFound || startupCrashFound)
				Insights.InvokeHasPendingCrashReport(startupCrashFound);
			if (pendingCrashFound)
				Device.platformServices.DeleteFile(pendingToken);
			if (startupCrashFound)
				Device.PlatformServices.DeleteFile(pendingStartToken);
		}

		private void SetupUnhandledExceptionHandlers()
		{
			Device.PlatformServices.InternalException += HandleInternalException;
			Device.PlatformServices.UnhandledException += this.PlatformServicesOnUnhandledException;
			global::System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
		}

		private void SetupPlatformServices()
		{
			Device.PlatformServices.BackgroundStateChange += (sender, change) => OnBackgroundStateChange(change.IsBackgrounded);
			Device.PlatformServices.Terminating += (source, args) => this.OnTerminating();
			Device.PlatformServices.NewCrashBlob += this.OnNewCrashBlob;
			Device.PlatformServices.NetworkChanged += this.OnNetworkChanged;
			Device.PlatformServices.TrackEvent += this.PlatformServicesOnTrackEvent;
			// Ready is called only after every handler above has been attached.
			Device.PlatformServices.Ready();
		}

		private void PlatformServicesOnTrackEvent(object sender, PortableTrackEventArgs portableTrackEventArgs) {
			Track(portableTrackEventArgs.ID, portableTrackEventArgs.Data);
		}

		private void OnNetworkChanged(object sender, FuzzyNetworkChangeEventArgs fuzzyNetworkChangeEventArgs)
		{
			var state = fuzzyNetworkChangeEventArgs.State;
			// The new state is stored in network availability before the change is tracked and an
			// upload is queued.
			this.networkAvailability.NetworkState = state;
			var genericNetwork = "";
			switch (state)
			{
				case FuzzyNetworkState.Unlimited:
					genericNetwork = "wifi";
					break;
				case FuzzyNetworkState.Limited:
					genericNetwork = "cellular";
					break;
				case FuzzyNetworkState.Expensive:
					genericNetwork = "roaming";
					break;
				// For example, Limited maps to "cellular", and any state not listed, such as None,
				// becomes "unavailable".
				default:
					genericNetwork = "unavailable";
					break;
			}
			var extraData = new Dictionary<string, string> {
				{"genericStatus", genericNetwork},
				{"detailedStatus", fuzzyNetworkChangeEventArgs.DetailedNetworkType}
			};
			this.Track("X-Network-Change", extraData);
			// This is reached even when Track returned early, because the upload queue is not
			// itself gated by DoChecks.
			this.GetLatestJournalAndQueueCommunication();
		}

		private void OnNewCrashBlob(object source, PortableCrashBlobEventArgs args)
		{
			if (DoChecks())
				return;
			var blob = args.Blob;
			var blobType = args.BlobType;
			try {
				this.WebApi.SubmitCrashBlob ( blob , blobType );
			} catch ( Exception exception ) {
				// Submission errors go to EmitInternalException and do not propagate back to the
				// platform event source.
				Device.PlatformServices.EmitInternalException ( exception );
			}
		}

		#endregion

		#region Communication Handling

		private Task GetLatestJournalAndQueueCommunication(int queueTime = -1)
		{
			// This first test runs outside the lock, so the check under the lock below repeats the
			// queued test before claiming the slot.
			if (this.disableDataCommunication || this.communicationWorker.IsBusy || this.communicationQueued) {
				lock (this.communicationWorkerLock)
					return this.communicationTask ?? Utilities.GetCompletedTask ( );
			}

			lock (this.communicationWorkerLock) {
				if (this.communicationQueued)
					return this.communicationTask ?? Utilities.GetCompletedTask ( );
				this.communicationQueued = true;
			}

			// A negative queueTime means the default 5000 ms delay, and 0 (used by OnTerminating
			// and PurgeAllPendingData) starts almost immediately.
			this.communicationTask = Utilities.Delay ( queueTime < 0 ? 5000 : queueTime ).ContinueWith ( task => {
				var tryAgain = false;
				if (this.WebApi.HasCachedData()) {
					// .Result blocks the continuation until the worker finishes posting the
					// journal it was handed.
					CommunicationWorker.CommunicationResult result = this.communicationWorker.QueueCommunication ( this.WebApi.TakeJournal ( ) ).Result;
					if (result.Exception != null) {
						Device.PlatformServices.LogWarning ( "Could not post to webapi: " + result.Exception.Message );
						// On failure, the journal that was taken is put back into the cache so the
						// next scheduled upload retries it.
						this.WebApi.AddBlobsToCache ( result.QueuedJournal );
					} else if (this.WebApi.HasCachedData()) {
						tryAgain = true;
					}
				}
				// The slot is released before the retry, otherwise the recursive call would see
				// communicationQueued and return without scheduling.
				lock (this.communicationWorkerLock) {
					this.communicationQueued = false;
					this.communicationTask = null;
				}

				if (tryAgain)
					this.GetLatestJournalAndQueueCommunication();
			} );
			return this.communicationTask;
		}

		private Task GetLatestJournalAndBeginCommunication() { return GetLatestJournalAndQueueCommunication(0); }

		#endregion

		#region API Helpers

		/// <summary>
		///     Called once at beginning of application to identify the user
		/// </summary>
		public void Identify ( string uid , string key , string value )
		{
			Identify(uid, new Dictionary<string, string> {
				{key, value}
			});
		}

		/// <summary>
		/// A null uid means "attach data to the current identity" and is refused until an identity
		/// exists. For example, Identify(null, d) at first only warns, but after Identify("u1",
		/// ...) it submits d for "u1". A blank non-null uid is always refused.
		/// </summary>
		public void Identify(string uid, IDictionary<string, string> data)
		{
			if (DoChecks())
				return;
			if (uid == null && string.IsNullOrWhiteSpace(UserIdentity)) {
				Device.PlatformServices.LogWarning("Initial Identify cannot be called with null identifier");
				return;
			}
			if (uid != null && string.IsNullOrWhiteSpace(uid)) {
				Device.PlatformServices.LogWarning("Identify cannot be called with empty identifier");
				return;
			}
			UserIdentity = uid ?? UserIdentity;
			this.WebApi.SubmitIdentifyInformation(UserIdentity, data);
		    GetLatestJournalAndQueueCommunication();
		}

		public void SanatizeTrackData(ref IDictionary<string, string> data)
		{
			// Each reserved key is removed in place, and keys the dictionary lacks are skipped by
			// Remove.
			foreach (var reservedKeyword in Resources.Strings.ReservedTrackKeywords)
				data.Remove(reservedKeyword);
		}

		private void Track(string uid, string key, string value)
		{
			Track(uid, new Dictionary<string, string> {
				{key, value}
			});
		}

		public void Track(string uid, IDictionary<string, string> table = null)
		{
			if (DoChecks())
				return;
			if (string.IsNullOrWhiteSpace(uid)) {
				Device.PlatformServices.LogWarning("Track called with null identifier");
				return;
			}
			// The copy keeps later changes to the caller's dictionary out of the submitted data,
			// and a null table stays null.
			var tableCopy = table != null ? new Dictionary<string, string> ( table ) : null;
			this.WebApi.SubmitTrackInformation(uid, tableCopy);
			this.GetLatestJournalAndQueueCommunication();
		}

		public ITrackHandle TrackTime(string uid, IDictionary<string, string> table = null)
		{
			// When disabled, the handle gets a null callback, so stopping it submits nothing here.
			if (DoChecks())
				return new TrackHandle(uid, table, null);
			if (string.IsNullOrWhiteSpace(uid))
				Device.PlatformServices.LogWarning ( "Track called with null identifier" );

			var tableCopy = table != null ? new Dictionary<string, string> ( table ) : null;
			// A blank uid only warns at this point, and the callback then drops the submission.
			// The uid and table submitted come from the handle's event args.
			return new TrackHandle (uid , tableCopy , (source , args) => {
				if ( string.IsNullOrWhiteSpace ( uid ) )
					return;
				this.WebApi.SubmitTrackInformation ( args.Uid , args.Table );
				this.GetLatestJournalAndQueueCommunication ( );
			} );
		}

		/// <summary>
		///     This is called after API is fully initialize and attempts to send any saved crash reports
		/// </summary>
		public Task PurgePendingCrashReports()
		{
			// Exceptions from SendOldJournals are discarded, so they never fault the returned
			// task.
			return Task.Factory.StartNew ( ( ) => {
				try {
					communicationWorker.SendOldJournals(WebApi.JournalName);
				} catch ( Exception ) {
				}
			} );
		}

		public Task PurgeAllPendingData() {
			// This asks for an immediate upload, but when one is already pending the existing,
			// possibly delayed, task is returned instead.
			return GetLatestJournalAndBeginCommunication();
		}

		public void SubmitException(Exception exception = null, Insights.Severity warningLevel = Insights.Severity.Warning)
		{
			if (DoChecks())
				return;
			if (exception == null)
				return;
			try {
				this.WebApi.SubmitException(exception, warningLevel, "X-Handled-Exception");
			} catch (Exception submitException) {
				Device.PlatformServices.EmitInternalException(submitException);
			}
			// The upload is queued even when the submission threw.
			GetLatestJournalAndQueueCommunication();
		}

		public void SubmitException(Exception exception, IDictionary extraData, Insights.Severity warningLevel = Insights.Severity.Warning)
		{
			if (DoChecks())
				return;
			if (exception == null)
				return;
			if (extraData != null) {
				foreach (DictionaryEntry item in extraData) {
					// A duplicate key keeps the exception's existing value and only logs a
					// warning. For example, with Data["id"]=1 and extraData "id"=2, the value
					// stays 1. The caller's exception object is modified here.
					if (exception.Data.Contains(item.Key))
						Device.PlatformServices.LogWarning(string.Format("An element with Key = \"{0}\" already exists in the submitted Exceptions .Data dictionary", item.Key));
					else
						exception.Data.Add(item.Key, item.Value);
				}
			}
			try {
				SubmitException(exception, warningLevel);
			} catch (Exception submitException) {
				Device.PlatformServices.EmitInternalException(submitException);
			}
		}

		public void SubmitException(Exception exception, string key, string value, Insights.Severity warningLevel = Insights.Severity.Warning)
		{
			// Passing a Dictionary<string,string> as IDictionary selects the extraData overload.
			SubmitException(exception, new Dictionary<string, string> {{key, value}}, warningLevel);
		}

		public void ReportCrashBlob(byte[] blob, string type)
		{
			if (DoChecks())
				return;
			try {
				// Unlike the other submit methods, this one does not queue an upload.
				this.WebApi.SubmitCrashBlob(blob, type);
			} catch (Exception submitException) {
				Device.PlatformServices.EmitInternalException(submitException);
			}
		}

		#endregion

		#region Event Handlers

		private void OnBackgroundStateChange(bool backgroundState)
		{
			try {
				var appState = backgroundState ? "Background" : "Resumed";
				// There is no DoChecks at this level, so Save and the upload queue below still run
				// when collection is disabled, and only Track is skipped.
				this.Track("X-App-State", "status", appState);
			} catch (Exception exception) {
				Device.PlatformServices.EmitInternalException(exception);
			}
			this.WebApi.Save();
			this.GetLatestJournalAndQueueCommunication();
		}

		private void OnTerminating()
		{
			if (DoChecks())
				return;
			try {
				Track("X-App-State", "status", "Terminated");
				// The save is awaited before the immediate upload is queued, and that upload
				// itself is not awaited.
				this.WebApi.Save().Wait();
			} catch (Exception exception) {
				Device.PlatformServices.EmitInternalException(exception);
			}
			GetLatestJournalAndQueueCommunication(0);
		}

		private void DeviceInfoCheck()
		{
			if (DoChecks())
				return;
			WebApi.SubmitDeviceInfo ( new DeviceInfo ( this.UserIdentity , Device.PlatformServices.GetDeviceInfoData ( ) ) );
			Device.PlatformServices.LogDebug ( "Generated DeviceInfo and sending to insights" );
			GetLatestJournalAndQueueCommunication();
		}

		internal Task Save()
		{
			return WebApi.Save ( );
		}

		/// <summary>
		///     For internal use only.  Handles write crashes
		/// </summary>
		internal void OnUnhandledException(Exception exception)
		{
			if (DoChecks())
				return;
			if (DisableExceptionCatching)
				return;
			// Markers are chosen by age since construction: a crash at 3200 ms writes the startup
			// marker, and one at 7000 ms writes the regular marker. Their content is empty because
			// only their existence is checked.
			if (Utilities.GetMillisecondsSinceEpoch() - startupTime < 5000)
				IOWriter.WriteDiskImage(GetResourceId("xamPendingStartupCrashReport", this.apiKey, ".note"), "",
					CompressionMode.Uncompressed);
			else
				IOWriter.WriteDiskImage(GetResourceId("xamPendingCrashReport", this.apiKey, ".note"), "", CompressionMode.Uncompressed);
			Track("X-App-State", "status", "Crashed");
			WebApi.SubmitException ( exception , Insights.Severity.Error , "X-Unhandled-Exception" );
			// The save blocks so the crash data is written before this handler returns.
			WebApi.Save().Wait();
		}
		#endregion

		private void PlatformServicesOnUnhandledException(object sender, PortableUnhandledExceptionEventArgs portableUnhandledExceptionEventArgs)
		{
			if (DoChecks())
				return;
			// The handler unsubscribes itself first, so only the first unhandled exception is
			// processed this way.
			Device.PlatformServices.UnhandledException -= this.PlatformServicesOnUnhandledException;
			var nativeException = portableUnhandledExceptionEventArgs.Exception;
			this.OnUnhandledException(nativeException);
		}

		private void TaskSchedulerOnUnobservedTaskException(object sender, global::System.Threading.Tasks.UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
		{
			if (DoChecks())
				return;
			// The handler removes itself the same way, so only the first unobserved task exception
			// is reported.
			global::System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= this.TaskSchedulerOnUnobservedTaskException;
			OnUnhandledException(unobservedTaskExceptionEventArgs.Exception);
		}
	}

	#region DebugMode Classes
	/// <summary>
	/// Reports 0 elapsed milliseconds whatever calls are made.
	/// </summary>
	internal class DebugModeStopWatch : IStopwatch {
		public void Start ( ) {
		}

		public void Stop ( ) {
		}

		public void Restart ( ) {
		}

		public long ElapsedMilliseconds {
			get { return 0; }
		}
	}

	/// <summary>
	/// Every post is discarded, and TestPing returns keys only for the flags that are set, which
	/// the constructor leaves false, so it returns an empty dictionary by default.
	/// </summary>
	internal class DebugModeWebPoster : IWebPoster {
		public bool ShouldReturnPingTrue;
		public bool ShouldReturnNewDeviceInfoRequest;

		public DebugModeWebPoster() {
			ShouldReturnPingTrue = false;
			ShouldReturnNewDeviceInfoRequest = false;
		}

		public void WebPostBlob(string host, string apikey, ApiBlob blob) {
		}

		public void WebPostString(string endpoint, string json, CompressionType compressionType = CompressionType.None) {
		}

		public void WebPostBytes(string endpoint, byte[] data,
			CompressionType compressionType = CompressionType.None) {
		}

		public IDictionary<string, string> TestPing(string host) {
			var dict = new Dictionary<string, string>();
			if (ShouldReturnPingTrue)
				dict["X-Pong"] = "";
			if (ShouldReturnNewDeviceInfoRequest)
				dict["X-Request-DeviceInfo"] = "";
			return dict;
		}

		public void WebPostStringWithCallback(string endpoint, string message, WebPostBlobWithCallbackCallback callback) {
		}
	}

	/// <summary>
	/// The stack trace comes straight from the exception, with no extra data and an empty log list.
	/// </summary>
	internal class DebugModeExceptionProcessor : IExceptionProcessor {
		public string GetStackTrace(Exception exception) {
			return exception.StackTrace;
		}

		public IDictionary GatherExtraDataForException(Exception exception) {
			return null;
		}

		public IEnumerable<Log> GatherLogs() {
			return new List<Log>();
		}
	}

	/// <summary>
	/// Logging and EmitInternalException do nothing, and CreateWebPoster and GetStopwatch return
	/// the debug stubs. GetDirectoryListing and many other members throw NotImplementedException,
	/// which Core avoids in debug mode by returning from Initialize before the crash-marker scan.
	/// </summary>
	internal sealed class DebugModePlatformServices : IPlatformServices {
		#region events
		public event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
		public event EventHandler<PortableUnhandledExceptionEventArgs> InternalException;
		public event EventHandler<BackgroundedChangedEventArgs> BackgroundStateChange;
		public event EventHandler<EventArgs> Terminating;
		public event EventHandler<PortableCrashBlobEventArgs> NewCrashBlob;
		public event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;
		public event EventHandler<PortableTrackEventArgs> TrackEvent;
		#endregion

		public void Ready() {
		}

		public void InjectMockEventEmitter(IMockUnhandledExceptionEventEmitter eventEmitter) {
			throw new NotImplementedException();
		}

		private void OnBackgroundStateChange(BackgroundedChangedEventArgs e) {
			var handler = BackgroundStateChange;
			if (handler != null)
				handler(this, e);
		}

		private void OnTerminating(EventArgs e) {
			var handler = Terminating;
			if (handler != null)
				handler(this, e);
		}

		private void OnUnhandledException(PortableUnhandledExceptionEventArgs e) {
			var handler = UnhandledException;
			if (handler != null)
				handler(this, e);
		}

		private void OnInternalException(PortableUnhandledExceptionEventArgs e) {
			var handler = InternalException;
			if (handler != null)
				handler(this, e);
		}

		private void OnNetworkChanged(FuzzyNetworkChangeEventArgs e) {
			var handler = NetworkChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnNewCrashBlob(PortableCrashBlobEventArgs e) {
			var handler = NewCrashBlob;
			if (handler != null)
				handler(this, e);
		}

		private void OnTrackEvent(PortableTrackEventArgs e) {
			var handler = TrackEvent;
			if (handler != null)
				handler(this, e);
		}

		#region IPlatformServices Members

		public System.Reflection.Assembly[] GetAssemblies() {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Calls made through IPlatformServices, such as Device.Id, reach this explicit string
		/// version, while the public GetDeviceId returns a Task.
		/// </summary>
		string IPlatformServices.GetDeviceId() {
			throw new NotImplementedException();
		}

		public bool IsBackgrounded() {
			throw new NotImplementedException();
		}

		public IExceptionProcessor GetExceptionProcessor() {
			return new DebugModeExceptionProcessor();
		}

		public AppState GetAppState() {
			throw new NotImplementedException();
		}

		public DeviceState GetDeviceState() {
			throw new NotImplementedException();
		}

		public System.IO.Stream GetFileWriteStream(string id) {
			throw new NotImplementedException();
		}

		public System.IO.Stream GetFileWriteStreamBlocking(string id) {
			throw new NotImplementedException();
		}

		public string[] GetDirectoryListing() {
			throw new NotImplementedException();
		}

		public void DeleteFile(string filename) {
			throw new NotImplementedException();
		}

		public AppState GetAppStateBlocking() {
			throw new NotImplementedException();
		}

		public DeviceState GetDeviceStateBlocking() {
			throw new NotImplementedException();
		}

		public string GetAppVersion() {
			throw new NotImplementedException();
		}

		public DeviceInfoData GetDeviceInfoData() {
			throw new NotImplementedException();
		}

		public DeviceInfoData GetDeviceInfoDataBlocking() {
			throw new NotImplementedException();
		}

		public System.IO.Stream GetFileReadStream(string id) {
			throw new NotImplementedException();
		}

		public void LogDebug(string message) {
		}

		public void LogWarning(string message) {
		}

		public bool IsCompressedStreamSupported() {
			throw new NotImplementedException();
		}

		public System.IO.Stream GetCompressedStream(System.IO.Stream stream, CompressionMode compressionMode) {
			throw new NotImplementedException();
		}

		public IWebPoster CreateWebPoster() {
			return new DebugModeWebPoster();
		}

		public IStopwatch GetStopwatch() {
			return new DebugModeStopWatch();
		}

		public string GenerateHash(string input) {
			throw new NotImplementedException();
		}

		public void EmitInternalException(Exception exception, bool disableInsights = false)
		{
		}

		public long GetMilliSecondsSinceEpoch()
		{
			// This is the number of milliseconds since the Unix epoch, truncated toward zero by
			// the cast.
			return (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
		}

		#endregion

		public string SystemLogs() {
			return "";
		}

		public Task<string> GetDeviceId() {
			throw new NotImplementedException();
		}

		public void OnUnhandledException(object sender, PortableUnhandledExceptionEventArgs args) {
			//do nothing
		}

		public string GetAppExtraVersion() {
			return "";
		}
	}

	/// <summary>
	/// Only disableCommunication decides the reported state, because the NetworkState and IsActive
	/// setters are ignored. So the IsActive write from DisableDataCommunication has no effect here.
	/// With the default false, the state is Unlimited and IsActive is true.
	/// </summary>
	internal class DebugNetworkAvailability : INetworkAvailability
	{
		public bool disableCommunication = false;

		public FuzzyNetworkState NetworkState {
			get { return disableCommunication ? FuzzyNetworkState.None : FuzzyNetworkState.Unlimited; }
			set { } //do nothing
		}

		public bool ForceCommunication { get; set; }

		public bool IsActive {
			get { return !disableCommunication; }
			set { } //do nothing
		}

		public string IsActiveReason { get { return "DebugModeActive"; } }

		public int LastCommunicationTime { get; set; }

		/// <summary>
		///     Used to manually test whether API is responding
		/// </summary>
		public bool TestCommunication(string apiHost) {
			return !disableCommunication;
		}
	}
	#endregion
}
