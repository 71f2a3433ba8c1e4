/*
 * Item card data whose Description holds two newline-separated parts, exposed as PowerUp and
 * Reward and skipped by JSON serialization.
 */
using Newtonsoft.Json;

namespace DBMGameModel.Info
{
    public class ItemInfo : CardInfo
    {
        [JsonIgnore]
        public string PowerUp 
        { 
            get
            {
                if (this.Description == null)
                {
                    return string.Empty;
                }

                // Text before the first newline, or the whole description when it has none.
                return this.Description.Split('\n')[0]; 
            } 
        }

        [JsonIgnore]
        public string Reward
        {
            get
            {
                if (this.Description == null)
                {
                    return string.Empty;
                }

                // Requires a second line; a one-line Description makes index 1 throw
                // IndexOutOfRangeException.
                return this.Description.Split('\n')[1];
            }
        }

        public AbilityInfo BossAbility { get; internal set; }
        public AbilityInfo HeroAbility { get; internal set; }
        public TypeParametersPair AttachCondition { get; internal set; }
    }
}
