/*
 * Crash report message, API revision 7, pairing an ExceptionMessage with app and device state.
 * Because the constructor is private, callers go through GetRawException. It fills AppState and
 * DeviceState from the platform services at creation, and Source starts empty.
 */
using Severity = Xamarin.Insights.Severity;
using System;

namespace Xamarin.InsightsCore.Json
{
  internal class RawException : Envelope
  {
    public AppState AppState;
    public DeviceState DeviceState;
    public ExceptionMessage RawStackTrace;
    public string Source;

    private RawException(string linkedIdentity, Exception exception, Severity warningLevel = Severity.Warning) : base(7, linkedIdentity)
    {
      RawStackTrace = new ExceptionMessage(exception, warningLevel);
      Source = "";
    }

    public static RawException GetRawException(string linkedIdentity, Exception exception, Severity warningLevel = Severity.Warning)
    {

      return new RawException(linkedIdentity, exception, warningLevel)
      {
        AppState = Device.PlatformServices.GetAppState(),
        DeviceState = Device.PlatformServices.GetDeviceState()
      };
    }
  }
}
