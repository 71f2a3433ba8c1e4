/*
 * Boss card data adding XP, a gender flag, a level-up ability and a character offset to the shared
 * card fields.
 */
namespace DBMGameModel.Info
{
    public class BossInfo : CardInfo
    {
        public int XP { get; internal set; }
        public bool IsMale { get; internal set; }
        public AbilityInfo LevelUpAbility { get; internal set; }
        public Point CharacterOffset { get; internal set; }
    }    
}
