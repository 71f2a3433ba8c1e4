/*
 * Carries a finished handle's uid and its table, the same dictionary instance, to the ready
 * callback.
 */
using System;
using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
	internal class TrackHandleReadyEventArgs : EventArgs
	{
		public readonly string Uid;
		public readonly IDictionary<string, string> Table;

		public TrackHandleReadyEventArgs(string uid, IDictionary<string, string> table)
		{
			Uid = uid;
			Table = table;
		}
	}
}
