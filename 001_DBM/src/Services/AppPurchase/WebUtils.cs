/*
 * Performs one HTTP request for a URL and returns the body text together with an error flag,
 * instead of throwing.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DBM.Services.Log;

namespace DBM.Services.AppPurchase
{
	/// <summary>
	/// Generic WebUtils service
	/// </summary>
	public class WebUtils
	{
		/// <summary>
		/// Generic method to make a web service call
		/// </summary>
		/// <returns>The make request.</returns>
		/// <param name="url">URL.</param>
		/// <param name="timeOut">Time out.</param>
		/// <param name="readTimeOut">Read Time out.</param>
		public async static Task<Tuple<String, Boolean>> MakeRequest(String url, TimeSpan timeOut, TimeSpan readTimeOut)
		{
			String responseString = String.Empty;
			Boolean isError = false;

			try
			{
				// Any failure from here on, such as an invalid URL, a timeout or a failed
				// response, is caught below and reported through the flag.
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Proxy = null;
				// Timeouts are converted to whole milliseconds, e.g. a 2.5-second TimeSpan becomes
				// 2500.
				request.Timeout = (int)timeOut.TotalMilliseconds;
				request.ReadWriteTimeout = (int)readTimeOut.TotalMilliseconds;
				// Redirects are not followed
				request.AllowAutoRedirect = false;

				// Wraps the Begin/End pair in a Task so the response is awaited without blocking
				// the caller.
				WebResponse response = await Task<WebResponse>.Factory.FromAsync(request.BeginGetResponse, request.EndGetResponse, null);
				using (Stream stream = response.GetResponseStream())
				using (StreamReader reader = new StreamReader(stream))
				{
					// Read results
					responseString = reader.ReadToEnd();
				}
			}
			catch (WebException webEx)
			{
				// Each catch logs two entries: the exception message and then the full exception
				// text.
				isError = true;
				// Error Handling
				String logError = String.Format("WebUtils :: HTTP_ERROR :: WebException raised :: {0}", webEx.Message);
				LogService.Instance.LogError(LogCategory.WebUtils, logError);

				logError = String.Format("WebUtils :: HTTP_ERROR :: WebException detail :: {0}", webEx.ToString());
				LogService.Instance.LogError(LogCategory.WebUtils, logError);
			}
			catch (Exception ex)
			{
				isError = true;
				// Error Handling
				String logError = String.Format("WebUtils :: Exception raised :: {0}", ex.Message);
				LogService.Instance.LogError(LogCategory.WebUtils, logError);

				logError = String.Format("WebUtils :: Exception detail :: {0}", ex.ToString());
				LogService.Instance.LogError(LogCategory.WebUtils, logError);
			}

			// Item1 holds the body text, or an empty string when the request failed; Item2 is true
			// when any exception was caught.
			return new Tuple<String, Boolean>(responseString, isError);
		}
	}
}
