// Stand-in for the Xamarin Insights collector server, written from the SDK's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Servers
{
	/// <summary>
	///     Answers the SDK's "GET {base}/ping" with an X-Pong header and takes "POST {base}/collected?apikey=KEY":
	///     a JSON array of {ApiRevision, Endpoint, DataString} (plain or gzip). It keeps every item and prints one line each.
	///     Base address: INSIGHTS_API_URL (default http://127.0.0.1:5080/api); it listens on 127.0.0.1 at that port.
	/// </summary>
	public static class InsightsCollector
	{
		public const string DefaultUrl = "http://127.0.0.1:5080/api";

		public class Item
		{
			public string ApiKey;
			public string Endpoint;
			public int ApiRevision;
			public string DataString;
		}

		public static readonly List<Item> Received = new List<Item>();

		public static void Start()
		{
			var url = new Uri(Environment.GetEnvironmentVariable("INSIGHTS_API_URL") ?? DefaultUrl);
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + url.Port + "/");
			listener.Start();
			Console.WriteLine("Insights collector on http://127.0.0.1:" + url.Port + url.AbsolutePath);
			Task.Run(() => {
				while (listener.IsListening)
					Answer(listener.GetContext());
			});
		}

		private static void Answer(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try {
				var path = request.Url.AbsolutePath.TrimEnd('/');
				if (request.HttpMethod == "GET" && path.EndsWith("/ping")) {
					response.AddHeader("X-Pong", "");
				} else if (request.HttpMethod == "POST" && path.EndsWith("/collected")) {
					Collect(request.QueryString["apikey"], ReadBody(request));
				} else {
					response.StatusCode = 404;
				}
			} catch (Exception e) {
				Console.WriteLine("[insights] bad request " + request.Url + ": " + e.Message);
				response.StatusCode = 400;
			}
			response.Close();
		}

		private static string ReadBody(HttpListenerRequest request)
		{
			var body = new MemoryStream();
			request.InputStream.CopyTo(body);
			var bytes = body.ToArray();
			if (bytes.Length > 1 && bytes[0] == 0x1f && bytes[1] == 0x8b) {
				using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
				using (var reader = new StreamReader(gzip, Encoding.UTF8))
					return reader.ReadToEnd();
			}
			return Encoding.UTF8.GetString(bytes);
		}

		private static void Collect(string apiKey, string json)
		{
			using (var document = JsonDocument.Parse(json)) {
				foreach (var element in document.RootElement.EnumerateArray()) {
					var item = new Item {
						ApiKey = apiKey,
						Endpoint = element.GetProperty("Endpoint").GetString(),
						ApiRevision = element.GetProperty("ApiRevision").GetInt32(),
						DataString = element.GetProperty("DataString").GetString()
					};
					lock (Received)
						Received.Add(item);
					Console.WriteLine("[insights] " + apiKey + " " + item.Endpoint + ": " + Describe(item.DataString));
				}
			}
		}

		/// <summary>
		///     The message in a few words: the event's name, the exception's message, the user or the device model.
		/// </summary>
		private static string Describe(string dataString)
		{
			using (var data = JsonDocument.Parse(dataString)) {
				var root = data.RootElement;
				if (root.TryGetProperty("TrackId", out _))
					return Text(root, "TrackId") + " " + Text(root, "Properties");
				if (root.TryGetProperty("RawStackTrace", out _))
					return Text(root, "Source") + " " + Text(root, "RawStackTrace", "WarningLevel") + " " + Text(root, "RawStackTrace", "BaseException", "Message");
				if (root.TryGetProperty("Identifier", out _))
					return Text(root, "Identifier");
				return Text(root, "Data", "Manufacturer") + " " + Text(root, "Data", "Model");
			}
		}

		private static string Text(JsonElement element, params string[] path)
		{
			foreach (var name in path) {
				if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(name, out element))
					return "";
			}
			return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
		}
	}
}
