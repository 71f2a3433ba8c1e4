/*
 * Posts telemetry through HttpClient and blocks on every asynchronous call. Byte payloads are
 * labelled as JSON or gzip; strings are UTF-8 encoded first. Statuses 200, 202 and 404 return
 * normally, 401 and 403 are logged and returned, and any other status throws WebPostFailed, so
 * callers see failure only as an exception. TestPing sends a GET to host/ping and returns the
 * response headers, or an empty dictionary on any error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
    class WebPoster45 : IWebPoster
    {
		public void WebPostBlob(string host, string apiKey, ApiBlob blob)
		{
			WebPostString (host + blob.GetApiPath (apiKey), blob.DataString, CompressionType.None);
		}

		public void WebPostBytes(string endpoint, byte[] data, CompressionType compressionType = CompressionType.None)
		{
			// Post the blob..
			HttpContent content = GetHttpContent (data, compressionType);

			var result = WebPostContentReturnResponse (endpoint, content);
			// Waits for the body to be read so the exchange is complete before returning; the text
			// is discarded.
			result.Content.ReadAsStringAsync ().Wait ();
		}

		/// <summary>
		/// The GZip default only sets the content type; the bytes are not compressed here.
		/// </summary>
		public void WebPostString(string endpoint, string json, CompressionType compressionType = CompressionType.GZip)
		{
			WebPostBytes (endpoint, System.Text.Encoding.UTF8.GetBytes (json), compressionType);
		}

		public IDictionary<string, string> TestPing(string host)
		{
            try
            {
                var response = WebPostContentReturnResponse($"{host}/{"ping"}");

                var ret = new Dictionary<string, string>();

                foreach (var header in response.Headers)

                    ret[header.Key] = header.Value.Aggregate((current, next) => current + next);

                return ret;


            }
            catch(Exception e)
            {
                Device.PlatformServices.LogDebug(e.Message);
                Device.PlatformServices.LogDebug(e.ToString());
                return new Dictionary<string, string>();
            }
		}

		static private HttpResponseMessage WebPostContentReturnResponse(string endpoint, HttpContent content = null)
		{
			HttpResponseMessage response;
			// A new client is created for each request.
			var client = new HttpClient ();

			if (content != null)
				response = client.PostAsync (endpoint, content).Result;
			else
				response = client.GetAsync (endpoint).Result;

			// A 404 is treated as accepted, so it raises no error for the caller.
			if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.NotFound)
				return response;

            if(response.StatusCode == HttpStatusCode.Unauthorized||response.StatusCode==HttpStatusCode.Forbidden)
            {
                Device.PlatformServices.LogDebug("got bad status code: " + response.StatusCode);
                return response;
            }

			throw new WebPostFailed (response.ToString ());
		}

		static private HttpContent GetHttpContent(byte[] data, CompressionType compressionType)
		{
			var content = new ByteArrayContent (data);

			switch (compressionType) {
			case CompressionType.None:
				content.Headers.ContentType = new MediaTypeHeaderValue ("application/json");
				break;
			case CompressionType.GZip:
				content.Headers.ContentType = new MediaTypeHeaderValue ("application/x-gzip");
				break;
			// Any CompressionType other than None or GZip throws before a request is made.
			default:
				throw new Exception ("Unknown compressionType: " + compressionType);
			}
			return content; 
		}
    }
}
