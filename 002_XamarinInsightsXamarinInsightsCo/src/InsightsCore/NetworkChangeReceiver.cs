/*
 * Raises NetworkChanged for each Android connectivity broadcast while registered; a flag makes
 * repeated Register or UnRegister calls do nothing after the first.
 */
using System;
using Android.Content;
using Android.Net;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     Listens for Android's connectivity broadcasts.
	/// </summary>
	internal class NetworkChangeReceiver : BroadcastReceiver
	{
		private readonly Context context;
		private bool registered;

		public event EventHandler NetworkChanged;

		public NetworkChangeReceiver(Context context)
		{
			this.context = context;
		}

		public void Register()
		{
			if (registered)
				return;
			context.RegisterReceiver(this, new IntentFilter(ConnectivityManager.ConnectivityAction));
			registered = true;
		}

		public void UnRegister()
		{
			if (!registered)
				return;
			context.UnregisterReceiver(this);
			registered = false;
		}

		public override void OnReceive(Context context, Intent intent)
		{
			// Copying the handler first means an unsubscribe on another thread, between the check
			// and the call, can't leave null to invoke.
			var handler = NetworkChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
