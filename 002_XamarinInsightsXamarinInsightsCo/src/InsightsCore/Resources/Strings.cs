using System.Collections.Generic;

namespace Xamarin.InsightsCore.Resources {
 /// <summary>
 /// Exposed as IEnumerable, so callers can enumerate these keys but cannot change the array.
 /// </summary>
 internal static class Strings {
  /// <summary>Keys the SDK itself puts in track data.</summary>
  public static readonly IEnumerable<string> ReservedTrackKeywords = new[] { TrackStrings.TrackTime.Key };
 }
}
