using System.IO;
using System.Text;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     Reads and writes the SDK's files (journals, hashes, crash notes) in the platform's files folder.
	/// </summary>
	internal static class IOWriter
	{
		/// <summary>
		///     The file's text; a gzip file is decompressed. Throws FileNotFoundException when there is no such file.
		/// </summary>
		public static string ReadDiskImage(string id)
		{
			var raw = ReadRawDiskImage(id);
			// Files starting with the gzip magic bytes 0x1f 0x8b are decompressed. Anything
			// shorter than two bytes, or without those bytes, is read as plain UTF-8.
			if (raw.Length < 2 || raw[0] != 0x1f || raw[1] != 0x8b)
				return Encoding.UTF8.GetString(raw);
			using (var compressed = new MemoryStream(raw))
			using (var gzip = Device.PlatformServices.GetCompressedStream(compressed, CompressionMode.Decompress))
			using (var reader = new StreamReader(gzip, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		public static byte[] ReadRawDiskImage(string id)
		{
			// The whole file is read into memory here, so the file stream is already closed when
			// ReadDiskImage decompresses.
			using (var stream = Device.PlatformServices.GetFileReadStream(id))
			using (var memory = new MemoryStream()) {
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		public static void WriteDiskImage(string id, string data, CompressionMode compressionMode)
		{
			using (var stream = Device.PlatformServices.GetFileWriteStream(id))
				WriteByteArrayToStream(stream, Encoding.UTF8.GetBytes(data), compressionMode == CompressionMode.Compress ? CompressionType.GZip : CompressionType.None);
		}

		public static void WriteByteArrayToStream(Stream stream, byte[] data, CompressionType compressionType)
		{
			if (compressionType == CompressionType.GZip) {
				// The gzip stream is disposed before the caller disposes the file stream, so its
				// last block reaches the file.
				using (var gzip = Device.PlatformServices.GetCompressedStream(stream, CompressionMode.Compress))
					gzip.Write(data, 0, data.Length);
			} else {
				stream.Write(data, 0, data.Length);
			}
		}
	}
}
