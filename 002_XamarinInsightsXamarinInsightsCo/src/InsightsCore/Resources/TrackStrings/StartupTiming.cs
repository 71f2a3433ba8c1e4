/*
 * Key for startup timing tracking; its duration field name equals TrackTime.Key.
 */
namespace Xamarin.InsightsCore.Resources.TrackStrings
{
    internal struct StartupTiming
    {
        public const string Key = "X-Startup-Timing";
        public const string EstimatedStartupTime = "X-Xamarin-Duration";
    }
}
