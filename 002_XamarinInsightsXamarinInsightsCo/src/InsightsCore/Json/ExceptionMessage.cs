/*
 * Wraps an exception and its severity for a crash report. Its properties cache nothing: each read
 * of GatheredData, Logs or Assemblies calls the platform services again, so two reads can differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


namespace Xamarin.InsightsCore.Json
{
  internal class ExceptionMessage
  {
    public readonly Exception BaseException;
    private readonly Insights.Severity warningLevel;

    /// <summary>
    /// Maps the severity to lowercase report text; any value other than Warning, Error or Critical
    /// falls back to "warning".
    /// </summary>
    public string WarningLevel
    {
      get
      {
        switch (warningLevel)
        {
          case Insights.Severity.Warning:
            return "warning";
          case Insights.Severity.Error:
            return "error";
          case Insights.Severity.Critical:
            return "critical";
          default:
            return "warning";
        }
      }
    }

    public ExceptionMessage(Exception baseException)
      : this(baseException, Insights.Severity.Warning)
    {
    }

    public ExceptionMessage(Exception baseException, Insights.Severity warningLevel)
    {
      BaseException = baseException;
      this.warningLevel = warningLevel;
    }

    public IDictionary GatheredData
    {
      get
      {
        var data = Device.PlatformServices.GetExceptionProcessor().GatherExtraDataForException(BaseException);
        // Adds the platform's system logs under X-Exception-LogCat to the processor's dictionary,
        // replacing any entry already stored under that key.
        data["X-Exception-LogCat"] = Device.PlatformServices.SystemLogs();
        return data;
      }
    }

    public IEnumerable<Log> Logs
    {
      get
      {
        return Device.PlatformServices.GetExceptionProcessor().GatherLogs();
      }
    }

    public IEnumerable<Assembly> Assemblies
    {
        get
        {
            return Device.PlatformServices.GetAssemblies();
        }
    }
  }
}
