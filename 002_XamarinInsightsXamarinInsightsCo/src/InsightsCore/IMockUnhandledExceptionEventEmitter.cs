/*
 * Declares one event source for unhandled-exception notifications, which
 * IPlatformServices.InjectMockEventEmitter accepts.
 */
using System;

namespace Xamarin.InsightsCore
{
  internal interface IMockUnhandledExceptionEventEmitter
  {
    event EventHandler<PortableUnhandledExceptionEventArgs> UnhandledException;
  }

}
