/*
 * Coarse network classes held in INetworkAvailability.NetworkState, from unlimited down to none.
 */
namespace Xamarin.InsightsCore.States
{
    internal enum FuzzyNetworkState
    {
        Unlimited,
        Limited,
        Expensive,
        None
    }
}
