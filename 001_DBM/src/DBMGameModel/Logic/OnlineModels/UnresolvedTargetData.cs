/*
 * Holds a pending target choice: the target provider, the card whose ability needs the target, the
 * cards that may be picked, and a callback that receives the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBMGameModel.Logic.OnlineModels
{
    /// <summary>
    ///  Ability to target
    /// </summary>
    public class UnresolvedTargetData
    {
        public BaseTargetProvider Target;
        public LogicCardBase AbilityOwner;
        public List<LogicCardBase> AvailableOptions;
        public Action<IEnumerable<ILogicCard>> Callback;

        public override string ToString()
        {
            var key = "NONE";

            // A null or empty option list prints as NONE, and null entries print as -1.
            if (AvailableOptions != null && AvailableOptions.Any())
            {
                IEnumerable<int> ids = AvailableOptions.Select(c => c == null ? -1 : c.UniqueID);
                key = string.Join(",", ids);
            }

            // Target must be set, because its UniqueID and type name are read. A null AbilityOwner
            // prints as empty text.
            return string.Format("AbilityOwner: {0}, Target: [{1}] {2}, AvailableOptions: {{{3}}}",
                AbilityOwner, this.Target.UniqueID, this.Target.GetType().Name, key);
        }
    }
}
