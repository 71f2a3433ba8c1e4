/*
 * Bridges Java-side crashes into managed reporting and collects recent Android DropBox entries as
 * logs. AndroidException wraps a Java Throwable so its message and printed stack trace read like a
 * managed exception. The uncaught-exception handler wraps each Throwable this way and raises
 * NativeUnhandledException. BuildCrashInfo scans a fixed list of DropBox tags for entries from the
 * last three minutes, keeping text entries as text and binary ones as Base64.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Text.Format;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	internal class AndroidException : Exception
	{
		private readonly Java.Lang.Throwable nativeThrowable;

		public AndroidException(Java.Lang.Throwable native)
		{
			this.nativeThrowable = native;
		}

		public override string StackTrace
		{
			get
			{
				var stackWriter = new Java.IO.StringWriter();

				var outPrinter = new Java.IO.PrintWriter(stackWriter);
				nativeThrowable.PrintStackTrace(outPrinter);
				var stackTrace = stackWriter.ToString();

				outPrinter.Close();

				return stackTrace;
			}
		}

		public override string Message
		{
			get { return nativeThrowable.Message; }
		}
	}

	internal class NativeUnhandledExceptionHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
	{
		public event NativeUnhandledExceptionEvent NativeUnhandledException;

		public void UncaughtException(Java.Lang.Thread thread, Java.Lang.Throwable ex)
		{
			var exception = new AndroidException(ex);

			NativeUnhandledException(this, new PortableUnhandledExceptionEventArgs(exception));
		}
	}

	internal static class NativeCrashManager
	{
		private const int maxTextSize = 131072;
		private const int maxContentSize = 524288;
		private const int chunkSize = 10024;

		private static readonly List<string> DropBoxTags = new List<string>
		{
			"system_app_anr",
			"system_app_wtf",
			"system_app_crash",
			"system_server_anr",
			"system_server_wtf",
			"system_server_crash",
			"BATTERY_DISCHARGE_INFO",
			"SYSTEM_RECOVERY_LOG",
			"SYSTEM_BOOT",
			"SYSTEM_LAST_KMSG",
			"APANIC_CONSOLE",
			"APANIC_THREADS",
			"SYSTEM_RESTART",
			"SYSTEM_TOMBSTONE",
			"data_app_strictmode",
		};

		/// <summary>
		/// Prefers the entry's text, capped at maxTextSize characters. Otherwise it reads the raw
		/// stream in chunkSize pieces until the stream ends or at least maxContentSize bytes are
		/// read, so the last chunk can push the total slightly past that limit. A Java exception
		/// while reading, or an empty stream, yields null.
		/// </summary>
		private static Log GetLogFromDropBoxEntry(DropBoxManager.Entry entry)
		{
			var str = entry.GetText(maxTextSize);
			if (str != null)
				return new Log(entry.Tag, entry.TimeMillis, str, false);

			var stream = entry.InputStream;
			var data = new byte[0];

			try
			{
				if (stream != null)
				{
					var dataList = new List<byte[]>();
					var currByte = 0;
					while (currByte < maxContentSize)
					{
						var buffer = new byte[chunkSize];
						var readSize = stream.Read(buffer, 0, buffer.Length);

						if (readSize < 1)
							break;

						currByte += readSize;
						Array.Resize(ref buffer, readSize);
						dataList.Add(buffer);
					}

					if (dataList.Count > 0)
					{
						data = new byte[currByte];
						using (var writeStream = new MemoryStream(data))
						{
							foreach (var b in dataList)
								writeStream.Write(b, 0, b.Length);
						}
					}
				}
			}
			catch (Java.Lang.Exception)
			{
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		
			if (data.Length == 0)
				return null;
			return new Log(entry.Tag, entry.TimeMillis, Convert.ToBase64String(data), true);
		}

		public static IEnumerable<Log> BuildCrashInfo(Context context)
		{
			try
			{
				
					var box = context.GetSystemService(Context.DropboxService) as DropBoxManager;
					if (box == null)
						return null;
				
				// Subtracting three minutes and normalizing rolls the hour or day back as needed,
				// e.g. 10:01 becomes 9:58.
				Time now = new Time();
				now.SetToNow();
				now.Minute = now.Minute - 3;
				now.Normalize(false);
				var threeMinutesAgo = now.ToMillis(false);
				var logs = new List<Log>();
				foreach (var tag in DropBoxTags)
				{
					long time = threeMinutesAgo;
					DropBoxManager.Entry entry;
					// GetNextEntry returns the first entry after the given time, so time advances
					// to each entry's timestamp to walk forward without repeats.
					while ((entry = box.GetNextEntry(tag, time)) != null)
					{
						var log = GetLogFromDropBoxEntry(entry);
						if (log != null && log.Contents != null)
							logs.Add(log);
						time = log != null ? log.Timestamp : entry.TimeMillis;
					}
				}

				return logs;
			}
			catch
			{
				return new List<Log>();
			}
		}
	}
}
