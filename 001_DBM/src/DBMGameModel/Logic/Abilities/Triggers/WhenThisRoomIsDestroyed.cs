/*
 * Trigger type carrying nothing but a fixed ToString description.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class WhenThisRoomIsDestroyed : BaseTrigger
    {
        public override string ToString()
        {
            return string.Format("When this Room is distroyed");
        }
    }
}
