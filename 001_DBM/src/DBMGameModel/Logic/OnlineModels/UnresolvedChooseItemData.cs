/*
 * Holds a pending item choice: the items offered and the callback that receives the picked item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.OnlineModels
{
    /// <summary>
    ///  Items to choose from
    /// </summary>
    public class UnresolvedChooseItemData
    {
        public List<Item> AvailableItems;
        public Action<Item> Callback;

        public override string ToString()
        {
            var keys = "NONE";

            // A null or empty list prints as NONE. Null entries print as -1, e.g. {3,-1,8}.
            if (AvailableItems != null && AvailableItems.Any())
            {
                var values = AvailableItems.Select(c => c == null ? -1 : c.UniqueID);
                keys = string.Join(",", values);
            }

            return string.Format("Items available: {{{0}}}", keys);
        }
    }
}
