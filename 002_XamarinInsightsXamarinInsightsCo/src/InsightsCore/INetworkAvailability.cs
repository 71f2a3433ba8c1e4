using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
  /// <summary>
  /// Shared view of connectivity and of whether to talk to the server. NetworkState uses the coarse
  /// FuzzyNetworkState scale, and IsActiveReason has no setter, so only the implementation decides
  /// the reason text.
  /// </summary>
  internal interface INetworkAvailability
  {
    /// <summary>
    /// The current state of the network
    /// </summary>
    FuzzyNetworkState NetworkState {
      get;
      set;
    }

    /// <summary>
    /// True if communications to the Insights server should be force-enabled, false by default.
    /// </summary>
    bool ForceCommunication { get; set; }

    /// <summary>
    /// True if the client is actively communicating with the server, false if not.
    /// </summary>
    bool IsActive { get; set; }

    /// <summary>
    /// The reason the client is active or not.
    /// </summary>
    string IsActiveReason { get; }

    /// <summary>
    /// The last time the client took and action in seconds
    /// </summary>
    int LastCommunicationTime { get; set; }

    /// <summary>
    /// Sends a simple ping request to the API servers to see if we're active.
    /// </summary>
    /// <returns>True if the connection succeeded, false otherwise.</returns>
    /// <param name="apiHost">Hostname of the API server</param>
    bool TestCommunication(string apiHost);
  }
}
