/*
 * Property key under which a tracked duration is recorded.
 */
namespace Xamarin.InsightsCore.Resources.TrackStrings
{
    internal struct TrackTime
    {
        public const string Key = "X-Xamarin-Duration";
    }
}
