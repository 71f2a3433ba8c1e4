/*
 * Declares a minimal stopwatch, returned by IPlatformServices.GetStopwatch, that reports elapsed
 * milliseconds.
 */
namespace Xamarin.InsightsCore
{
  internal interface IStopwatch
  {
    void Start();

    void Stop();

    void Restart();

    long ElapsedMilliseconds { get; }
  }
}
