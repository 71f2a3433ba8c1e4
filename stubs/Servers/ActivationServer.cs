// Stand-in for the activation-code server, written from the game's calls.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
	/// <summary>
	///     Answers the game's "GET {base}{code}/{platform}" (AppPurchaseService.ValidateCode) with 200 and a refusal:
	///     {"ResponseType":1,"CodeNotFound":true}, i.e. a DBMActivationErrorResponse (ERRORCODE, code not found).
	///     It never accepts a code. Base address: DBM_ACTIVATION_URL (default http://127.0.0.1:5081/DBM/ValidateCodeWithPlatform/);
	///     it listens on 127.0.0.1 at that port.
	/// </summary>
	public static class ActivationServer
	{
		public const string DefaultUrl = "http://127.0.0.1:5081/DBM/ValidateCodeWithPlatform/";
		private const string Refusal = "{\"ResponseType\":1,\"CodeNotFound\":true}";

		public static void Start()
		{
			var url = new Uri(Environment.GetEnvironmentVariable("DBM_ACTIVATION_URL") ?? DefaultUrl);
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + url.Port + "/");
			listener.Start();
			Console.WriteLine("Activation server on http://127.0.0.1:" + url.Port + url.AbsolutePath);
			Task.Run(() => {
				while (listener.IsListening)
					Answer(listener.GetContext(), url.AbsolutePath);
			});
		}

		private static void Answer(HttpListenerContext context, string basePath)
		{
			var path = context.Request.Url.AbsolutePath;
			var response = context.Response;
			if (context.Request.HttpMethod == "GET" && path.StartsWith(basePath, StringComparison.Ordinal)
				&& path.Substring(basePath.Length).Split('/').Length == 2) {
				var body = Encoding.UTF8.GetBytes(Refusal);
				response.ContentType = "application/json";
				response.OutputStream.Write(body, 0, body.Length);
				Console.WriteLine("[activation] refused " + path.Substring(basePath.Length));
			} else {
				response.StatusCode = 404;
			}
			response.Close();
		}
	}
}
