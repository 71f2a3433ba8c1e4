/*
 * Trigger type that only describes itself; String.Format without arguments returns the text.
 */
using System;

namespace DBMGameModel.Logic.Abilities.Triggers
{
    public class AtTheBeginingOfYourTurn : BaseTrigger
    {
        public override string ToString()
        {
            return String.Format("At the begining of your turn");
        }
    }
}
