// Stand-in for Xamarin.Android (Mono.Android), written from the callers.
using System;
using System.IO;

namespace Android.OS
{
	/// <summary>Saved instance state handed to Activity.OnCreate.</summary>
	public class Bundle
	{
	}

	public enum BuildVersionCodes
	{
		Kitkat = 19
	}

	/// <summary>The stand-in device: plain constants.</summary>
	public static class Build
	{
		public const string Model = "DBM Stand-in Phone";
		public const string Manufacturer = "Stand-in";

		public static class VERSION
		{
			public const BuildVersionCodes SdkInt = BuildVersionCodes.Kitkat;
		}
	}

	public enum BatteryStatus
	{
		Charging = 2,
		Full = 5
	}

	/// <summary>The device folders. The data folder is ANDROID_DATA, as on Android (default: a folder in the temp dir).</summary>
	public static class Environment
	{
		public const string MediaMounted = "mounted";
		public const string MediaMountedReadOnly = "mounted_ro";
		public const string MediaRemoved = "removed";

		public static Java.IO.File DataDirectory
		{
			get
			{
				var path = System.Environment.GetEnvironmentVariable("ANDROID_DATA");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Path.GetTempPath(), "android-data");
				Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}

		/// <summary>The stand-in device has no SD card.</summary>
		public static string ExternalStorageState
		{
			get { return MediaRemoved; }
		}

		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(Path.Combine(DataDirectory.Path, "sdcard")); }
		}
	}

	public class StatFs
	{
		private readonly DriveInfo drive;

		public StatFs(string path)
		{
			drive = new DriveInfo(path);
		}

		public int BlockSize
		{
			get { return 4096; }
		}

		public int AvailableBlocks
		{
			get { return (int)Math.Min(int.MaxValue, drive.AvailableFreeSpace / BlockSize); }
		}
	}

	/// <summary>The system's crash and event log. The stand-in device's box holds no entries.</summary>
	public class DropBoxManager : Java.Lang.Object
	{
		public Entry GetNextEntry(string tag, long msec)
		{
			return null;
		}

		public class Entry : Java.Lang.Object
		{
			private readonly byte[] data;

			public Entry(string tag, long timeMillis, byte[] data)
			{
				Tag = tag;
				TimeMillis = timeMillis;
				this.data = data;
			}

			public string Tag { get; private set; }

			public long TimeMillis { get; private set; }

			public Stream InputStream
			{
				get { return new MemoryStream(data); }
			}

			public string GetText(int maxBytes)
			{
				return System.Text.Encoding.UTF8.GetString(data, 0, Math.Min(maxBytes, data.Length));
			}
		}
	}
}

namespace Android.Text.Format
{
	/// <summary>A local date and time whose fields may be set out of range and normalized.</summary>
	public class Time
	{
		private DateTime hourStart;

		public int Minute { get; set; }

		public void SetToNow()
		{
			var now = DateTime.Now;
			hourStart = now.AddMinutes(-now.Minute);
			Minute = now.Minute;
		}

		public long Normalize(bool ignoreDst)
		{
			var value = hourStart.AddMinutes(Minute);
			hourStart = value.AddMinutes(-value.Minute);
			Minute = value.Minute;
			return ToMillis(ignoreDst);
		}

		public long ToMillis(bool ignoreDst)
		{
			return new DateTimeOffset(hourStart.AddMinutes(Minute)).ToUnixTimeMilliseconds();
		}
	}
}
