/*
 * Declares the per-platform hooks that turn an exception into a stack trace string and an
 * extra-data dictionary, and gather logs.
 */
using System;
using Xamarin.InsightsCore.Json;
using System.Collections.Generic;
using System.Collections;

namespace Xamarin.InsightsCore
{
  internal interface IExceptionProcessor
  {
    string GetStackTrace (Exception exception);

    IDictionary GatherExtraDataForException (Exception exception);

    IEnumerable<Log> GatherLogs();
  }
}
