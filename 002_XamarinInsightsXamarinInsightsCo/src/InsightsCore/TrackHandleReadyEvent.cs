/*
 * Delegate signature for handlers that take TrackHandleReadyEventArgs.
 */
namespace Xamarin.InsightsCore {

internal delegate void TrackHandleReadyEvent(object source, TrackHandleReadyEventArgs e);
}
