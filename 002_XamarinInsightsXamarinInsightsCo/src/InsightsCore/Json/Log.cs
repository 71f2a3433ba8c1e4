/*
 * Immutable named log entry with a timestamp and contents, flagged binary or not, as yielded by
 * IExceptionProcessor.GatherLogs.
 */
namespace Xamarin.InsightsCore.Json
{
    internal class Log
    {
        public readonly bool IsBinary;
        public readonly string Contents;
        public readonly long Timestamp;
        public readonly string Name;

        public Log(string name, long timestamp, string contents, bool isBinary)
        {
            Name = name;
            Timestamp = timestamp;
            Contents = contents;
            IsBinary = isBinary;
        }
    }
}
