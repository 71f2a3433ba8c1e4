/*
 * A named deck holding one array per card kind: bosses, spells, rooms, heroes and items, filled
 * only from within this assembly.
 */
namespace DBMGameModel.Info
{
    public class CardDeckInfo
    {
        public string Name { get; internal set; }
        public BossInfo[] BossCards { get; internal set; }
        public SpellInfo[] SpellCards { get; internal set; }
        public RoomInfo[] RoomCards { get; internal set; }
        public HeroInfo[] HeroCards { get; internal set; }
        public ItemInfo[] ItemCards { get; internal set; }
    }
}
