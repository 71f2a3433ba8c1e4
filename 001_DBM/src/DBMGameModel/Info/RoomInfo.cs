/*
 * Room card data: monster or trap kind, advanced flag, damage, ability, a counter and a category
 * that only this class can set.
 */
using DBMGameModel.Logic;

namespace DBMGameModel.Info
{
    public class RoomInfo : CardInfo
    {
        public enum RoomTypes
        {
            Monster,
            Trap
        }

        public bool IsAdvanced { get; internal set; }
        public RoomTypes RoomType { get; internal set; }
        public int Damage { get; internal set; }
        public RoomCategory RoomCategory { get; private set; }
        public AbilityInfo Ability { get; internal set; }
        public int Counter { get; internal set; }
    }
}
