using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.LuredConditions;

using DBM.Services.Log;
using Newtonsoft.Json;

namespace DBMGameModel.Logic
{
    /// <summary>
    /// Hero class 
    /// </summary>
    public class Hero : LogicCardBase
    {
        /// <summary>
        /// Gets the type of the hero.
        /// </summary>
        /// <value>
        /// The type of the hero.
        /// </value>
        public HeroInfo.HeroTypes HeroType { get; private set; }

        /// <summary>
        /// Gets the initial health.
        /// </summary>
        /// <value>
        /// The initial health.
        /// </value>
        public int InitialHealth { get; private set; }

        /// <summary>
        /// Gets the wounds.
        /// </summary>
        /// <value>
        /// The wounds.
        /// </value>
        public int Wounds { get; private set; }

        /// <summary>
        /// Gets the souls.
        /// </summary>
        /// <value>
        /// The souls.
        /// </value>
        public int Souls { get; private set; }

        /// <summary>
        /// Gets the current health.
        /// </summary>
        /// <value>
        /// The current health.
        /// </value>
        public int CurrentHealth { get; private set; }

        /// <summary>
        /// Gets the lured condition.
        /// </summary>
        /// <value>
        /// The lured condition.
        /// </value>
        public BaseLuredCondition LuredCondition { get; private set; }

        /// <summary>
        /// Gets or sets the string info for the logic logger.
        /// </summary>
        /// <value>
        /// The information string.
        /// </value>
        public string InfoString;

