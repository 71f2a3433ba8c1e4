/*
 * Describes an AI room card and turns its raw list of factor names into counted enum values.
 * Assigning Factors groups equal names, converts each name through StringToEnum and stores one
 * (factor, count) pair per distinct name in AIFactors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Info
{
    public class AIRoomInfo
    {
        public string CardNumber { get; internal set; }

        /// <summary>
        /// Input only: the getter returns null, and the parsed result lives in AIFactors.
        /// </summary>
        public List<string> Factors
        {
            get { return null; }
            internal set
            {
                if (value == null)
                {
                    throw new ArgumentException("Empty targets for AI room " + this.CardNumber);
                }

                // Each assignment replaces AIFactors, so setting Factors twice keeps only the
                // second list.
                this.AIFactors = new List<Tuple<AIRoomFactorTypes, int>>();

                // Grouping is case-sensitive, so "Kill" and "kill" form two pairs even though both
                // map to Kill; for ["Kill","Kill","Spell"] the result is (Kill,2),(Spell,1).
                foreach (var target in value.GroupBy(f => f))
                {
                    this.AIFactors.Add(Tuple.Create(this.StringToEnum(target.Key), target.Count()));
                }
            }
        }

        public List<Tuple<AIRoomFactorTypes, int>> AIFactors { get; private set; }

        AIRoomFactorTypes StringToEnum(string value)
        {
            if (value.Equals("Kill", StringComparison.InvariantCultureIgnoreCase)) return AIRoomFactorTypes.Kill;
            if (value.Equals("Spell", StringComparison.InvariantCultureIgnoreCase)) return AIRoomFactorTypes.Spell;
            if (value.Equals("Combo", StringComparison.InvariantCultureIgnoreCase)) return AIRoomFactorTypes.Combo;
            if (value.Equals("Positive", StringComparison.InvariantCultureIgnoreCase)) return AIRoomFactorTypes.Positive;
            if (value.Equals("Destroy", StringComparison.InvariantCultureIgnoreCase)) return AIRoomFactorTypes.Destroy;
            if (value.Equals("Negative", StringComparison.InvariantCultureIgnoreCase)) return AIRoomFactorTypes.Negative;
            if (value.Equals("Advanced", StringComparison.InvariantCultureIgnoreCase)) return AIRoomFactorTypes.Advanced;
            if (value.Equals("Lure", StringComparison.InvariantCultureIgnoreCase)) return AIRoomFactorTypes.Lure;
            
            throw new ArgumentException(string.Format("Invalid factor \"{0}\" for AI room \"{1}\"", value, this.CardNumber));
        }
    }
}
