using System;

namespace DBMGameModel.Logic.Abilities.Triggers
{
    /// <summary>
    /// Trigger type that only describes itself; String.Format without arguments returns the text.
    /// </summary>
    public class WhenOpponentPlaysSpellCard : BaseTrigger
    {
        public override string ToString()
        {
            return String.Format("When an opponent plays a Spell card");
        }
    }
}
