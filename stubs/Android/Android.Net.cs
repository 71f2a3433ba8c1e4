// Stand-in for Xamarin.Android (Mono.Android), written from the callers.
using System;
using System.IO;
using Android.Content;

namespace Android.Net
{
	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public NetworkInfo(ConnectivityType type, bool isConnected, bool isRoaming)
		{
			Type = type;
			IsConnected = isConnected;
			IsRoaming = isRoaming;
		}

		public ConnectivityType Type { get; private set; }
		public bool IsConnected { get; private set; }
		public bool IsRoaming { get; private set; }
	}

	/// <summary>The stand-in device has one network, connected (the servers are on loopback).</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		public NetworkInfo[] GetAllNetworkInfo()
		{
			return new[] { new NetworkInfo(ConnectivityType.Wifi, true, false) };
		}
	}
}

namespace Android.Telephony
{
	public enum NetworkType
	{
		Unknown = 0
	}

	/// <summary>The stand-in device has no SIM card.</summary>
	public class TelephonyManager : Java.Lang.Object
	{
		public NetworkType NetworkType
		{
			get { return NetworkType.Unknown; }
		}

		public string NetworkOperatorName
		{
			get { return ""; }
		}
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		/// <summary>Secure settings, kept as files under {ANDROID_DATA}/system/settings_secure.</summary>
		public static class Secure
		{
			public const string AndroidId = "android_id";

			/// <summary>The device's id is made once, at its first use, as Android makes it at first boot.</summary>
			public static string GetString(ContentResolver resolver, string name)
			{
				var folder = Path.Combine(Android.OS.Environment.DataDirectory.Path, "system", "settings_secure");
				var file = Path.Combine(folder, name);
				if (File.Exists(file))
					return File.ReadAllText(file);
				if (name != AndroidId)
					return null;
				Directory.CreateDirectory(folder);
				var id = Guid.NewGuid().ToString("N").Substring(0, 16);
				File.WriteAllText(file, id);
				return id;
			}
		}
	}
}
