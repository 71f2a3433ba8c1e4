/*
 * Trigger type with no logic beyond the fixed description text.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class HeroEnterThisRoom : BaseTrigger
    {
        public override string ToString()
        {
            return string.Format("Hero enters in this Room");
        }
    }
}
