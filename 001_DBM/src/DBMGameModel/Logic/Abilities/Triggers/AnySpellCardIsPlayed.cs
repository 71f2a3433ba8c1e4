/*
 * Trigger type whose only behavior is a fixed description from ToString.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class AnySpellCardIsPlayed : BaseTrigger
    {
        public override string ToString()
        {
            return String.Format("Any Spell card is played");
        }
    }
}
