/*
 * Fields common to every card kind; subclasses add type-specific data.
 */
namespace DBMGameModel.Info
{
    public class CardInfo
    {
        /// <summary>
        /// Treasure kinds; None and Any sit beside the four named kinds.
        /// </summary>
        public enum TreasureTypes
        {
            None,
            Cleric,
            Fighter,
            Mage,
            Thief,
            Any
        }

        public string ReplacesCardNumber { get; internal set; }
        public string CardNumber { get; internal set; }
        public string Name { get; internal set; }
        public string Subtitle { get; internal set; }
        public string Description { get; internal set; }
        /// <summary>
        /// A card can list several treasures, so this is an array rather than a single value.
        /// </summary>
        public TreasureTypes[] Treasures { get; internal set; }
        public int MinimumPlayers { get; internal set; }
        public int Quantity { get; internal set; }
        public int AlternativeArts { get; internal set; }
    }
}
