using Xamarin.InsightsCore.Json;

namespace Xamarin.InsightsCore
{
	/// <summary>
	///     The device description message.
	/// </summary>
	internal class DeviceInfo : Envelope
	{
		public readonly DeviceInfoData Data;

		/// <summary>
		/// Wraps the description in an envelope for the given identity.
		/// </summary>
		public DeviceInfo(string identity, DeviceInfoData data)
			: base(1, identity)
		{
			Data = data;
		}
	}
}
