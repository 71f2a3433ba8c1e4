/*
 * Trigger type with no logic beyond its fixed description text.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class AtEndOfTurn : BaseTrigger
    {
        public override string ToString()
        {
            return string.Format("At the end of turn");
        }
    }
}
