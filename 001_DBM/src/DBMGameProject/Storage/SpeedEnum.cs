/*
 * Speed options Slow, Normal and Fast; the default value is Slow.
 */
namespace DBMGameProject.Storage
{
    public enum SpeedEnum
    {
        Slow,
        Normal,
        Fast
    }
}
