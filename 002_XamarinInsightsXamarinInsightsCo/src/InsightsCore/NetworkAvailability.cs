using System;
using System.Linq;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     Decides whether to talk to the server: not when disabled; always when forced; otherwise when there is a
	///     network and the last ping was answered with "X-Pong" (taken as answered until a ping says otherwise).
	/// </summary>
	internal class NetworkAvailability : INetworkAvailability
	{
		private readonly IWebPoster webPoster;
		private volatile bool enabled = true;
		/// <summary>
		/// Starts as true, so traffic is allowed before the first ping.
		/// </summary>
		private volatile bool pingAnswered = true;

		public NetworkAvailability(IWebPoster webPoster)
		{
			this.webPoster = webPoster;
			NetworkState = FuzzyNetworkState.Unlimited;
		}

		public FuzzyNetworkState NetworkState { get; set; }

		public bool ForceCommunication { get; set; }

		public bool IsActive {
			// Disabled wins over forced, and forced wins over both network state and ping, the
			// same order IsActiveReason reports.
			get { return enabled && (ForceCommunication || (pingAnswered && NetworkState != FuzzyNetworkState.None)); }
			// The setter only changes enabled, so reading the property back after setting it to
			// true can still give false.
			set { enabled = value; }
		}

		public string IsActiveReason {
			get {
				if (!enabled)
					return "Data transmission is disabled";
				if (ForceCommunication)
					return "Data transmission is forced";
				if (NetworkState == FuzzyNetworkState.None)
					return "No network";
				return pingAnswered ? "The server answered" : "The server did not answer the ping";
			}
		}

		public int LastCommunicationTime { get; set; }

		public bool TestCommunication(string apiHost)
		{
			var headers = webPoster.TestPing(apiHost);
			// Header names are compared case-insensitively, as HTTP header names are.
			pingAnswered = headers.Keys.Any(key => string.Equals(key, "X-Pong", StringComparison.OrdinalIgnoreCase));
			if (pingAnswered)
				LastCommunicationTime = (int)(Utilities.GetMillisecondsSinceEpoch() / 1000);
			if (headers.Keys.Any(key => string.Equals(key, "X-Request-DeviceInfo", StringComparison.OrdinalIgnoreCase)))
				MessageBus.Send(MessageBusEvent.SendDeviceInfo);
			return pingAnswered;
		}
	}
}
