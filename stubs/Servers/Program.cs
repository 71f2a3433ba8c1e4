// Stand-in for the game's servers (Photon game server, activation-code server, Insights collector), all on loopback.
using System;
using System.Threading;

namespace Servers
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			// One line per server stand-in.
			InsightsCollector.Start();
			PhotonServer.Start();
			ActivationServer.Start();

			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => {
				e.Cancel = true;
				stop.Set();
			};
			Console.WriteLine("Servers running on loopback. Ctrl+C stops them.");
			stop.WaitOne();
		}
	}
}
