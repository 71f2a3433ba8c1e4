using System;
using System.Collections.Generic;

using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities;
using System.Linq;

namespace DBMGameModel.Logic
{
    /// <summary>
    /// Room Class
    /// </summary>
    public class Room : LogicCardBase
    {
        /// <summary>
        /// Gets a value indicating whether this room is advanced.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is advanced; otherwise, <c>false</c>.
        /// </value>
        public bool IsAdvanced { get; private set; }

        /// <summary>
        /// Gets the type of the room.
        /// </summary>
        /// <value>
        /// The type of the room.
        /// </value>
        public RoomInfo.RoomTypes RoomType { get; private set; }

        /// <summary>
        /// Gets the damage.
        /// </summary>
        /// <value>
        /// The damage.
        /// </value>
        public int  InitialDamage { get; private set; }

        /// <summary>
        /// Gets the counter.
        /// </summary>
        /// <value>
        /// The counter.
        /// </value>
        public int Counter { get; private set; }

        /// <summary>
        /// Gets the damage cause to Hero/es or change the room state
        /// </summary>
        /// <value>
        /// The damage.
        /// </value>
        public int Damage { get { return DealDamage + InitialDamage + Counter; } }

        /// <summary>
        /// Gets hero damage.
        /// </summary>
        public int DealDamage { get; private set; }

        /// <summary>
        /// Gets or sets the string info for the logic logger.
        /// </summary>
        /// <value>
        /// The information string.
        /// </value>
        public string InfoString;

        /// <summary>
        /// Gets the category of the room.
        /// </summary>
        /// <value>
        /// The room category.
        /// </value>
        public RoomCategory RoomCategory { get; private set; }

        // This is used to Ability Target Condition UsedAbility
        public bool IsAbilityUsed = false;

        /// <summary>
        /// Room constructor
        /// uniqueID = -1 => get unique ID from BaseCard
        /// </summary>
        /// <param name="roomInfo">The room information.</param>
        /// <param name="uniqueID">The unique identifier.</param>
        /// <param name="alternativeArt">ArtID if different from 0</param>
        public Room(RoomInfo roomInfo, int uniqueID = -1, int alternativeArt = 0) : base(roomInfo, uniqueID, alternativeArt)
        {
            IsAdvanced = roomInfo.IsAdvanced;
            RoomType = roomInfo.RoomType;
            // Damage adds DealDamage and Counter to this base value. Example: base 2, counter 1
            // and 3 dealt give 6.
            InitialDamage = roomInfo.Damage;
            RoomCategory = roomInfo.RoomCategory;
            Counter = roomInfo.Counter;

            // Ability is assigned before RestoreRoom so that its lock gets reset there.
            Ability = new Ability(roomInfo.Ability, this);

            RestoreRoom();
        }

        /// <summary>
        /// Deal damage the current Hero/es
        /// </summary>
        /// <param name="damageIncrement">The damage increment.</param>
        public void Deal(int damageIncrement)
        {
            // This accumulates with no clamp, so a negative increment lowers the total and it can
            // go below zero.
            DealDamage = DealDamage + damageIncrement;
        }

        /// <summary>
        /// Restore room to its initial state
        /// </summary>
        public void RestoreRoom()
        {
            // Only the dealt damage and the ability lock are reset. Counter and IsAbilityUsed keep
            // their values.
            DealDamage = 0;
            if (Ability != null)
            {
                Ability.IsLocked = false;
            }
        }

        /// <summary>
        /// Check with the Room is of a particular RoomTreasureType Category
        /// </summary>
        /// <param name="type">The RoomTreasureType.</param>
        /// <returns>true or false depending on the room.</returns>
        public bool Check(RoomTreasureType type)
        {
            var result = false;

            switch (type)
            {
                case RoomTreasureType.Any:
                    result = true;
                    break;
                case RoomTreasureType.SingleTreasure:
                    // A room with no treasures matches neither SingleTreasure nor MultiTreasure,
                    // only Any.
                    result = Treasures.Length == 1;
                    break;
                case RoomTreasureType.MultiTreasure:
                    result = Treasures.Length > 1;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Check with the Room is of a particular RoomLevels Category
        /// </summary>
        /// <param name="level">The RoomLevels.</param>
        /// <returns>true or false depending on the room.</returns>
        public bool Check(RoomLevels level)
        {
            bool result = false;
            // Any level value not listed here yields false.
            switch (level)
            {
                case RoomLevels.Any:
                    result = true;
                    break;
                case RoomLevels.Advanced:
                    result = IsAdvanced;
                    break;
                case RoomLevels.Ordinary:
                    result = !IsAdvanced;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Check with the Room is of a particular RoomTreasureType Category
        /// </summary>
        /// <param name="roomTreasureType">The RoomTypes.</param>
        /// <returns>true or false depending on the room.</returns>
        public bool Check(RoomTypes roomTreasureType)
        {
            var result = false;

            switch (roomTreasureType)
            {
                case RoomTypes.Any:
                    result = true;
                    break;
                case RoomTypes.Monster:
                    // RoomType is RoomInfo.RoomTypes, a different enum from RoomTypes, so the two
                    // are matched by name. Renaming a member in either enum breaks the match.
                    result = RoomType.ToString() == RoomTypes.Monster.ToString();
                    break;
                case RoomTypes.Trap:
                    result = RoomType.ToString() == RoomTypes.Trap.ToString();
                    break;
            }

            return result;
        }

        public override ILogicCard ShallowCopy()
        {
            // MemberwiseClone shares the Ability reference. The ability is therefore copied and
            // bound to the clone, while other reference fields stay shared with the original.
            Room shallowRoom = this.MemberwiseClone() as Room;
            shallowRoom.Ability = Ability.ShallowCopy(shallowRoom);
            return shallowRoom;
        }

        internal override byte[] GetHashBytes()
        {
            // The field order fixes the hash value. InfoString and InitialDamage are not part of
            // it.
            List<byte> result = new List<byte>();
            result.AddRange(base.GetHashBytes());
            // A bool contributes one byte and each int four bytes, in the machine's byte order.
            result.AddRange(BitConverter.GetBytes(IsAbilityUsed));
            result.AddRange(BitConverter.GetBytes(DealDamage));
            result.AddRange(BitConverter.GetBytes(Counter));

            return result.ToArray();
        }

        public void IncrementCounter(int i = 1)
        {
            // Counter never goes below zero. Example: counter 1 with i = -3 becomes 0.
            Counter = Math.Min(int.MaxValue, Math.Max(Counter + i, 0));
        }
    }
}
