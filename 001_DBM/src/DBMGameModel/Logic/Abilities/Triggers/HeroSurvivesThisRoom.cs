/*
 * Trigger type that only supplies a fixed ToString description.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class HeroSurvivesThisRoom : BaseTrigger
    {
        public override string ToString()
        {
            return String.Format("Hero survives this Room");
        }
    }
}
