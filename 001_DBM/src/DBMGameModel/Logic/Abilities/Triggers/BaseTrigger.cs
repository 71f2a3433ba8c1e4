/*
 * Root trigger type; its abstract ToString forces every trigger to supply a description.
 */
using System.Runtime.CompilerServices;

namespace DBMGameModel.Logic.Abilities.Triggers
{
    public abstract class BaseTrigger
    {
        public abstract override string ToString();
    }
}
