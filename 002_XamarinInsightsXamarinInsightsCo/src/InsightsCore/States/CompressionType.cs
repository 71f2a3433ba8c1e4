/*
 * Compression choice for IWebPoster string and byte posts, where GZip is the default.
 */
namespace Xamarin.InsightsCore.States {

 enum CompressionType { None, GZip }
}
