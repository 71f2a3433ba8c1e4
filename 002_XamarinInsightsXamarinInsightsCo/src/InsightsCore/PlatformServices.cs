/*
 * Android implementation of the SDK's platform services, built with the app context and stored in
 * Device.PlatformServices by Insights.Initialize. Ready must be called once to hook network
 * changes, Android's unhandled exceptions, the activity life cycle and process exit; each hook
 * turns into one of the events the core listens to. Device data comes from a single
 * HardwareDetector created on first use, and all files live flat in the context's files folder.
 * Events are raised synchronously on the thread of the hook that fires them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     The Android platform services: device data from HardwareDetector, files in the app's files folder,
	///     gzip through CompressionHandler, HTTP through WebPoster45, crashes from AndroidEnvironment,
	///     background / resume / terminate from the activities' life cycle.
	/// </summary>
	internal sealed class PlatformServices : Java.Lang.Object, IPlatformServices, Android.App.Application.IActivityLifecycleCallbacks
	{
		private readonly Context context;
		private readonly string filesFolder;
		private readonly IExceptionProcessor exceptionProcessor = new DefaultExceptionProcessor();
		private readonly LogCatProcessor logCat = new LogCatProcessor();
		/// <summary>
		/// Guards the lazy creation in Hardware, so concurrent first calls build a single detector.
		/// </summary>
		private readonly object hardwareLock = new object();
		private HardwareDetector hardware;
		/// <summary>
		/// Written by life-cycle callbacks and read by other callers through IsBackgrounded and
		/// GetAppState; volatile keeps those reads current.
		/// </summary>
		private volatile bool backgrounded;

		public event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
		public event EventHandler<PortableUnhandledExceptionEventArgs> InternalException;
		public event EventHandler<BackgroundedChangedEventArgs> BackgroundStateChange;
		public event EventHandler<EventArgs> Terminating;
		public event EventHandler<PortableCrashBlobEventArgs> NewCrashBlob;
		public event EventHandler<FuzzyNetworkChangeEventArgs> NetworkChanged;
		public event EventHandler<PortableTrackEventArgs> TrackEvent;

		public PlatformServices(Context context)
		{
			this.context = context;
			filesFolder = context.FilesDir.Path;
		}

		private HardwareDetector Hardware {
			get {
				lock (hardwareLock)
					return hardware ?? (hardware = new HardwareDetector(context));
			}
		}

		public void Ready()
		{
			// Each network event reads Hardware again for the type name; the handlers added here
			// are never removed, so a second call to Ready would raise every event twice.
			Hardware.NetworkStateChanged += (sender, state) => Raise(NetworkChanged, new FuzzyNetworkChangeEventArgs(state, Hardware.GetNetworkTypeName()));
			AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) => Raise(UnhandledException, new PortableUnhandledExceptionEventArgs(args.Exception));
			// Life-cycle events are hooked only when the application context is an Application;
			// otherwise background and terminate events never fire.
			var application = context.ApplicationContext as Application;
			if (application != null)
				application.RegisterActivityLifecycleCallbacks(this);
			AppDomain.CurrentDomain.ProcessExit += (sender, args) => OnProcessExit();
		}

		/// <summary>
		///     Here the process ends with its activity (an Android process outlives it), before Core's batch that
		///     waits 5 s after a message: the exit waits for that batch, and what could not be sent is kept in the journal.
		/// </summary>
		private static void OnProcessExit()
		{
			if (!Insights.IsInitialized)
				return;
			Device.Core.PurgeAllPendingData().Wait();
			Device.Core.Save().Wait();
		}

		public void InjectMockEventEmitter(IMockUnhandledExceptionEventEmitter eventEmitter)
		{
			eventEmitter.UnhandledException += (sender, args) => Raise(UnhandledException, args);
		}

		#region Activity life cycle

		/// <summary>
		/// Raises only on a real change back to the foreground; pausing activity A and then
		/// resuming B raises true, then false.
		/// </summary>
		public void OnActivityResumed(Activity activity)
		{
			if (!backgrounded)
				return;
			backgrounded = false;
			Raise(BackgroundStateChange, new BackgroundedChangedEventArgs(false));
		}

		public void OnActivityPaused(Activity activity)
		{
			// Unlike resume, each pause raises the event again, even when already backgrounded.
			backgrounded = true;
			Raise(BackgroundStateChange, new BackgroundedChangedEventArgs(true));
		}

		public void OnActivityDestroyed(Activity activity)
		{
			// Raised for every destroyed activity, not just the last one.
			Raise(Terminating, EventArgs.Empty);
		}

		#endregion

		public string GetDeviceId()
		{
			return Hardware.DeviceId;
		}

		public bool IsBackgrounded()
		{
			return backgrounded;
		}

		public IExceptionProcessor GetExceptionProcessor()
		{
			return exceptionProcessor;
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public DeviceInfoData GetDeviceInfoData()
		{
			return Hardware.GetDeviceInfoData();
		}

		public DeviceState GetDeviceState()
		{
			return Hardware.GetDeviceState();
		}

		public AppState GetAppState()
		{
			// WorkingSet is the process's memory in bytes, sampled on each call.
			return new AppState { Backgrounded = backgrounded, MemoryUse = System.Environment.WorkingSet };
		}

		#region Files

		public Stream GetFileReadStream(string id)
		{
			return File.OpenRead(PathOf(id));
		}

		public Stream GetFileWriteStream(string id)
		{
			return File.Create(PathOf(id));
		}

		public string[] GetDirectoryListing()
		{
			return Directory.GetFiles(filesFolder).Select(Path.GetFileName).ToArray();
		}

		public void DeleteFile(string filename)
		{
			File.Delete(PathOf(filename));
		}

		private string PathOf(string id)
		{
			// GetFileName drops any directory part, so every id lands flat in the files folder:
			// "logs/a.json" becomes filesFolder/a.json.
			return Path.Combine(filesFolder, Path.GetFileName(id));
		}

		#endregion

		public string GetAppVersion()
		{
			var entry = Assembly.GetEntryAssembly();
			// Empty string when the runtime reports no entry assembly.
			return entry == null ? "" : entry.GetName().Version.ToString();
		}

		public string GetAppExtraVersion()
		{
			return "";
		}

		public void LogDebug(string message)
		{
			System.Diagnostics.Debug.WriteLine("[Insights] " + message);
		}

		public void LogWarning(string message)
		{
			Console.Error.WriteLine("[Insights] " + message);
		}

		public bool IsCompressedStreamSupported()
		{
			return CompressionHandler.PerformCompressionCheck();
		}

		public Stream GetCompressedStream(Stream stream, CompressionMode compressionMode)
		{
			return CompressionHandler.GetCompressedStream(stream, compressionMode);
		}

		public IWebPoster CreateWebPoster()
		{
			return new WebPoster45();
		}

		public IStopwatch GetStopwatch()
		{
			return new PlatformStopWatch();
		}

		public string GenerateHash(string input)
		{
			// SHA-1 of the UTF-8 bytes as lowercase hex, two digits per byte (10 gives "0a"), so
			// the result is always 40 characters.
			using (var sha = SHA1.Create())
				return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
		}

		public void EmitInternalException(Exception exception, bool disableInsights = false)
		{
			Raise(InternalException, new PortableUnhandledExceptionEventArgs(exception, disableInsights));
		}

		public long GetMilliSecondsSinceEpoch()
		{
			return Utilities.GetMillisecondsSinceEpoch();
		}

		public string SystemLogs()
		{
			return logCat.GetRepresentation();
		}

		private void Raise<T>(EventHandler<T> handler, T args)
		{
			// A null handler means no subscribers, so nothing is raised; the sender is always this
			// instance.
			if (handler != null)
				handler(this, args);
		}
	}
}
