/*
 * Trigger type whose only behavior is the fixed ToString description.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class WhenAnotherRoomIsDestroyed : BaseTrigger
    {
        public override string ToString()
        {
            return string.Format("When another Room is distroyed");
        }
    }
}
