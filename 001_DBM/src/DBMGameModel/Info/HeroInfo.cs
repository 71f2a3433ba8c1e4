/*
 * Hero card data: an Ordinary or Epic kind, health, wounds, souls, a star flag, an ability, a
 * lured condition and a character offset.
 */
namespace DBMGameModel.Info
{
    public class HeroInfo : CardInfo
    {
        public enum HeroTypes
        {
            Ordinary,
            Epic
        }

        public HeroTypes HeroType { get; internal set; }
        public int Health { get; internal set; }
        public int Wounds { get; internal set; }
        public int Souls { get; internal set; }
        public bool HasStar { get; internal set; }
        public TypeParametersPair LuredCondition { get; internal set; }
        public AbilityInfo Ability { get; internal set; }
        public Point CharacterOffset { get; internal set; }
    }
}
