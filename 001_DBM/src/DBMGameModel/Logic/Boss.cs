/*
 * Holds one player's boss card and all of that player's game state: the hands of rooms and spells,
 * a dungeon of five slots, the active and discarded items, and the heroes counted as souls or
 * wounds. Wounds, Souls and Score are computed on every read. They add up the hero lists, the
 * temporary per-turn values and any passive amounts that GetAllActiveAbilities collects. Those
 * abilities come from active dungeon rooms, end-of-game spells, the unlocked level-up ability and
 * the active item. BuildRoom and UndoBuildRoom move rooms between the hand and the slots.
 * EndOfTurnReset clears per-turn state. GetHashBytes serializes the player state into bytes.
 */
using DBM.Services.Log;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using DBMGameModel.Logic.Abilities.Conditions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DBMGameModel.Logic
{
    public class Boss : LogicCardBase
    {
        #region Members

        /// <summary>
        /// Optional board reference given at construction. When it is null, the passive wounds,
        /// souls and treasures are all zero.
        /// </summary>
        private GameBoard gameBoard;

        public enum PlayerTypes { Human, RemoteHuman, AI }

        public bool IsBacker;
        public int PlayerId;
        public string InfoString;
        public string Alias;
        
        //External Game states
        public PlayerTypes PlayerType;
        public PlayerInteractionBase PlayerInteraction;
      
        //Game states
        internal bool IsManuallyKilled;
        public bool IsActivePlayer;
        public bool IsLevelUpUnlocked;
        public bool ForceSkipAdventure;
        /// <summary>
        /// Card number of a room the player must build. When it is set, CanBuildRoom accepts only a
        /// room with that CardNumber. It is also included in GetHashBytes.
        /// </summary>
        public string ForcedToBuildRoom;
        /// <summary>
        /// Added directly into Wounds, and reset to zero by EndOfTurnReset. UntilEndOfTurnSouls
        /// works the same way for Souls.
        /// </summary>
        public int UntilEndOfTurnWounds;
        public int UntilEndOfTurnSouls;
        /// <summary>
        /// When true, IsAlive returns true even for a manually killed boss. EndOfTurnReset clears
        /// it.
        /// </summary>
        public bool CannotDieByWounds;
        public bool DisablePlaySpells;
        public List<Item> DiscardItems;
        /// <summary>
        /// These sequences are never mutated in place. AddTolist and RemoveFromList assign a new
        /// list or query to the field, so earlier enumerations keep their old contents.
        /// </summary>
        public IEnumerable<Hero> SoulsHeroes;
        public IEnumerable<Hero> WoundsHeroes;
        /// <summary>
        /// Per-turn copies of the soul and wound heroes. RestoreDungeon replaces them with empty
        /// lists at the end of each turn.
        /// </summary>
        public IEnumerable<Hero> SoulsHeroesInThisTurn;
        public IEnumerable<Hero> WoundsHeroesInThisTurn;
        /// <summary>
        /// The abilities of these spells are always included in GetAllActiveAbilities, whether or
        /// not the dungeon has active rooms.
        /// </summary>
        public List<Spell> UntilEndOfGameSpells;
        public Queue<Hero> EntranceQueue;

        //Hand
        public List<Spell> SpellsInHand;
        public List<Room> RoomsInHand;

        //Physical Representation
        public List<DungeonSlot> Dungeon;

        public string Name { get; private set; }

        public bool IsMale { get; private set; }

        public Room LastRoomBuilded { get; private set; }

        public string UIName
        {
            get
            {
                return string.IsNullOrEmpty(Alias) ? Name : Alias;
            }
        }

        public bool IsAlive
        {
            // Alive means not manually killed and below the board's wound limit, or protected by
            // CannotDieByWounds. For example, a manually killed boss with CannotDieByWounds set
            // still counts as alive.
            get { return (!IsManuallyKilled && Wounds < GameBoard.WOUNDS_TO_DIE) || CannotDieByWounds; }
        }

        public int Wounds
        {
            // Recomputed on every read. For example, two wound heroes with 2 and 1 wounds, plus 1
            // passive wound and 0 temporary wounds, give 4.
            get { return (from Hero hero in WoundsHeroes select hero.Wounds).Sum() + CalculatePassiveWounds() + UntilEndOfTurnWounds; }
        }

        public int Souls
        {
            get { return (from Hero hero in SoulsHeroes select hero.Souls).Sum() + CalculatePassiveSouls() + UntilEndOfTurnSouls; }
        }

        public int Score
        {
            // For example, Souls 7 and Wounds 3 give a Score of 4. The score can be negative.
            get { return Souls - Wounds; }
        }

        public bool HasItem
        {
            get
            {
                return ActiveItem != null;
            }
        }
        /// <summary>
        /// Starts at 1. It widens BuildableSlots, caps pending builds in BuildRoom, and must be
        /// above 0 for CanBuildRoom to succeed.
        /// </summary>
        public int MaxBuildRoomLimit { get; set; }
        

        public IEnumerable<Room> DungeonActiveRooms
        {
            get {
                // Only the top room of each built, active, non-pending slot counts, so rooms
                // buried under others add nothing here.
                return from DungeonSlot slot in Dungeon where slot.IsActive && !slot.PendingToBeBuilt && slot.RoomStack.Count > 0 select slot.RoomStack.Peek();
            }
        }
        public IEnumerable<DungeonSlot> DungeonBuildedSlots
        {
            get
            {
                return from DungeonSlot slot in Dungeon where !slot.PendingToBeBuilt && slot.RoomStack.Count > 0 select slot;
            }
        }
        public IEnumerable<DungeonSlot> BuildableSlots
        {
            get
            {
                // A dungeon with fewer than five rooms exposes MaxBuildRoomLimit extra slots. For
                // example, size 2 with limit 1 gives 3 slots, and size 5 gives all 5. Take stops
                // at the list length.
                int numOfSlotsToTake = this.DungeonSize;
                if (numOfSlotsToTake < 5)
                {
                    numOfSlotsToTake += MaxBuildRoomLimit;
                }
                return Dungeon.Take(numOfSlotsToTake);
            }
        }
        public int DungeonSize
        {
            get
            {
                // Position of the last built slot plus one, so empty gaps before it still count.
                // Built slots 0 and 2 give 3. With no built slot, FindLastIndex returns -1, which
                // gives 0.
                return Dungeon.FindLastIndex(slot => !slot.PendingToBeBuilt && slot.RoomStack.Count > 0) + 1;
            }
        }

        public Item ActiveItem { get; private set; }
        public int XP { get; private set; }

        public IEnumerable<Item> AllItems
        {
            get
            {
                if (this.HasItem)
                {
                    // Union drops duplicates, so an item that is both active and in the discard
                    // list appears once.
                    return DiscardItems.Union(new List<Item> { this.ActiveItem });
                }
                return DiscardItems;
            }
        }

        public List<ILogicCard> AllCardsInHand
        {
            get
            {
                // Order is rooms first, then spells, then the active item if there is one.
                List<ILogicCard> allCards = new List<ILogicCard>();
                allCards.AddRange(this.RoomsInHand);
                allCards.AddRange(this.SpellsInHand);
                if (this.HasItem)
                {
                    allCards.Add(this.ActiveItem);
                }
                return allCards;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates five empty dungeon slots, binds the level-up ability to this boss, and starts
        /// with a build limit of 1. Without a gameboard, passive scoring is disabled.
        /// </summary>
        public Boss(BossInfo bossInfo, int uniqueID = -1, GameBoard gameboard = null)
            : base(bossInfo, uniqueID)
        {
            this.Name = bossInfo.Name;
            this.IsMale = bossInfo.IsMale;
            this.XP = bossInfo.XP;
            this.Ability = new Ability(bossInfo.LevelUpAbility, this);
            this.MaxBuildRoomLimit = 1;
            this.ForceSkipAdventure = false;
            DiscardItems = new List<Item>();
            SoulsHeroes = new List<Hero>();
            WoundsHeroes = new List<Hero>();
            SoulsHeroesInThisTurn = new List<Hero>();
            WoundsHeroesInThisTurn = new List<Hero>();
            EntranceQueue = new Queue<Hero>();
            SpellsInHand = new List<Spell>();
            RoomsInHand = new List<Room>();

            Dungeon = new List<DungeonSlot>();
            UntilEndOfGameSpells = new List<Spell>();


            for (int i = 0; i < 5; i++)
            {
                Dungeon.Add(new DungeonSlot());
            }
            this.gameBoard = gameboard;
        }

        #endregion
        #region Internal Methods
        /// <summary>
        /// The checks run in this order: the room is in hand, the pending limit, a slot is given
        /// for a full dungeon, the slot belongs to this dungeon, and the slot is not past the first
        /// gap. Only after all of them is the room built and removed from hand.
        /// </summary>
        internal void BuildRoom(Room roomToBeBuilt, DungeonSlot dungeonSlot = null)
        {
            LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0} build: {1}", this, roomToBeBuilt));

            if (!this.RoomsInHand.Contains(roomToBeBuilt))
            {
                throw new InvalidOperationException("The room to be built must be in the player hand");
            }
            // This counts slots already pending. With a limit of 1, it throws only when two or
            // more slots are already pending.
            if (this.Dungeon.Count(slot => slot.PendingToBeBuilt) > MaxBuildRoomLimit)
            {
                throw new InvalidOperationException("The maximun rooms to build by this player is reached");
            }

            if (dungeonSlot == null && this.DungeonSize == 5)
            {
                throw new InvalidOperationException("Because player dungeon if full, an dungeon slot must be specified");
            }

            if (dungeonSlot != null && !this.Dungeon.Contains(dungeonSlot))
            {
                throw new InvalidOperationException("The dungeon slot must be in the player dungeon");
            }
            var firstEmptySlot = this.Dungeon.FirstOrDefault(slot => slot.IsEmpty && !slot.PendingToBeBuilt);
            // A room cannot skip over an empty slot. With slots 0 and 1 built and slot 2 empty,
            // asking for slot 3 throws, while slot 1 (building over an existing room) is allowed.
            if (dungeonSlot != null && firstEmptySlot != null && this.Dungeon.IndexOf(dungeonSlot) > this.Dungeon.IndexOf(firstEmptySlot))
            {
                throw new InvalidOperationException("This slot can't be builded because there are previous empty slots");
            }

            // With no slot given, the room goes to the first empty, non-pending slot.
            if (dungeonSlot == null && firstEmptySlot != null)
            {
                dungeonSlot = firstEmptySlot;
            }

            int dungeonSlotIndex = Dungeon.IndexOf(dungeonSlot);
            LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("Built slot index: {0}", dungeonSlotIndex));

            // Cleared again by EndOfTurnReset.
            this.LastRoomBuilded = roomToBeBuilt;
            
            dungeonSlot.BuildRoom(roomToBeBuilt);
            RoomsInHand.Remove(roomToBeBuilt);
        }
        internal bool UndoBuildRoom(Room roomToUndoBuild = null)
        {
            // A null argument undoes every pending slot. Otherwise only the pending slots whose
            // top room is the given room are undone. ToList takes the snapshot before the flags
            // change.
            var slotsToUndo = this.Dungeon.Where(slot => slot.PendingToBeBuilt && (roomToUndoBuild == null || roomToUndoBuild == slot.TopRoom)).ToList();

            foreach (var slot in slotsToUndo)
            {
                // Pops the top room back into the hand and clears the pending flag. The method
                // returns true only if at least one slot was undone.
                Room room = slot.RoomStack.Pop();
                slot.PendingToBeBuilt = false;
                this.RoomsInHand.Add(room);
                LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0} undo build room: {1}", this, room.CardNumber));
            }
            return slotsToUndo.Count > 0;
        }
        internal void SetActiveItem(Item item)
        {
            if (this.HasItem)
            {
                throw new InvalidOperationException("There is another Item as active");
            }
            // Throws if an item is already active. The new item is reset before use, and then
            // taken out of the discard list if it was there.
            item.ResetItem();
            this.ActiveItem = item;
            this.DiscardItems.Remove(item);
        }
        internal void DiscardActiveItem()
        {
            // Does nothing when there is no active item.
            if (HasItem)
            {
                this.DiscardItems.Add(this.ActiveItem);
                this.ActiveItem = null;
            }
        }

        

        /// <summary>
        /// Clears the boss ability and all until-end-of-turn values, then RestoreDungeon
        /// reactivates every slot and empties the per-turn hero lists.
        /// </summary>
        public void EndOfTurnReset()
        {
            if (Ability != null)
            {
                Ability.Clean();
            }
            LastRoomBuilded = null;
            UntilEndOfTurnWounds = 0;
            UntilEndOfTurnSouls = 0;
            CannotDieByWounds = false;

            RestoreDungeon();
        }

        public IEnumerable<CardInfo.TreasureTypes> DungeonTreasures(DungeonSlot slotToSkip = null, Room roomToSkip = null)
        {
            // Only built, active, non-pending slots contribute, and slotToSkip is left out
            // entirely.
            var slots = from DungeonSlot slot in this.Dungeon where slot.RoomStack.Count > 0 && slot.IsActive && !slot.PendingToBeBuilt && slotToSkip != slot select slot;
            var tresures = new List<CardInfo.TreasureTypes>();
            foreach (var slot in slots)
            {
                Room room = slot.TopRoom;
                if (room == roomToSkip)
                {
                    // A Stack enumerates from the top, so index 1 is the room directly under
                    // roomToSkip. A slot holding only that room adds nothing.
                    room = slot.RoomStack.Count > 1 ? slot.RoomStack.ToList()[1] : null;
                }
                if (room != null)
                {
                    // Each treasure is repeated TreasuresMultiplier times. A room with two
                    // treasures and a multiplier of 2 adds four entries, and a multiplier of 0
                    // adds none.
                    tresures.AddRange(from CardInfo.TreasureTypes treasure in room.Treasures from i in Enumerable.Repeat(treasure, slot.TreasuresMultiplier) select treasure);
                }
            }
            // The boss card's own Treasures and any passive treasures are appended after the
            // dungeon rooms.
            tresures.AddRange(Treasures);
            tresures.AddRange(CalculatePassiveTreasures());
            return tresures;
        }

        public bool CanBuildRoom(GameBoard gameboard, Room room, bool ignoreGamePhase = false)
        {
            var isBuildPhase = ignoreGamePhase || gameboard.IsPlayerBuildTurn(this);
            var isMatchWithForceRoom = this.ForcedToBuildRoom == null || this.ForcedToBuildRoom == room.CardNumber;
            // Every condition must hold: the build phase (or ignoreGamePhase), no active spell
            // battle, a match with the forced room, a limit above 0, and at least one slot that
            // accepts the room.
            return isBuildPhase && !gameboard.IsSpellBattleActive && isMatchWithForceRoom && MaxBuildRoomLimit > 0
                && this.Dungeon.Any(slot => slot.CanBuildRoom(room));
        }

        public void AddSoul(Hero hero)
        {
            // Nothing checks for duplicates, so adding the same hero twice counts its souls twice.
            AddTolist(ref this.SoulsHeroes, hero);
            AddTolist(ref this.SoulsHeroesInThisTurn, hero);
        }
        public void AddWound(Hero hero)
        {
            AddTolist(ref this.WoundsHeroes, hero);
            AddTolist(ref this.WoundsHeroesInThisTurn, hero);
        }
        public void RemoveSouls(Hero hero)
        {
            RemoveFromList(ref this.SoulsHeroes, hero);
            RemoveFromList(ref this.SoulsHeroesInThisTurn, hero);
        }
        public void RemoveWound(Hero hero)
        {
            RemoveFromList(ref this.WoundsHeroes, hero);
            RemoveFromList(ref this.WoundsHeroesInThisTurn, hero);
        }

        public bool ContainsWound(ILogicCard hero)
        {
            return this.WoundsHeroes.Any(h => h == hero);
        }
        public bool ContainsSoul(ILogicCard hero)
        {
            return this.SoulsHeroes.Any(h => h == hero);
        }

        private void AddTolist(ref  IEnumerable<Hero> hero, Hero heroToAdd)
        {
            // Copying into a new list also materializes any deferred query left by RemoveFromList.
            var list = new List<Hero>(hero);
            list.Add(heroToAdd);
            hero = list;
        }
        private void RemoveFromList(ref IEnumerable<Hero> hero, Hero heroToRemove)
        {
            // Removes every occurrence of the hero. The result is a deferred query, so it is
            // filtered again each time it is enumerated.
            hero = from h in hero where h != heroToRemove select h;
        }
        public bool CanPlayAbility(GameBoard gameboard, LogicCardBase card)
        {
            var ability = card.Ability;

            // Every check must pass. They are evaluated left to right and stop at the first
            // failure.
            return IsAlive && ability != null && ability.IsActivatedByUser && CheckAbilitiesConditions(gameboard, ability)
                   && this.CardIsNotPendingToResolve(gameboard, card) && this.CardInHandIsNotTargetOfPendingAbility(gameboard, card)
                   && this.CanPlayAbilityByCardType(card);
        }

        private bool CheckAbilitiesConditions(GameBoard gameboard, Ability ability)
        {
            bool isConditionMet = true;
            foreach (var unit in ability.AbilityUnits)
            {
                // Units of type And are skipped. The first other unit whose conditions fail makes
                // the result false, and an ability with no units passes.
                if (isConditionMet && unit.AbilityUnitType != AbilityUnitTypes.And && !unit.CheckConditions(gameboard))
                {
                    isConditionMet = false;
                    break;
                }
            }
            return isConditionMet;
        }

        private bool CardIsNotPendingToResolve(GameBoard gameboard, LogicCardBase card)
        {
            // An ability owner that already has a pending transaction cannot start another one.
            return !gameboard.PendingAbilityTransactions.Exists(t => t.AbilityOwner == card);
        }
        private bool CardInHandIsNotTargetOfPendingAbility(GameBoard gameboard, LogicCardBase card)
        {
            bool result = true;
            if (this.AllCardsInHand.Contains(card))
            {
                // Flattens the command targets of every pending transaction. A card in hand that
                // any of them targets cannot be played.
                result = !gameboard.PendingAbilityTransactions.SelectMany(trans => trans.AbilityUnits).SelectMany(abilityUnit => abilityUnit.GetCommandTargets()).Contains(card);
            }
            return result;
        }
        private bool CanPlayAbilityByCardType(LogicCardBase card)
        {
            bool canPlay = true;
            var ability = card.Ability;
            // Only rooms, bosses, spells and items are restricted. Any other card type passes this
            // check.
            if (card is Room)
            {
                // Passive room abilities are never played by hand, and the room must be an active
                // top room in this dungeon.
                canPlay = !ability.IsPassiveType && this.DungeonActiveRooms.Contains(card);
            }
            else if (card is Boss)
            {
                // A boss may play only its own ability, and only after level-up is unlocked.
                canPlay = this.IsLevelUpUnlocked && card == this;
            }
            else if (card is Spell)
            {
                canPlay = !this.DisablePlaySpells && this.SpellsInHand.Contains(card);
            }
            else if (card is Item)
            {
                // Items are matched by UniqueID, not by reference, so a copy of the active item
                // also qualifies.
                canPlay = HasItem && ActiveItem.UniqueID == card.UniqueID;
            }

            return canPlay;
        }
        /// <summary>
        /// Returns true as soon as any unit of an active room's ability reports
        /// IsCanChooseCardToDraw.
        /// </summary>
        public bool IsCanChooseCardToDraw()
        {
            foreach (var room in this.DungeonActiveRooms)
            {
                var ability = room.Ability;
                if (ability != null)
                {
                    foreach (var unit in ability.AbilityUnits)
                    {
                        if (unit.IsCanChooseCardToDraw())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public string PrintDungeon()
        {
            StringBuilder descriptiveString = new StringBuilder();
            // Prints from the deepest slot back to slot 0. Index 5 is never printed because
            // DungeonSize is at most 5. A size of 3 prints slots 2, 1 and 0 in that order.
            for (int i = 5; i >= 0; i--)
            {
                if (i < DungeonSize)
                {
                    descriptiveString.AppendFormat(" [{0}]", Dungeon[i].RoomStack.Peek().CardNumber);
                }
            }
            return descriptiveString.ToString();
        }

        public string PrintRoomsHand()
        {
            StringBuilder descriptiveString = new StringBuilder();

            for (int i = 0; i < RoomsInHand.Count; i++)
            {
                descriptiveString.AppendFormat(" [{0}]", RoomsInHand[i].CardNumber);
            }
            return descriptiveString.ToString();
        }

        public string PrintSpellsHand()
        {
            StringBuilder descriptiveString = new StringBuilder();
            for (int i = 0; i < SpellsInHand.Count; i++)
            {
                descriptiveString.AppendFormat(" [{0}]", SpellsInHand[i].CardNumber);
            }

            return descriptiveString.ToString();
        }

        #endregion

        #region Damage

        public int GetTotalDamage(GameBoard gameboard, Room room, IEnumerable<Room> rooms = null)
        {
            return GetTotalDamage(gameboard, this.Dungeon.FirstOrDefault(s => s.TopRoom == room), rooms);
        }

        /// <summary>
        /// Passive damage adds are summed and their multipliers are multiplied. Room damage 2, slot
        /// AbilityDamage 1 and one passive (+1, x2) give (1+2+1)*2 = 8. An empty slot gives 0.
        /// </summary>
        public int GetTotalDamage(GameBoard gameboard, DungeonSlot slot, IEnumerable<Room> rooms = null)
        {
            var room = slot.TopRoom;
            int totalDamage = 0;
            if (room != null)
            {
                int passiveNumberDamage = 0;
                int passiveNumberDamageTimes = 1;

                // Targets are resolved here so that each passive command sees its current targets.
                // When rooms is passed, it replaces the dungeon rooms as the source of abilities.
                foreach (var abilityUnit in GetAllActiveAbilities<IPassiveDamageCommand>(gameboard, true, rooms))
                {
                    Tuple<int, int> passiveDamageCommand = abilityUnit.GetPassiveDamageCommand(gameboard, room);
                    passiveNumberDamage += passiveDamageCommand.Item1;
                    passiveNumberDamageTimes *= passiveDamageCommand.Item2;
                }

                totalDamage = (passiveNumberDamage + room.Damage + slot.AbilityDamage) * passiveNumberDamageTimes;
            }
            return totalDamage;
        }

        #endregion

        public override ILogicCard ShallowCopy()
        {
            // MemberwiseClone copies only the references, so the copy shares the same lists, queue
            // and dungeon slots. Only the Ability is rebuilt and bound to the copy.
            var cardCopy = this.MemberwiseClone() as Boss;
            cardCopy.Ability = Ability.ShallowCopy(cardCopy);
            return cardCopy;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, PlayerType);
        }

        #region Private methods

        private void RestoreDungeon()
        {
            foreach (var slot in Dungeon)
            {
                // Every room in each stack is restored and cleaned, not just the top one. Each
                // slot is then reactivated, and its damage and treasures are restored.
                foreach (var room in slot.RoomStack)
                {
                    room.RestoreRoom();
                    if (room.Ability != null)
                    {
                        room.Ability.Clean();
                    }
                }
                slot.IsActive = true;
                slot.RestoreDamageAndTreasures();
            }
            SoulsHeroesInThisTurn = new List<Hero>();
            WoundsHeroesInThisTurn = new List<Hero>();
        }

        private int CalculatePassiveWounds() 
        {
            int wounds = 0;
            if (gameBoard != null)
            {
                // Wounds and souls both come from the same IPassiveScorekeepCommand units, so one
                // unit can affect both totals.
                foreach (var abilityUnit in this.GetAllActiveAbilities<IPassiveScorekeepCommand>(gameBoard))
                {
                    wounds += abilityUnit.GetPassiveWoundsCommand();
                }
            }
            return wounds;
        }

        private int CalculatePassiveSouls()
        {
            int souls = 0;
            if (gameBoard != null)
            {
                foreach (var abilityUnit in this.GetAllActiveAbilities<IPassiveScorekeepCommand>(gameBoard))
                {
                    souls += abilityUnit.GetPassiveSoulsCommand();
                }
            }
            return souls;
        }

        private IEnumerable<CardInfo.TreasureTypes> CalculatePassiveTreasures()
        {
            List<CardInfo.TreasureTypes> treasures = new List<CardInfo.TreasureTypes>();
            if (gameBoard != null)
            {
                foreach (var abilityUnit in this.GetAllActiveAbilities<IPassiveTreasureCommand>(gameBoard))
                {
                    treasures.AddRange(abilityUnit.GetPassiveTreasuresCommand());
                }
            }
            return treasures;
        }

        #endregion

        #region LogicCardBase Implementation

        internal override byte[] GetHashBytes()
        {
            List<byte> list = new List<byte>();
            // The byte order matters for the result: base fields first, then the flags and limit,
            // then the optional forced room and item, then each collection in a fixed order.
            list.AddRange(base.GetHashBytes());
            list.AddRange(BitConverter.GetBytes(IsActivePlayer));
            list.AddRange(BitConverter.GetBytes(IsLevelUpUnlocked));
            list.AddRange(BitConverter.GetBytes(MaxBuildRoomLimit));

            // The forced room and the active item add bytes only when they are present.
            if (ForcedToBuildRoom != null)
            {
                list.AddRange(Encoding.UTF8.GetBytes(ForcedToBuildRoom));
            }

            if (HasItem)
            {
                list.AddRange(this.ActiveItem.GetHashBytes());
            }
            foreach (var item in DiscardItems)
            {
                list.AddRange(item.GetHashBytes());
            }
            foreach (var soulHero in SoulsHeroes)
            {
                list.AddRange(soulHero.GetHashBytes());
            }
            foreach (var woundsHero in WoundsHeroes)
            {
                list.AddRange(woundsHero.GetHashBytes());
            }
            foreach (var entHero in EntranceQueue)
            {
                list.AddRange(entHero.GetHashBytes());
            }
            foreach (var spellsInHand in SpellsInHand)
            {
                list.AddRange(spellsInHand.GetHashBytes());
            }
            foreach (var roomsInHand in RoomsInHand)
            {
                list.AddRange(roomsInHand.GetHashBytes());
            }
            foreach (var slot in Dungeon)
            {
                list.AddRange(slot.GetHashBytes());
            }
            return list.ToArray();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Abilities are gathered from the active top rooms (or the given rooms), end-of-game
        /// spells, the unlocked level-up ability and the active item. Each unit matching type T and
        /// passing its conditions is yielded lazily, so callers re-run the checks on every
        /// enumeration.
        /// </summary>
        IEnumerable<AbilityUnit> GetAllActiveAbilities<T>(GameBoard gameboard, bool resolveTargets = false, IEnumerable<Room> rooms = null)
        {
            var abilities = DungeonActiveRooms.Select(r => r.Ability).ToList();
            if (rooms != null)
            {
                // Distinct keeps a shared ability from being counted twice when the same ability
                // object appears on several passed rooms.
                abilities = rooms.Select(r => r.Ability).Distinct().ToList();
            }
            abilities.AddRange(UntilEndOfGameSpells.Select(s => s.Ability));
            if (IsLevelUpUnlocked)
            {
                abilities.Add(this.Ability);
            }
            if (HasItem)
            {
                abilities.Add(this.ActiveItem.Ability);
            }
            foreach (var ability in abilities)
            {
                foreach (var abilityUnit in ability.AbilityUnits)
                {
                    if (abilityUnit.CheckCommandType<T>() && abilityUnit.CheckConditions(gameboard))
                    {
                        if (resolveTargets)
                        {
                            // Each matching unit gets its own one-unit transaction, used only to
                            // resolve its targets before the unit is yielded.
                            var transaction = new AbilityTransaction(ability, new List<AbilityUnit>{abilityUnit}, gameboard);
                            transaction.ResolveTargets();
                        }
                        yield return abilityUnit;
                    }
                }
            }
        }
        
        #endregion
    }
}
