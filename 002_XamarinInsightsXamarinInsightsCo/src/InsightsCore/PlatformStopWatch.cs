/*
 * Exposes a System.Diagnostics.Stopwatch through IStopwatch, forwarding start, stop, restart and
 * elapsed milliseconds unchanged.
 */
using Android.OS;
using IOException = System.IO.IOException;
using System.IO;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	internal class PlatformStopWatch : IStopwatch
	{
		readonly System.Diagnostics.Stopwatch stopwatch;

		public PlatformStopWatch()
		{
			stopwatch = new System.Diagnostics.Stopwatch();
		}

		public void Start()
		{
			stopwatch.Start();
		}

		public void Stop()
		{
			stopwatch.Stop();
		}

		public void Restart()
		{
			// Zeroes the elapsed time and starts counting again.
			stopwatch.Restart();
		}

		public long ElapsedMilliseconds { get { return stopwatch.ElapsedMilliseconds; } }
	}
}
