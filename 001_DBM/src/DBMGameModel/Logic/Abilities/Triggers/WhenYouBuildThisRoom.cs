/*
 * Trigger type carrying nothing but a fixed ToString description.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class WhenYouBuildThisRoom : BaseTrigger
    {
        public override string ToString()
        {
            return string.Format("When you build this Room");
        }
    }
}
