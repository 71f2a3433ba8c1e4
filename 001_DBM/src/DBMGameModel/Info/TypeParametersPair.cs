/*
 * A type name paired with its string parameters, used for effect targets and commands and for hero
 * and item conditions.
 */
namespace DBMGameModel.Info
{
    public class TypeParametersPair
    {
        public string TypeName { get; internal set; }
        public string[] Parameters { get; internal set; }
    }
}
