/*
 * An effect as lists of target and command type names with their string parameters.
 */
namespace DBMGameModel.Info
{
    public class EffectInfo
    {
        public TypeParametersPair[] Targets { get; internal set; }
        public TypeParametersPair[] Commands { get; internal set; }
    }
}
