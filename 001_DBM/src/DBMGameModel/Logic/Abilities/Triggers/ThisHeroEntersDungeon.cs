/*
 * Trigger type that only describes itself; String.Format without arguments returns the text.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class ThisHeroEntersDungeon : BaseTrigger
    {
        public override string ToString()
        {
            return String.Format("This hero enters dungeon");
        }
    }
}
