using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.InsightsCore;

namespace Xamarin
{
	/// <summary>
	///     The public face of the SDK: start it once with the app's key, then report exceptions and track events.
	///     Before Initialize, Report, Track and Identify do nothing.
	/// </summary>
	public static class Insights
	{
		/// <summary>
		///     An api key that turns the SDK into debug mode: nothing is collected or sent.
		/// </summary>
		public const string DebugModeKey = "Insights-Debug-Mode-Key";

		public enum Severity
		{
			Warning,
			Error,
			Critical
		}

		[Flags]
		public enum CollectionTypes
		{
			None = 0,
			HardwareInfo = 1,
			Jailbroken = 2,
			NetworkInfo = 4,
			Locale = 8,
			OSInfo = 16
		}

		/// <summary>
		///     Raised at start when the last run ended in a crash; the argument is true for a crash within 5 s of starting.
		/// </summary>
		public static event EventHandler<bool> HasPendingCrashReport;

		internal static void InvokeHasPendingCrashReport(bool isStartupCrash)
		{
			var handler = HasPendingCrashReport;
			if (handler != null)
				handler(null, isStartupCrash);
		}

		public static bool IsInitialized
		{
			get { return Device.Core.WebApi != null; }
		}

		/// <summary>
		///     Send even when the collector did not answer the ping. Set after Initialize.
		/// </summary>
		public static bool ForceDataTransmission
		{
			get { return Device.Core.ForceDataCommunication; }
			set { Device.Core.ForceDataCommunication = value; }
		}

		public static void Initialize(string apiKey, Context appContext)
		{
			if (appContext == null)
				throw new InvalidInitialization("Android context is null");
			Device.PlatformServices = new PlatformServices(appContext);
			Device.Core.Initialize(apiKey);
		}

		public static void Report(Exception exception, IDictionary<string, string> extraData = null, Severity warningLevel = Severity.Warning)
		{
			if (!IsInitialized)
				return;
			Device.Core.SubmitException(exception, extraData == null ? null : new Dictionary<string, string>(extraData), warningLevel);
		}

		public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
		{
			if (IsInitialized)
				Device.Core.Track(trackIdentifier, table);
		}

		public static void Identify(string uid, IDictionary<string, string> table = null)
		{
			if (IsInitialized)
				Device.Core.Identify(uid, table ?? new Dictionary<string, string>());
		}

		/// <summary>
		///     Sends the journals kept on disk (e.g. the report of the last crash) now.
		/// </summary>
		public static Task PurgePendingCrashReports()
		{
			return Device.Core.PurgePendingCrashReports();
		}
	}
}
