/*
 * Trigger type with no logic beyond the fixed description text.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class HeroSurvives : BaseTrigger
    {
        public override string ToString()
        {
            return String.Format("Hero survives Dungeon");
        }
    }
}
