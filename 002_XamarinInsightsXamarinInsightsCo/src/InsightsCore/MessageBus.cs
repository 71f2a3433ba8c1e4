/*
 * Calls each callback registered for an event, synchronously on the sender's thread; an event with
 * no listeners is ignored.
 */
using System;
using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     In-process notifications between the SDK's parts (e.g. the server asking for device info).
	/// </summary>
	internal static class MessageBus
	{
		private static readonly Dictionary<MessageBusEvent, List<Action>> listeners = new Dictionary<MessageBusEvent, List<Action>>();

		public static void AddListener(MessageBusEvent busEvent, Action listener)
		{
			lock (listeners) {
				List<Action> list;
				if (!listeners.TryGetValue(busEvent, out list))
					listeners[busEvent] = list = new List<Action>();
				list.Add(listener);
			}
		}

		public static void Send(MessageBusEvent busEvent)
		{
			List<Action> list;
			lock (listeners) {
				if (!listeners.TryGetValue(busEvent, out list))
					return;
				// Looping over a copy outside the lock lets a listener add listeners without
				// changing the list mid-loop.
				list = new List<Action>(list);
			}
			foreach (var listener in list)
				listener();
		}
	}
}
