/*
 * Holds an AI deck's name and its spell, room and item card arrays, settable only within this
 * assembly.
 */
namespace DBMGameModel.Info
{
    public class AICardDeckInfo
    {
        public string Name { get; internal set; }
        public AISpellInfo[] SpellCards { get; internal set; }
        public AIRoomInfo[] RoomCards { get; internal set; }
        public AIItemInfo[] ItemCards { get; internal set; }
    }
}
