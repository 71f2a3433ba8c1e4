/*
 * Holds process-wide statics: the platform services, which are set once and must exist before any
 * use, and a lazily created single Core.
 */
using System;

namespace Xamarin.InsightsCore
{
	internal static class Device
	{
		internal static IPlatformServices platformServices;

		/// <summary>
		/// The getter throws until a value is assigned, and the setter keeps the first assignment
		/// and ignores later ones.
		/// </summary>
		internal static IPlatformServices PlatformServices
		{
			get
			{
				if(platformServices == null)
					throw new InvalidOperationException("You MUST call Xamarin.Insights.Initialize(); prior to using it.");
					
				return platformServices;
			}
			set
			{
				if(platformServices != null)
					return;
				platformServices = value;
			}
		}

		internal static bool PlatformServiceExists
		{
			get { return platformServices != null; }
		}

		private static readonly object SyncRoot = new object();
		private static volatile Core core;

		/// <summary>
		/// Gets the device identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public static string Id
		{
			get {
				return PlatformServices.GetDeviceId();
			}
		}

		internal static Core Core
		{
			get
			{
				if (core != null)
					return core;
				// Creation happens under SyncRoot after a lock-free fast path, so concurrent first
				// callers share one Core.
				lock(SyncRoot)
				{
					Core core = Device.core;
					if(core == null) {
						core = new Core();
					}
					Device.core = core;
				}

				return core;
			}
		}

		/// <summary>
		/// Disables the collection types.
		/// </summary>
		public static Insights.CollectionTypes DisabledCollectionTypes = Insights.CollectionTypes.None;
	}
}
