/*
 * Exception carrying the response text of a failed web post.
 */
using System;
using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore {
	internal class WebPostFailed : Exception {
		public readonly string Response;

		public WebPostFailed(string response) {
			Response = response;
		}
	}
}
