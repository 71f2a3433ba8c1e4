/*
 * A handle measures one interval between Start and Stop, then passes its uid and the Data
 * dictionary, holding the elapsed time, to the ready callback.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     Times an event: Stop (or Dispose) adds the duration in ms to Data under "X-Xamarin-Duration" and reports it.
	/// </summary>
	internal class TrackHandle : ITrackHandle
	{
		private readonly string uid;
		private readonly TrackHandleReadyEvent ready;
		private readonly IStopwatch stopwatch;
		private bool running;

		public TrackHandle(string uid, IDictionary<string, string> table, TrackHandleReadyEvent ready)
		{
			this.uid = uid;
			this.ready = ready;
			// A caller's table is used by reference, so the caller's dictionary receives the
			// duration key; a null table gives a new empty one.
			Data = table ?? new Dictionary<string, string>();
			stopwatch = Device.PlatformServices.GetStopwatch();
		}

		public IDictionary<string, string> Data { get; private set; }

		public void Start()
		{
			running = true;
			stopwatch.Restart();
		}

		public void Stop()
		{
			// A Stop without a Start, or a Dispose after a Stop, returns here, so each Start
			// reports at most once.
			if (!running)
				return;
			running = false;
			stopwatch.Stop();
			Data[Resources.TrackStrings.TrackTime.Key] = stopwatch.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture);
			if (ready != null)
				ready(this, new TrackHandleReadyEventArgs(uid, Data));
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