        /// <summary> Active item</summary>
        public Item ActiveItem { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance has item.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has item; otherwise, <c>false</c>.
        /// </value>
        public bool HasItem { get { return ActiveItem != null; } }

        /// <summary>
        /// Gets the last slot passed by the hero.
        /// </summary>
        public DungeonSlot LastSlot { get { return SlotsPassed.LastOrDefault(); } }
        /// <summary>
        /// Current hero SlotsPassed
        /// </summary>
        /// <value>
        /// The slot passed.
        /// </value>
        public List<DungeonSlot> SlotsPassed;

        /// <summary>
        /// HealthInGame is HealthInitial + healthBuff
        /// </summary>
        /// <value>
        /// The health in game.
        /// </value>
        public int HealthInGame { get { return InitialHealth + healthBuff; } }

        /// <summary> helper HalfLife</summary>
        public bool HalfLife
        {
            // True when current health is at or below half the in-game health, rounded up.
            // Example: HealthInGame 5 gives a threshold of 3, so health 3 or lower counts.
            get
            {
                bool isAlmostDead = false;
                // The cast to Double is needed because integer division would truncate 5 / 2 to 2,
                // which lowers the threshold for odd health values.
                if (System.Math.Ceiling((Double)HealthInGame / 2) >= CurrentHealth)
                    isAlmostDead = true;

                return isAlmostDead;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is active hero.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active hero; otherwise, <c>false</c>.
        /// </value>
        public bool IsActiveHero { get; internal set; }

        /// <summary>
        ///  Gets the Dungeon Last Room
        /// </summary>
        public Room LastRoom
        {
            get
            {
                // Null when the hero has passed no slots yet, so LastRoom is null too.
                DungeonSlot lastSlot = LastSlot;
                return lastSlot != null ? lastSlot.TopRoom : null;
            }
        }

        /// <See cref="LastRoom" />
        public DungeonSlot DeadInSlot;

        /// <See cref="LastRoom" />
        public DungeonSlot InsideDungeonSlot;
        /// <summary>
        /// Gets the current room.
        /// </summary>
        /// <value>
        /// The current room.
        /// </value>
        public Room CurrentRoom
        {
            get
            {
                // Stays null while the hero is not inside any dungeon slot.
                Room currentRoom = null;
                if (InsideDungeonSlot != null)
                {
                    currentRoom = InsideDungeonSlot.TopRoom;
                }

                return currentRoom;
            }
        }

        private int healthBuff;

        /// <summary> Nearest boss slot index
        /// use with heroes with NearestBossSlotAbility.</summary>
        public int NearestBossSlotIndex;

        /// <summary> Damage and healing received since the last reset</summary>
        public List<int> DamageTaken{ get; private set; }

        /// <summary>
        /// Hero constructor
        /// uniqueID = -1 => get unique ID from BaseCard
        /// </summary>
        /// <param name="heroInfo">The hero info.</param>
        /// <param name="uniqueID">The unique identifier.</param>
        public Hero(HeroInfo heroInfo, int uniqueID = -1) : base(heroInfo, uniqueID)
        {
            HeroType = heroInfo.HeroType;
            InitialHealth = heroInfo.Health;
            Wounds = heroInfo.Wounds;
            Souls = heroInfo.Souls;
            SlotsPassed = new List<DungeonSlot>();
            // DamageTaken must exist before RestoreHealth runs below, because RestoreHealth clears
            // it.
            DamageTaken = new List<int>();

            //create Lured Condition
            LuredCondition = AbilityFactory.Instance.CreateLuredCondition(heroInfo.LuredCondition.TypeName, this);

            //Create Abilities
            Ability = new Ability(heroInfo.Ability, this);

            // Sets CurrentHealth to InitialHealth and the buff to zero. It runs last so it sees
            // the health just read from heroInfo.
            RestoreHealth();
        }

        /// <summary>
        /// Deal damage or restore health
        /// </summary>
        /// <param name="quantity">The quantity.</param>
        public void Deal(int quantity)
        {
            // A positive quantity heals and a negative one damages. Health never drops below zero,
            // and nothing here caps it at HealthInGame.
            CurrentHealth = Math.Max(CurrentHealth + quantity, 0); //can't have negative health
            // The requested quantity is recorded, not the clamped change. Example: health 2 and
            // Deal(-5) leave health 0 but record -5.
            DamageTaken.Add(quantity);
            LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0} deals {1}. Current health: {2}", this, quantity, CurrentHealth));
        }

        /// <summary>
        /// Gives health to the other buff.
        /// </summary>
        /// <param name="healthBuff">The health buff.</param>
        public void AddBuff(int healthBuff)
        {
            this.healthBuff += healthBuff;
        }

        /// <summary> Gets the damage taken in a single turn and resets it</summary>
        /// <returns>Damage taken</returns>
        public int GetDamageTaken()
        {
            // Entries are signed, so healing offsets damage in the sum, and an empty list gives 0.
            // Clearing afterwards makes each call report only what came since the previous call.
            int dmg = DamageTaken.Sum();
            DamageTaken.Clear();
            return dmg;
        }

        /// <summary>
        /// Restore hero to full health condition.
        /// </summary>
        public void RestoreHealth()
        {
            // Health returns to InitialHealth, not HealthInGame, and the buff is dropped as well.
            // After this call, HealthInGame equals InitialHealth.
            CurrentHealth = InitialHealth;
            DamageTaken.Clear();
            healthBuff = 0;
        }

        internal override byte[] GetHashBytes()
        {
            // The order of fields is part of the hash, so reordering changes every value. The item
            // and slot bytes are appended only when present, so the length varies too.
            List<byte> result = new List<byte>();
            result.AddRange(base.GetHashBytes());
            result.AddRange(BitConverter.GetBytes(NearestBossSlotIndex));
            result.AddRange(BitConverter.GetBytes(CurrentHealth));

            if (HasItem)
                result.AddRange(ActiveItem.GetHashBytes());

            if(InsideDungeonSlot != null)
                result.AddRange(InsideDungeonSlot.GetHashBytes());

            return result.ToArray();
        }

        /// <summary>
        ///  Calculates the Hero total damage to a Boss ability based with a specific passed based on a passed Boss and its gameboard
        /// </summary>
        /// <param name="gameboard">The Gameboard.</param>
        /// <param name="bossOwner">The Boss Owner.</param>
        public int GetTotalDamage(GameBoard gameboard, Boss bossOwner, DungeonSlot slot, IEnumerable<Room> rooms = null)
        {
            Room room = slot.TopRoom;

            // Starts from the boss damage for the slot. The hero's own passives may then adjust
            // both the damage and a multiplier.
            int resultDamage = bossOwner.GetTotalDamage(gameboard, slot, rooms);

            int modifier = 1;

            // Hero passives apply only when this hero belongs to the given boss. Otherwise the
            // boss damage is returned unchanged, since modifier stays 1.
            if (gameboard.GetOwnerPlayer(this) == bossOwner)
            {
                // The hero ability is listed before the held item's hero ability.
                List<Ability> abilities = new List<Ability>();
                if (Ability != null)
                    abilities.Add(Ability);
                if (HasItem)
                    abilities.Add(ActiveItem.HeroAbility);

                Ability.GetPassiveDamage(gameboard, slot.TopRoom, abilities, ref resultDamage, ref modifier);
            }

            // The modifier multiplies the final total. Example: damage 3 with modifier 2 returns
            // 6.
            return resultDamage * modifier;
        }
    }
}
