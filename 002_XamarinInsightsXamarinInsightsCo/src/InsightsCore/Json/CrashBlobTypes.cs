/*
 * Holds the string constant that identifies one crash blob type.
 */
namespace Xamarin.InsightsCore.Json {
 internal static class CrashBlobTypes {
  public const string PLCrashReporter = "plcrashreporter";
 }
}
