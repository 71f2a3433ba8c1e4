/*
 * Trigger type with no logic of its own beyond its fixed ToString description.
 */
namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class FirstTimeHeroEnterThisRoom : BaseTrigger
    {
        public override string ToString()
        {
            return string.Format("First Time Hero enters in this Room");
        }
    }
}
