/*
 * Compresses and decompresses streams with GZip, and checks once whether the compressed stream
 * supplied by the platform services really works, caching the answer. The check gzips a short
 * UTF-8 string and fails if the bytes come out unchanged. Otherwise it decompresses them and
 * compares the result with the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace Xamarin.InsightsCore
{
	internal static class CompressionHandler
	{
		/// <summary>
		/// Set in the finally block, so later calls return cachedCheckResult without testing again,
		/// whether the first run passed, failed or threw.
		/// </summary>
		static bool checkPerformed;
		static bool cachedCheckResult;

		public static Stream GetCompressedStream(Stream stream, States.CompressionMode mode)
		{
			return new GZipStream(stream, mode==States.CompressionMode.Compress? System.IO.Compression.CompressionMode.Compress: System.IO.Compression.CompressionMode.Decompress);
		}

		static bool ByteArrayEquals(byte[] arr1, byte[] arr2)
		{
			if(arr1.Length != arr2.Length) return false;

			for(var i = 0; i<arr1.Length && i<arr2.Length; i++)
			{
				if(arr1[i] != arr2[i]) return false;
			}
			return true;
		}

		public static bool PerformCompressionCheck()
		{
			if(checkPerformed) return cachedCheckResult;

			try
			{
				var data = System.Text.Encoding.UTF8.GetBytes("hello world");
				var compressedStream = new MemoryStream();
				var targetStream = new MemoryStream();

				
				var writeStream = Device.PlatformServices.GetCompressedStream(compressedStream, States.CompressionMode.Compress);
				writeStream.Write(data, 0, data.Length);
				writeStream.Flush();
				var compressedBytes = compressedStream.ToArray();
				if(ByteArrayEquals(data, compressedBytes))
				{
					cachedCheckResult = false;
					return cachedCheckResult;
				}

				// Rewinds after writing; without it the decompressor would start at the end of the
				// stream and read nothing.
				compressedStream.Seek(0, SeekOrigin.Begin);
				Device.PlatformServices.GetCompressedStream(compressedStream, States.CompressionMode.Decompress).CopyTo(targetStream);

				var target2 = targetStream.ToArray();

				cachedCheckResult = ByteArrayEquals(data, target2);
				return cachedCheckResult;
			}
			catch(Exception e)
			{
				cachedCheckResult = false;
				return cachedCheckResult;
			}
			finally
			{
				checkPerformed = true;
			}
		}
	}
}
