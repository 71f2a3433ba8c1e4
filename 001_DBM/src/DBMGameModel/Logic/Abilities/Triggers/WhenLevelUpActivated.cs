/*
 * Trigger type whose only behavior is the fixed ToString description.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class WhenLevelUpActivated : BaseTrigger
    {
        public override string ToString()
        {
            return string.Format("When Level Up is activated");
        }
    }
}
