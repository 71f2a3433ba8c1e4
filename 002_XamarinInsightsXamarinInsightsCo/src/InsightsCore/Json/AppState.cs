/*
 * Plain app-state record, filled by GetAppState with the paused flag and working set.
 */
namespace Xamarin.InsightsCore.Json
{
  internal class AppState
  {
    public bool Backgrounded;
    public long MemoryUse;
  }
}
