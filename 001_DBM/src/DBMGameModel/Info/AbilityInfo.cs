/*
 * Wraps the array of ability units that make up one card ability.
 */
namespace DBMGameModel.Info
{
    public class AbilityInfo
    {
        public AbilityUnitInfo[] AbilityUnitInfo { get; internal set; }
    }
}
