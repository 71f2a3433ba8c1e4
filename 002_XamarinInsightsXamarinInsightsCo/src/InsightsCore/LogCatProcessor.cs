/*
 * Keeps the latest text bytes in a lock-guarded buffer that drops its oldest whole lines before an
 * append would take it past 64 KB. LogCatProcessor's GetRepresentation returns an empty string.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Java.Lang;
using Exception = System.Exception;

namespace Xamarin.InsightsCore
{
	internal class RotatingBuffer
	{
		private const int maxBufferSize = 65536;
		private const int minBufferSize = 49152;

		private readonly byte[] buffer = new byte[maxBufferSize*2];
		private readonly object syncLock = new object();
		private int bufferSeekPos;

		public void AddToBuffer(byte[] newBuffer, int length)
		{
			lock (syncLock)
			{
				// Trimming happens before the copy, so the new bytes land after whatever lines
				// survive.
				if (bufferSeekPos + length > maxBufferSize)
				{
					TrimBuffer();
				}

				Buffer.BlockCopy(newBuffer, 0, buffer, bufferSeekPos, length);
				bufferSeekPos += length;
			}
		}

		public string GetRepresentation()
		{
			lock (syncLock)
			{
				return System.Text.Encoding.UTF8.GetString(buffer, 0, bufferSeekPos).Replace("\0", "");
			}
		}

		/// <summary>
		/// Cuts the front so fewer than minBufferSize bytes remain, starting at a newline. For
		/// example, with 60000 bytes held, it scans from index 10849 to the next '\n' and moves
		/// that newline and everything after it to the start. Nothing is cut when fewer than
		/// minBufferSize bytes are held.
		/// </summary>
		private void TrimBuffer()
		{
			var obsoleteBytesEnd = bufferSeekPos - minBufferSize;
			if (obsoleteBytesEnd < 0) return;

			byte newLine;

			unchecked
			{
				newLine = (byte) '\n';
			}

			while (buffer[++obsoleteBytesEnd] != newLine)
			{
			}

			Buffer.BlockCopy(buffer, obsoleteBytesEnd, buffer, 0, bufferSeekPos - obsoleteBytesEnd);

			bufferSeekPos -= obsoleteBytesEnd;
		}
	}


	internal class LogCatProcessor
	{
		private Process logcatProcess;
		private Stream output;
		private Task readTask;

		public LogCatProcessor()
		{

		}

		public string GetRepresentation()
		{
			return "";
		}

		private async void ReadLoop()
		{

		}


		private void StartReadLoop()
		{
			readTask = new TaskFactory().StartNew(ReadLoop, CancellationToken.None, TaskCreationOptions.LongRunning,
				TaskScheduler.Default);
		}
	}
}
