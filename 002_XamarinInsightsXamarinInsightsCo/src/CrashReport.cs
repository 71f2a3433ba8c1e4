using System;

namespace Xamarin {
/// <summary>
/// Represents the severity levels of the incoming error report.
/// </summary>
[Obsolete("Use Xamarin.Insights.Severity instead", true)]
public enum ReportSeverity
{
  /// <summary>
  /// Warning level reporting.
  /// </summary>
  Warning = 0,
  /// <summary>
  /// Error level reporting.
  /// </summary>
  Error
}
}
