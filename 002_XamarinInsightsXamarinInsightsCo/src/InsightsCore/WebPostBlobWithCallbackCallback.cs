/*
 * Callback signature that receives a single string return value.
 */
namespace Xamarin.InsightsCore
{
    internal delegate void WebPostBlobWithCallbackCallback (string returnValue);
}
