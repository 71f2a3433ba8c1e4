/*
 * Key, status field name and status values for app lifecycle tracking: terminated, started,
 * resumed, backgrounded and crashed.
 */
namespace Xamarin.InsightsCore.Resources.TrackStrings
{
    internal struct AppState
    {
        public const string Key = "X-App-State";
        public const string Status = "status";
        public const string Terminated = "Terminated";
        public const string Started = "Started";
        public const string Resumed = "Resumed";
        public const string Backgrounded = "Background";
        public const string Crashed = "Crashed";
    }
}
