/*
 * Compression options None and GZip, matching the members of States.CompressionType.
 */
namespace Xamarin.InsightsCore {
	internal enum WebPosterCompression
	{
		None,
		GZip
	}

}
