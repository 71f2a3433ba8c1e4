/*
 * Size limit constant for the journal; 262144 equals 256 × 1024.
 */
namespace Xamarin.InsightsCore.Resources {
 internal struct Numbers {
  public const int MaxJournalSize = 262144;
 }
}
