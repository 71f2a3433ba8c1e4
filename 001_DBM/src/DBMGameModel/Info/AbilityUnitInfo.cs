/*
 * Plain record of one ability unit's definition: its type, its condition and trigger
 * type-parameter pairs, its effects and a CanAvoid flag. All setters are internal.
 */
using System;

namespace DBMGameModel.Info
{
    public class AbilityUnitInfo
    {
        public AbilityUnitTypes AbilityUnitType { get; internal set; }
        public TypeParametersPair[] Conditions { get; internal set; }
        public EffectInfo[] Effects { get; internal set; }
        public TypeParametersPair Trigger { get; internal set; }
        public Boolean CanAvoid { get; internal set; }
    }
}
