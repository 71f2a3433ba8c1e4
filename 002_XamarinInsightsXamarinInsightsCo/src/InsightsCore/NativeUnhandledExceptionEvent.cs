/*
 * Delegate signature for handlers that take portable unhandled-exception event arguments.
 */
namespace Xamarin.InsightsCore
{
    internal delegate void NativeUnhandledExceptionEvent(object source, PortableUnhandledExceptionEventArgs e);
}
