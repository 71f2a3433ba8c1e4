/*
 * Runs a small HTTP server on a free loopback port for one test and records what the code under
 * test posts to it. The constructor picks the port by briefly binding a TcpListener to port 0,
 * starts the HttpListener on that port and points INSIGHTS_API_URL at its /api path. It then
 * starts Serve on a pool thread. Serve handles one request at a time until Dispose closes the
 * listener, adding posts under a lock that the Posts getter also takes while it copies them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DBM.Tests.Insights
{
	/// <summary>
	///     A collector on 127.0.0.1 for one test: answers the ping, keeps each POSTed body (gunzipped) with its api key,
	///     and answers posts with the given status. It points INSIGHTS_API_URL at itself.
	/// </summary>
	internal sealed class TestCollector : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly int postStatus;
		/// <summary>
		/// Each pair holds the apikey query value (null when absent) and the decoded body, in
		/// arrival order; any access locks the list itself.
		/// </summary>
		private readonly List<KeyValuePair<string, string>> posts = new List<KeyValuePair<string, string>>();

		public TestCollector(int postStatus)
		{
			this.postStatus = postStatus;
			// Port 0 lets the OS choose a free port; the probe is stopped so the HttpListener can
			// bind that port next.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Environment.SetEnvironmentVariable("INSIGHTS_API_URL", "http://127.0.0.1:" + port + "/api");
			Task.Run(() => Serve());
		}

		public List<KeyValuePair<string, string>> Posts {
			// Returns a copy so a caller can enumerate it while Serve keeps adding.
			get { lock (posts) return new List<KeyValuePair<string, string>>(posts); }
		}

		private void Serve()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					// GetContext blocks; Close in Dispose makes it throw HttpListenerException,
					// which ends the loop.
					context = listener.GetContext();
				} catch (HttpListenerException) {
					return;
				}
				// The ping gets the default status plus an X-Pong header and is not recorded.
				if (context.Request.Url.AbsolutePath == "/api/ping") {
					context.Response.AddHeader("X-Pong", "");
				} else {
					var body = new MemoryStream();
					context.Request.InputStream.CopyTo(body);
					var bytes = body.ToArray();
					// Only the exact content type application/x-gzip is decompressed; any other
					// body is kept as sent.
					if (context.Request.ContentType == "application/x-gzip")
						bytes = Gunzip(bytes);
					lock (posts)
						posts.Add(new KeyValuePair<string, string>(context.Request.QueryString["apikey"], Encoding.UTF8.GetString(bytes)));
					context.Response.StatusCode = postStatus;
				}
				// Closing the response is what sends it, for pings and posts alike.
				context.Response.Close();
			}
		}

		private static byte[] Gunzip(byte[] bytes)
		{
			using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
			using (var result = new MemoryStream()) {
				gzip.CopyTo(result);
				return result.ToArray();
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
