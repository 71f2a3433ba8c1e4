/*
 * Trigger type carrying only a fixed description returned by ToString.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class HeroAppearsInQueue : BaseTrigger
    {

        public override string ToString()
        {
            return string.Format("Hero Appears in Dungeon Queue");
        }
    }
}
