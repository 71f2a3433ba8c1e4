/*
 * Sends HTTP requests for report data and a ping check, blocking the caller until each response
 * arrives. Strings are UTF-8 encoded and posted through WebPostBytes. It builds a POST request
 * whose content type follows the requested compression, falling back to none when compressed
 * streams are unsupported. Submit writes the body on a background task and waits there for the
 * response.
 */
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.Util;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	internal class WebPoster40 : IWebPoster
	{
		/// <summary>
		/// Blobs are posted uncompressed to the host plus the blob's key-specific path.
		/// </summary>
		public void WebPostBlob(string host, string apiKey, ApiBlob blob)
		{
			WebPostString(host + blob.GetApiPath(apiKey), blob.DataString, CompressionType.None);
		}

		static Task<WebResponse> Submit(WebRequest request, byte[] data)
		{
			return Task.Factory.StartNew(() =>
			{
				if(request.Method != "GET")
				{
					using(var requestStream = request.GetRequestStream())
					{
						IOWriter.WriteByteArrayToStream(requestStream, data, CompressionType.None);
					}
				}

				// The Begin/End response pair is wrapped as a task. Its continuation runs only on
				// success, so after a failed request, waiting on it throws, and callers see this
				// as an AggregateException.
				var task = Task.Factory.FromAsync<WebResponse>(request.BeginGetResponse, request.EndGetResponse, null);

				var response = task.ContinueWith(t =>
				{
					return t.Result;
				}, TaskContinuationOptions.OnlyOnRanToCompletion);

				return response.Result;
			});
		}

		WebRequest CreateWebRequest(string endpoint, CompressionType compressionType)
		{
			var request = WebRequest.Create(endpoint) as HttpWebRequest;
			request.Method = "POST";
			if(!Device.PlatformServices.IsCompressedStreamSupported())
			{
				compressionType = CompressionType.None;
			}
			switch(compressionType)
			{
				case CompressionType.None:
					request.ContentType = "application/json";
					break;
				case CompressionType.GZip:
					request.ContentType = "application/x-gzip";
					break;
				default:
					break;
			}

			return request;
		}

		public void WebPostString(string endpoint, string json, CompressionType compressionType=CompressionType.GZip)
		{
			WebPostBytes(endpoint, Encoding.UTF8.GetBytes(json), compressionType);
		}

		public void WebPostBytes(string endpoint, byte[] data, CompressionType compressionType=CompressionType.GZip)
		{
			var task = Submit(CreateWebRequest(endpoint, compressionType), data);
			task.Wait();
			using(var response = task.Result)
			{
				Device.PlatformServices.LogDebug("response headers: " + response.Headers);
			}
		}

		/// <summary>
		/// Returns the response headers of a GET to host/ping as a dictionary. The result is empty
		/// when the request cannot be created or fails with a web or aggregate exception.
		/// </summary>
		public IDictionary<string, string> TestPing(string host)
		{
			Device.PlatformServices.LogDebug("Trying ping: " + host + "/ping");
			try
			{
				var request = WebRequest.Create(string.Format("{0}/{1}", host, "ping")) as HttpWebRequest;
				if(request == null)
					return new Dictionary<string, string>();
				request.Method = "GET";

				var task = Submit(request, new byte[]{});
				task.Wait();
				using(var response = task.Result)
				{
					var headerRaw = response.Headers;
					var allKeys = headerRaw.AllKeys;

					var dict = new Dictionary<string, string>();

					foreach(var key in allKeys)
					{
						dict[key] = headerRaw[key];
					}

					return dict;
				}
			}
			catch(WebException e)
			{
				return new Dictionary<string, string>();
			}
			catch(System.AggregateException)
			{
				return new Dictionary<string, string>();
			}
		}
	}
}
