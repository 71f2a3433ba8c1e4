/*
 * Reads Android device details for reports: fixed device info such as storage, memory, screen
 * size, carrier and locale, and a per-snapshot state of free space, network, orientation, battery
 * and memory use. Most probes ask the Context for a system service inside try/catch. On failure
 * they log a warning and fall back to zero, "unknown" or an empty value. The constructor registers
 * a network change receiver that recomputes the fuzzy network state and raises
 * NetworkStateChanged; Teardown and Create unregister and re-register it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Util;
using Android.Views;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     This class does the Android platform specific device
	///     state detection.
	/// </summary>
	internal class HardwareDetector
	{
		private readonly Context context;

		/// <summary>
		/// Null if the context could not supply the telephony service; GetNetworkTypeName checks
		/// for that, while GetDeviceInfoData relies on a try/catch.
		/// </summary>
		private readonly TelephonyManager telephonyManager;
		private readonly NetworkChangeReceiver networkChangeReceiver;
		public event EventHandler<States.FuzzyNetworkState> NetworkStateChanged;

		private string deviceID = "";

		public HardwareDetector(Context context)
		{
			this.context = context;
			try
			{
				telephonyManager = (TelephonyManager) context.GetSystemService(Context.TelephonyService);
			}
			catch (Exception ex)
			{
				Device.PlatformServices.LogWarning("Invalid Android context detected");
			}

			networkChangeReceiver = new NetworkChangeReceiver(context);
			networkChangeReceiver.Register();
			// Each change recomputes the state through GetFuzzyNetworkState rather than forwarding
			// the receiver's arguments; the null check skips the work when nobody subscribes.
			networkChangeReceiver.NetworkChanged += (sender, args) =>
			{
			if (NetworkStateChanged != null)
				NetworkStateChanged(this, this.GetFuzzyNetworkState());
			};
	    }

		public void Teardown ()
		{
			networkChangeReceiver.UnRegister ();
		}

		public void Create ()
		{
			networkChangeReceiver.Register ();
		}


		public string DeviceId
		{
			get
			{
				// A failed read returns "noDeviceID" without caching it, so the next call tries
				// again; a null setting is cached as "noDeviceId".
				if (string.IsNullOrEmpty(deviceID))
				{
					try
					{
						deviceID = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId) ?? "noDeviceId";
					}
					catch (Exception ex)
					{
						Device.PlatformServices.LogWarning("Invalid Android context detected");
						return "noDeviceID";
					}
				}
				return deviceID;
			}
		}

		/// <summary>
		/// On API 14 and up the pixel size comes from GetRectSize, otherwise from the
		/// DisplayMetrics pixel fields; a failed window service lookup yields 0 by 0.
		/// </summary>
		private DeviceResolution Resolution
		{
			get
			{
				var metrics = new DisplayMetrics();
				IWindowManager display;
				try
				{
					display = (IWindowManager) context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				}
				catch (Exception ex)
				{
					Device.PlatformServices.LogWarning("Invalid Android context detected");
					return new DeviceResolution { Height = 0, Width = 0 };
				}
				display.DefaultDisplay.GetMetrics(metrics);

				if ((int) Build.VERSION.SdkInt >= 14)
				{
					var size = new Rect();
					display.DefaultDisplay.GetRectSize(size);
					return new DeviceResolution{Height = size.Height(), Width = size.Width()};
				}
				return new DeviceResolution{Height = metrics.HeightPixels, Width = metrics.WidthPixels};
			}
		}

		/// <summary>
		/// Takes the same pixel source as Resolution and divides it by the per-axis dots per inch
		/// to get inches; e.g. 1080 pixels at an Xdpi of 432 gives a width of 2.5.
		/// </summary>
		private DeviceResolution PhysicalSize
		{
			get
			{
				var metrics = new DisplayMetrics();
				IWindowManager display;

				try
				{
					display = (IWindowManager) context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				}
				catch (Exception ex)
				{
					Device.PlatformServices.LogWarning("Invalid Android context detected");
					return new DeviceResolution { Height = 0, Width = 0 };
				}
				display.DefaultDisplay.GetMetrics(metrics);

				if ((int) Build.VERSION.SdkInt >= 14)
				{
					var size = new Rect();
					display.DefaultDisplay.GetRectSize(size);
					return new DeviceResolution{Width = size.Width()/metrics.Xdpi, Height = size.Height()/metrics.Ydpi};
				}

				return new DeviceResolution{Width = metrics.WidthPixels/metrics.Xdpi, Height = metrics.HeightPixels/metrics.Ydpi};
			}
		}

		/// <summary>
		/// Registering a null receiver returns the last sticky battery-changed intent, so the
		/// current status is read without waiting for a broadcast. Charging counts both the
		/// charging and full statuses.
		/// </summary>
		private void GetBatteryDeviceState(ref DeviceState state)
		{
			var intentFilter = new IntentFilter(Intent.ActionBatteryChanged);
			Intent batteryStatusIntent;
			try
			{
				batteryStatusIntent = context.RegisterReceiver(null, intentFilter);
			}
			catch
			{
				Device.PlatformServices.LogWarning("Invalid Android context detected");
				return;
			}
			var batteryStatus = batteryStatusIntent.GetIntExtra("status", -1);
			state.Charging = batteryStatus == Convert.ToDecimal(BatteryStatus.Charging) ||
			                 batteryStatus == Convert.ToDecimal(BatteryStatus.Full);

			var level = batteryStatusIntent.GetIntExtra("level", -1);
			var scale = batteryStatusIntent.GetIntExtra("scale", -1);

			// Level over scale gives a fraction, e.g. level 45 with scale 100 gives 0.45.
			state.BatteryLevel = (float) level/scale;
		}

		/// <summary>
		/// /proc/meminfo reports kilobytes, so the value is multiplied by 1024; e.g. "MemTotal:
		/// 2048000 kB" gives 2097152000 bytes. A missing or non-matching line throws inside the try
		/// and yields -1.
		/// </summary>
		private static long GetDeviceTotalMemory()
		{
			try
			{
				using (var reader = new Java.IO.FileReader("/proc/meminfo"))
				{
					using (var buffered = new Java.IO.BufferedReader(reader, 8192))
					{
						// First line is MemTotal
						var line = buffered.ReadLine();

						return Convert.ToInt64(new Regex(@"MemTotal:\s+(\d+)").Match(line).Groups[1].Value)*1024L;
					}
				}
			}
			catch (Exception)
			{
				return -1;
			}
		}

		private void GetDeviceMemoryState(ref DeviceState state)
		{
			var total = GetDeviceTotalMemory();
			state.TotalMemory = total;

			var memInfo = new Android.App.ActivityManager.MemoryInfo();
			Android.App.ActivityManager activityManager;
			try
			{
				activityManager = (Android.App.ActivityManager) context.GetSystemService(Context.ActivityService);
			}
			catch (Exception ex)
			{
				Device.PlatformServices.LogWarning("Invalid Android context detected");
				return;
			}
			activityManager.GetMemoryInfo(memInfo);

			// Used memory is the /proc total minus the available memory reported by
			// ActivityManager, e.g. 2000 MB total with 500 MB available gives 1500 MB.
			state.MemoryUse = total - memInfo.AvailMem;
		}

		/// <summary>
		/// Free bytes are block size times available blocks, e.g. 4096-byte blocks with 250000
		/// available gives 1024000000. A null path means the internal data directory.
		/// </summary>
		private static long GetDeviceFreeSpace(string path = null)
		{
			if(path == null)
				path = Android.OS.Environment.DataDirectory.Path;
			
			var stat = new StatFs(path);
			long bs = stat.BlockSize;
			long bc = stat.AvailableBlocks;
			return bs*bc;
		}

		private string GetDeviceOrientation()
		{
			IWindowManager display;
			try
			{
				display = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			}
			catch (Exception ex)
			{
				Device.PlatformServices.LogWarning("Invalid Android context detected");
				return "unknown";
			}

			// On API 14 and up the rotation is mapped to a name, with rotation 0 taken as
			// portrait. Older versions compare width and height, and a square display gives
			// "unknown".
			if ((int)Build.VERSION.SdkInt >= 14)
			{
				switch (display.DefaultDisplay.Rotation)
				{
				case SurfaceOrientation.Rotation0:
					return "portrait";
				case SurfaceOrientation.Rotation90:
					return "landscape";
				case SurfaceOrientation.Rotation180:
					return "portraitFlipped";
				case SurfaceOrientation.Rotation270:
					return "landscapeFlipped";
				default:
					return "unknown";
				}
			}

			var width = display.DefaultDisplay.Width;
			var height = display.DefaultDisplay.Height;

			if (width > height) 
				return "landscape";
			else if (height > width)
				return "portrait";
			else
				return "unknown";
		}

		/// <summary>
		/// Folds all network infos into one name. A connected wifi network wins, then any network
		/// flagged roaming, then any other connection as "cellular". No connection, or an
		/// exception, gives "unknown".
		/// </summary>
		private string GetNetworkStateAsString()
		{
			var isConnected = false;
			try
			{
				var connectivityManager = (ConnectivityManager) context.GetSystemService(Context.ConnectivityService);
				var networkInfo = connectivityManager.GetAllNetworkInfo();

				var isRoaming = false;
				var isWifi = false;
				foreach (var i in networkInfo)
				{
					isConnected |= i.IsConnected;
					isRoaming |= i.IsRoaming;
					isWifi |= i.Type == ConnectivityType.Wifi && i.IsConnected;
				}

				if (isWifi)
					return "wifi";

				if (isRoaming)
					return "roaming";
			}
			catch
			{
				return "unknown";
			}
			return !isConnected
				? "unknown"
				: "cellular";
		}

		/// <summary>
		/// Applies the same precedence as GetNetworkStateAsString, mapped to cost levels: wifi is
		/// Unlimited, roaming is Expensive, other connections are Limited, and no connection or any
		/// exception is None.
		/// </summary>
		public States.FuzzyNetworkState GetFuzzyNetworkState()
		{
			try
			{
				var connectivityManager = (ConnectivityManager) context.GetSystemService(Context.ConnectivityService);
				var networkInfo = connectivityManager.GetAllNetworkInfo();
				var isConnected = false;
				var isRoaming = false;
				var isWifi = false;
				foreach (var i in networkInfo)
				{
					isConnected |= i.IsConnected;
					isRoaming |= i.IsRoaming;
					isWifi |= i.Type == ConnectivityType.Wifi && i.IsConnected;
				}

				if (isWifi)
					return States.FuzzyNetworkState.Unlimited;

				if (isRoaming)
					return States.FuzzyNetworkState.Expensive;

				if (isConnected)
					return States.FuzzyNetworkState.Limited;
			}
			catch
			{
			}

			return States.FuzzyNetworkState.None;
		}

		public string GetNetworkTypeName()
		{
			try
			{
				if(telephonyManager != null)
				{
					var networkType = telephonyManager.NetworkType;
					return networkType.ToString();
				}
			}
			catch { }

			return "unknown";
		}

		/// <summary>
		///     Gets the device info.
		/// </summary>
		/// <returns>The device info.</returns>
		public DeviceInfoData GetDeviceInfoData()
		{
			// Any failure while sizing storage leaves an empty drive list. The sdcard entry is
			// added only when external storage is mounted, read-only included.
			List<Drive> drives;
			try
			{
				drives = new List<Drive>
				{
					new Drive{Size = GetDeviceFreeSpace(), Name = "root"}
				};
				var state = Android.OS.Environment.ExternalStorageState;
				if (state == Android.OS.Environment.MediaMounted || state == Android.OS.Environment.MediaMountedReadOnly)
				{
					drives.Add(new Drive{Name = "sdcard", Size=GetDeviceFreeSpace(Android.OS.Environment.ExternalStorageDirectory.Path)});
				}
			}
			catch
			{
				drives = new List<Drive>();
			}

			var carrier = "unknown";
			try
			{
				carrier = telephonyManager.NetworkOperatorName;
			}
			catch
			{}

			try
			{
				var ID = context.ApplicationInfo.PackageName;
			}
			catch (Exception ex)
			{
				Device.PlatformServices.LogWarning("Invalid Android context detected");
			}

			return new DeviceInfoData
			{
				ApplicationID = context.ApplicationInfo.PackageName,
				PlatformID = "MonoAndroid10",
				Model = Build.Model,
				Manufacturer = Build.Manufacturer,
				MobileOperator = carrier,
				Drives = drives.ToArray(),
				TotalMemory = GetDeviceTotalMemory(),
				OS = "Android",
				Version = Build.VERSION.SdkInt.ToString(),
				Resolution = Resolution,
				PhysicalSize = PhysicalSize,
				Jailbroken = false,
				CpuCount = System.Environment.ProcessorCount,
				Locale = CultureInfo.CurrentUICulture.Name
			};
		}

		/// <summary>
		///     Gets the device state used for a snapshot.
		/// </summary>
		/// <returns>The device state.</returns>
		public DeviceState GetDeviceState()
		{
			// Battery and memory are filled in through ref after the initializer. When its service
			// lookup fails, the battery step leaves its fields untouched and the memory step sets
			// only TotalMemory.
			var state = new DeviceState
			{
				FreeSpace = GetDeviceFreeSpace(),
				NetworkState = GetNetworkStateAsString(),
				DeviceOrientation = GetDeviceOrientation()
			};

			GetBatteryDeviceState(ref state);
			GetDeviceMemoryState(ref state);

			return state;
		}
	}
}
