/*
 * Trigger type whose only behavior is its fixed ToString description.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class HeroDiesInThisRoom : BaseTrigger
    {
        public override string ToString()
        {
            return string.Format("Hero dies in this Room");
        }
    }
}
