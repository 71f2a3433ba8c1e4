/*
 * Trigger type whose only behavior is its fixed ToString description.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class YouPlaySpellCard : BaseTrigger
    {
        public override string ToString()
        {
            return String.Format("You plays a Spell card");
        }
    }
}
