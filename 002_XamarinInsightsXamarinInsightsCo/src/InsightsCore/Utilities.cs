/*
 * Helpers for UTC Unix-epoch millisecond timestamps, delays, and already-completed tasks for
 * methods that must return a Task without doing asynchronous work.
 */
using System;
using System.Threading.Tasks;

namespace Xamarin.InsightsCore
{
	internal static class Utilities
	{
		public static long GetMillisecondsSinceEpoch()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static Task Delay(int milliseconds)
		{
			return Task.Delay(milliseconds);
		}

		public static Task GetCompletedTask()
		{
			return Task.FromResult(true);
		}

		public static Task<T> GetCompletedTask<T>(T result)
		{
			return Task.FromResult(result);
		}
	}
}
