/*
 * Enumerates two message bus event kinds: sending device info and network activity.
 */
namespace Xamarin.InsightsCore
{
  internal enum MessageBusEvent
  {
    SendDeviceInfo,

    NetworkActive
  }
}
