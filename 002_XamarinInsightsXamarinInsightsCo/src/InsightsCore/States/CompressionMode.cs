/*
 * Modes passed to IPlatformServices.GetCompressedStream: compress, decompress or uncompressed.
 */
namespace Xamarin.InsightsCore.States {

enum CompressionMode { Compress, Decompress, Uncompressed }
}
