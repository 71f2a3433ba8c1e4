// Stand-in for Xamarin.Android (Mono.Android), written from the callers.
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string ConnectivityService = "connectivity";
		public const string DropboxService = "dropbox";
		public const string TelephonyService = "phone";
		public const string WindowService = "window";

		private static readonly List<BroadcastReceiver> receivers = new List<BroadcastReceiver>();

		public virtual Context ApplicationContext
		{
			get { return Android.App.Application.Current; }
		}

		/// <summary>The entry program's name stands for the package name of the manifest.</summary>
		public string PackageName
		{
			get
			{
				var entry = Assembly.GetEntryAssembly();
				return (entry == null ? "app" : entry.GetName().Name).ToLowerInvariant();
			}
		}

		public PM.ApplicationInfo ApplicationInfo
		{
			get { return new PM.ApplicationInfo { PackageName = PackageName }; }
		}

		public ContentResolver ContentResolver
		{
			get { return new ContentResolver(); }
		}

		/// <summary>The app's private files folder: {ANDROID_DATA}/data/{package}/files.</summary>
		public Java.IO.File FilesDir
		{
			get
			{
				var path = Path.Combine(Android.OS.Environment.DataDirectory.Path, "data", PackageName, "files");
				Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case ActivityService:
					return new Android.App.ActivityManager();
				case ConnectivityService:
					return new Android.Net.ConnectivityManager();
				case DropboxService:
					return new Android.OS.DropBoxManager();
				case TelephonyService:
					return new Android.Telephony.TelephonyManager();
				case WindowService:
					return new Android.Views.WindowManager();
				default:
					return null;
			}
		}

		/// <summary>Registers the receiver (may be null) and returns the sticky intent of the filter, if any.</summary>
		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			// Receivers are only listed and never get OnReceive here, unlike Android, which
			// delivers matching broadcasts; a sticky result comes only for ActionBatteryChanged,
			// as a full battery.
			if (receiver != null)
				lock (receivers)
					receivers.Add(receiver);
			return filter.Actions.Contains(Intent.ActionBatteryChanged) ? Intent.BatteryState() : null;
		}

		public void UnregisterReceiver(BroadcastReceiver receiver)
		{
			// A receiver that was never registered is ignored here, whereas Android throws
			// IllegalArgumentException.
			lock (receivers)
				receivers.Remove(receiver);
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";

		private readonly Dictionary<string, int> extras = new Dictionary<string, int>();

		public Intent(string action)
		{
			Action = action;
		}

		public string Action { get; private set; }

		public int GetIntExtra(string name, int defaultValue)
		{
			int value;
			return extras.TryGetValue(name, out value) ? value : defaultValue;
		}

		/// <summary>The stand-in device runs on mains power: battery full.</summary>
		internal static Intent BatteryState()
		{
			var intent = new Intent(ActionBatteryChanged);
			intent.extras["status"] = (int)Android.OS.BatteryStatus.Full;
			intent.extras["level"] = 100;
			intent.extras["scale"] = 100;
			return intent;
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		internal readonly List<string> Actions = new List<string>();

		public IntentFilter(string action)
		{
			Actions.Add(action);
		}
	}

	public class ContentResolver : Java.Lang.Object
	{
	}
}

namespace Android.Content.PM
{
	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
	}

	public enum ScreenOrientation
	{
		Landscape = 0
	}

	public enum LaunchMode
	{
		SingleTask = 2
	}

	[System.Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400
	}
}
