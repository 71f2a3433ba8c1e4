/*
 * Key, field names and generic status values for network-change tracking. StatusUnknown is the
 * text "unavailable", unlike States.Network.Unknown, which is "unknown".
 */
namespace Xamarin.InsightsCore.Resources.TrackStrings
{
    internal struct NetworkChange
    {
        public const string Key = "X-Network-Change";
        public const string Status = "genericStatus";
        public const string StatusWifi = "wifi";
        public const string StatusCellular = "cellular";
        public const string StatusRoaming = "roaming";
        public const string StatusUnknown = "unavailable";
        public const string StatusWired = "wired";
        public const string DetailedStatus = "detailedStatus";
    }
}
