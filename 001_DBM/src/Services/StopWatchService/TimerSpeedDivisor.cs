/*
 * Timer speed modes, Normal or SlowDown; Normal is the default value.
 */
namespace DBM.Services.StopWatchService
{
    public enum TimerSpeedDivisor
    {
        Normal,
        SlowDown
    }
}
