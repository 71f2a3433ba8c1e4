/*
 * Serves as the AI's evaluation toolkit for a dungeon-building card game, answering questions
 * about a boss's board: which abilities and targets can be used, how heroes walk the dungeon, how
 * much damage they take, and how good a boss, hero or item looks. The walk order comes from the
 * private DungeonIterator overloads; DungeonDamage, GetScore, RoomsByWounds, SlotsByDamage and the
 * heuristics all build on it. Item scores come from two ranked lists of card numbers built once in
 * the constructor from CardInfoService. One shared instance is reached through Instance.
 */
using DBM.Services;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework.Services;

namespace DBM.AI
{
    /// <summary>
    /// Stateless apart from the item rankings and the service reference it gets when it is built,
    /// so one shared instance serves every caller.
    /// </summary>
    public class AIHelper
    {
        /// <summary>
        /// Taken from WaveServices in the constructor; it can be null, in which case both ranking
        /// lists stay empty.
        /// </summary>
        private CardInfoService cardInfoService;

        #region Singleton
        /// <summary>
        /// Created lazily on first access to Instance.
        /// </summary>
        private static AIHelper instance;

        public static AIHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AIHelper();
                }
                return instance;
            }
        }
        #endregion
        /// <summary>
        /// Card numbers ranked from highest to lowest weight for a hero carrier; ItemHeuristic
        /// turns a card's position here into a score.
        /// </summary>
        private List<String> heroCarryingItems;
        /// <summary>
        /// The same ranking as heroCarryingItems, but weighted by the boss-side target and factor
        /// values.
        /// </summary>
        private List<String> bossHavingItems;
        /// <summary>
        /// Penalty SlotValue adds when a non-advanced room sits on top of other rooms in one slot.
        /// </summary>
        private double severalRoomsInSlotFactor = -75;
        /// <summary>
        /// Card numbers that DungeonIterator checks to change the walk order: a minotaur room sends
        /// the walk back one slot, and the boots item lets a hero skip slots.
        /// </summary>
        private string MINOTAUR = "BMA017";
        private string BOOTSOFJUMPING = "THK017";

        public AIHelper()
        {
            heroCarryingItems = new List<String>();
            bossHavingItems = new List<String>();

            cardInfoService = WaveServices.GetService<CardInfoService>();
            if (cardInfoService != null)
            {
                // Items are sorted by the integer sum of their hero target values, with ties
                // broken by the sum of factor values, so index 0 holds the heaviest item.
                IOrderedEnumerable<AIItemInfo> weightedItems = cardInfoService.AIItems
                    .OrderByDescending(i => i.Hero.Targets.Sum(t => (int)t))
                    .ThenByDescending(i => i.Hero.Factors.Sum(t => (int)t));
                foreach (var item in weightedItems)
                {
                    heroCarryingItems.Add(item.CardNumber);
                }

                weightedItems = cardInfoService.AIItems
                    .OrderByDescending(i => i.Boss.Targets.Sum(t => (int)t))
                    .ThenByDescending(i => i.Boss.Factors.Sum(t => (int)t));
                foreach (var item in weightedItems)
                {
                    bossHavingItems.Add(item.CardNumber);
                }
            }
        }

        /// <summary>
        /// Collects every ability the boss could fire now. Active rooms and spells in hand must
        /// pass CanPlayAbility, the held item's ability is added without that check, and the boss's
        /// own ability is added only once level-up is unlocked and the user must trigger it.
        /// </summary>
        internal IEnumerable<Ability> GetUsableAbilities(GameBoard gameState, Boss player)
        {
            List<Ability> outputs = new List<Ability>();
            outputs.AddRange(player.DungeonActiveRooms.Where(room => player.CanPlayAbility(gameState, room)).Select(room => room.Ability));
            outputs.AddRange(player.SpellsInHand.Where(spell => player.CanPlayAbility(gameState, spell)).Select(spell => spell.Ability));
            if (player.HasItem)
            {
                outputs.Add(player.ActiveItem.Ability);
            }
            if (player.IsLevelUpUnlocked && player.Ability.IsActivatedByUser)
            {
                outputs.Add(player.Ability);
            }
            return outputs;
        }

        /// <summary>
        /// Pairs each effect of every ability unit with its target providers and their candidate
        /// cards, keeping the order of units and effects.
        /// </summary>
        internal List<Tuple<Effect, List<Tuple<BaseTargetProvider, List<ILogicCard>>>>> GetAbilityTargets(GameBoard gameState, Ability ability)
        {
            List<Tuple<Effect, List<Tuple<BaseTargetProvider, List<ILogicCard>>>>> output = new List<Tuple<Effect, List<Tuple<BaseTargetProvider, List<ILogicCard>>>>>();
            foreach (var unit in ability.AbilityUnits)
            {
                foreach (var effect in unit.Effects)
                {
                    output.Add(new Tuple<Effect, List<Tuple<BaseTargetProvider, List<ILogicCard>>>>(effect, GetEffectTargets(gameState, effect)));
                }
            }
            return output;
        }

        internal List<Tuple<BaseTargetProvider, List<ILogicCard>>> GetEffectTargets(GameBoard gameState, Effect effect)
        {
            List<Tuple<BaseTargetProvider, List<ILogicCard>>> output = new List<Tuple<BaseTargetProvider, List<ILogicCard>>>();

            foreach (var target in effect.TargetsProviders)
            {
                output.Add(Tuple.Create(target, GetTargetTargets(gameState, target)));
            }
            return output;
        }

        /// <summary>
        /// Single providers return their candidates directly. Composed providers return key/value
        /// groups, which are flattened into one list. Any other provider type yields an empty list.
        /// </summary>
        internal List<ILogicCard> GetTargetTargets(GameBoard gameState, BaseTargetProvider target)
        {
            if (target is SingleTargetProvider)
            {
                return ((SingleTargetProvider)target).GetAvailableTargets(gameState).ToList();
            }
            if (target is ComposedTargetProvider)
            {
                return ((ComposedTargetProvider)target).GetAvailableTargets(gameState).SelectMany(k => k.Value).ToList();
            }
            return new List<ILogicCard>();
        }

        #region Evaluation of State and Actions
        /// <summary>
        /// Turn count decides the phase. Zero or fewer turns during one of the three setup phases
        /// gives Setup, zero or fewer otherwise gives Early, turns 1 to 3 give Mid, and anything
        /// later gives Late.
        /// </summary>
        internal GamePhase GetGamePhase(GameBoard gameState)
        {
            if (gameState.NumberOfTurns <= 0 && (gameState.CurrentGamePhase == GameBoard.GamePhases.Setup_a
                || gameState.CurrentGamePhase == GameBoard.GamePhases.Setup_b
                || gameState.CurrentGamePhase == GameBoard.GamePhases.Setup_c))
            {
                return GamePhase.Setup;
            }
            if (gameState.NumberOfTurns <= 0)
            {
                return GamePhase.Early;
            }
            if (gameState.NumberOfTurns <= 3)
            {
                return GamePhase.Mid;
            }
            return GamePhase.Late;
        }

        /// <summary>
        /// True when the room is the top of a built slot whose stack holds at least one more room
        /// underneath.
        /// </summary>
        internal bool HasRoomBelow(Boss player, ILogicCard room)
        {
            return player.DungeonBuildedSlots.Where(s => s.TopRoom == room).Where(s => s.RoomStack.Count > 1).Any();
        }

        /// <summary>
        /// Only looks at slots in front of currentSlot: SliceDungeon takes every slot before it, or
        /// the whole dungeon when currentSlot is null or not found.
        /// </summary>
        internal IEnumerable<ILogicCard> GetActiveRoomsOfType(Boss player, RoomInfo.RoomTypes type, DungeonSlot currentSlot = null)
        {
            List<ILogicCard> outputs = new List<ILogicCard>();
            foreach (var slot in SliceDungeon(player.DungeonBuildedSlots, currentSlot))
            {
                if (slot.IsActive && !slot.PendingToBeBuilt && slot.RoomStack.Count > 0 && slot.TopRoom.RoomType == type)
                {
                    outputs.Add(slot.TopRoom);
                }
            }
            return outputs;
        }

        internal IEnumerable<Room> GetBuildableRooms(GameBoard gameState, Boss player)
        {
            return player.RoomsInHand.Where(r => player.CanBuildRoom(gameState, r, false));
        }

        internal IEnumerable<DungeonSlot> GetBuildablePositions(Boss player, Room room)
        {
            return player.BuildableSlots.Where(d => d.CanBuildRoom(room) && !d.PendingToBeBuilt);
        }

        /// <summary>
        /// Returns one entry per matching treasure symbol, so the count of the result is how many
        /// of that treasure the dungeon shows.
        /// </summary>
        public IEnumerable<CardInfo.TreasureTypes> TreasuresOfType(Boss player, CardInfo.TreasureTypes treasureType)
        {
            return player.DungeonTreasures(null, null).Where(t => t == treasureType);
        }

        /// <summary>
        /// For each treasure on the hero, adds every matching boss treasure, so a boss treasure
        /// that matches several hero treasures is counted several times.
        /// </summary>
        public IEnumerable<CardInfo.TreasureTypes> Treasures(Hero hero, IEnumerable<CardInfo.TreasureTypes> boss)
        {
            List<CardInfo.TreasureTypes> output = new List<CardInfo.TreasureTypes>();
            foreach (var treasure in hero.Treasures)
            {
                output.AddRange(boss.Where(t => t == treasure));
            }
            return output;
        }

        /// <summary>
        /// Sums the damage the dungeon deals. With a hero it follows that hero's route and uses the
        /// hero's damage rules; without one it uses the boss's rules. At most one of slotToSkip and
        /// roomToSkip may be given, to price the dungeon without that slot or room.
        /// </summary>
        public int DungeonDamage(GameBoard gameState, Boss player, Hero hero = null, DungeonSlot slotToSkip = null, Room roomToSkip = null)
        {
            if (slotToSkip != null && roomToSkip != null)
            {
                throw new InvalidOperationException("Cannot filter by two propperties");
            }
            if (hero != null)
            {
                return DungeonDamage(gameState, player, DungeonIterator(player, hero, roomToSkip: roomToSkip, slotToSkip: slotToSkip), hero);
            }

            return DungeonDamage(gameState, player, DungeonIterator(player, hero, roomToSkip: roomToSkip, slotToSkip: slotToSkip));
        }

        /// <summary>
        /// The dungeon may be a lazy iterator, so activeRooms and the loop each walk it again; a
        /// slot that the walk visits twice, such as after a minotaur bounce, is counted twice.
        /// </summary>
        private int DungeonDamage(GameBoard gameState, Boss player, IEnumerable<DungeonSlot> dungeon)
        {
            int damage = 0;
            var activeRooms = dungeon.Where(s => s.IsActive).Select(s => s.TopRoom);
            foreach (var slot in dungeon)
            {
                if (slot.IsActive)
                {
                    damage += player.GetTotalDamage(gameState, slot, activeRooms);
                }
            }
            return damage;
        }

        private int DungeonDamage(GameBoard gameState, Boss player, IEnumerable<DungeonSlot> dungeon, Hero hero)
        {
            int damage = 0;
            // activeRooms is bound to the walk before the hero's last slot is dropped, so that
            // slot's room still counts as active when the damage of the other slots is computed.
            var activeRooms = dungeon.Where(s => s.IsActive).Select(s => s.TopRoom);
            // The hero route starts at the hero's last slot. It has already been dealt with, so it
            // is dropped from the damage total.
            if (dungeon.FirstOrDefault() == hero.LastSlot) dungeon = dungeon.Skip(1);
            foreach (var slot in dungeon)
            {
                if (slot.IsActive)
                {
                    damage += hero.GetTotalDamage(gameState, player, slot, activeRooms);
                }
            }
            return damage;
        }

        /// <summary>
        /// Rates each room by what losing it would cost. Every lured hero is scored with that room
        /// removed, and rooms come first when their removal leaves more heroes with health above
        /// zero, with ties broken by higher room damage. A hero only narrows the rooms to those on
        /// its route; the scoring still covers all lured heroes.
        /// </summary>
        public IEnumerable<Tuple<Room, IEnumerable<Tuple<Hero, int>>>> RoomsByWounds(GameBoard gameState, Boss player, Hero hero = null)
        {
            var result = new List<Tuple<Room, IEnumerable<Tuple<Hero, int>>>>();
            var roomDungeon = player.DungeonBuildedSlots.Where(s => s.IsActive);

            if (hero != null)
            {
                roomDungeon = Instance.DungeonIterator(player, hero);
            }

            foreach (var slot in roomDungeon)
            {
                Room room = slot.TopRoom;
                result.Add(new Tuple<Room, IEnumerable<Tuple<Hero, int>>>(room, Instance.GetScore(gameState, player, roomToSkip: room)));
            }
            return result.Distinct().OrderByDescending(i => i.Item2.Count(s => s.Item2 > 0)).ThenByDescending(i => i.Item1.Damage);
        }

        /// <summary>
        /// Dispatches to the private walkers, first removing the skipped room or slot with
        /// RemoveFromDungeon; the two skip filters cannot be combined.
        /// </summary>
        public IEnumerable<DungeonSlot> DungeonIterator(Boss player, Hero hero = null, Room roomToSkip = null, DungeonSlot slotToSkip = null)
        {
            if (slotToSkip != null && roomToSkip != null)
            {
                throw new InvalidOperationException("Cannot filter by two propperties");
            }
            if (hero != null)
            {
                if (roomToSkip != null)
                {
                    return DungeonIterator(RemoveFromDungeon(player.DungeonBuildedSlots, roomToSkip: roomToSkip), hero);
                }
                else if (slotToSkip != null)
                {
                    return DungeonIterator(RemoveFromDungeon(player.DungeonBuildedSlots, slotToSkip: slotToSkip), hero);
                }
                else
                {
                    return DungeonIterator(player.DungeonBuildedSlots, hero);
                }
            }
            else
            {
                if (roomToSkip != null)
                {
                    return DungeonIterator(RemoveFromDungeon(player.DungeonBuildedSlots, roomToSkip: roomToSkip));
                }
                else if (slotToSkip != null)
                {
                    return DungeonIterator(RemoveFromDungeon(player.DungeonBuildedSlots, slotToSkip: slotToSkip));
                }
                else
                {
                    return DungeonIterator(player.DungeonBuildedSlots);
                }
            }
        }

        /// <summary>
        /// Walks from the last slot toward index 0. Seeing a minotaur for the first time anywhere
        /// but the first visited slot sets i to i+2 (capped at count+1), which after the loop
        /// decrement steps back one slot. Example with 4 slots (count 3) and a minotaur at index 1:
        /// the walk yields 3, 2, 1, 2, 1, 0, and the minotaur does not bounce a second time because
        /// it is already recorded.
        /// </summary>
        private IEnumerable<DungeonSlot> DungeonIterator(IEnumerable<DungeonSlot> dungeonList)
        {
            int count = dungeonList.Count() - 1;
            var minotaurSlots = new List<Room>();
            for (int i = count; i >= 0; i--)
            {
                var slot = dungeonList.ElementAt(i);
                Room room = slot.TopRoom;
                if (slot.TopRoom != null)
                {
                    if (!minotaurSlots.Contains(room) && room.CardNumber == MINOTAUR && i != count)
                    {
                        i = Math.Min(count + 1, (i + 2));
                    }
                    if (room.CardNumber == MINOTAUR)
                    {
                        minotaurSlots.Add(room);
                    }
                }
                yield return slot;
            }
        }

        /// <summary>
        /// Hero-aware walk. Rooms the hero has passed cannot bounce it back, except the room it
        /// currently stands in. Each visited room is recorded so a minotaur bounces only once.
        /// Holding the jumping boots skips the next slot after any room that does not bounce: from
        /// slot 3 of 4 the walk yields 3, then 1.
        /// </summary>
        private IEnumerable<DungeonSlot> DungeonIterator(IEnumerable<DungeonSlot> dungeonList, Hero hero)
        {
            int count = dungeonList.Count() - 1;
            var roomList = hero.SlotsPassed.Select(s => s.TopRoom).ToList();
            if (hero.InsideDungeonSlot != null)
            {
                roomList.Remove(hero.CurrentRoom);
            }
            
            // While skipSlot is true nothing is yielded. It turns false for good once the hero's
            // last slot is reached, so the walk starts at that slot. A hero with no last slot gets
            // the whole walk.
            bool skipSlot = hero.LastSlot != null;
            for (int i = count; i >= 0; i--)
            {
                var slot = dungeonList.ElementAt(i);
				// Once this becomes false it stays false, because &= can never set it back to
				// true.
				skipSlot &= ( slot != hero.LastSlot );
                // Checked before the room is added to roomList below, so a minotaur is still
                // treated as new on its first visit.
                bool skipRoom = roomList.Contains(slot.TopRoom);
                Room room = slot.TopRoom;
                if (slot.TopRoom != null)
                {
                    if(!skipRoom && room.CardNumber == MINOTAUR)
                    {
                        if(i != count) {
                            i = Math.Min(count + 1, (i + 2));
                        }
                    }
                    else if(hero.HasItem && hero.ActiveItem.CardNumber == BOOTSOFJUMPING)
                    {
                        --i;
                    }
                    roomList.Add(slot.TopRoom);
                }
                if(!skipSlot)
                {
                   yield return slot;
                }
            }
        }

		/// <summary>
		/// Distinct removes the repeats that a minotaur bounce adds. The hero's own last slot is
		/// dropped when the walk starts there.
		/// </summary>
		private IEnumerable<DungeonSlot> SlotsToVisit(IEnumerable<DungeonSlot> dungeonList, Hero hero)
		{
			var slots = DungeonIterator(dungeonList, hero).Distinct();
			if( slots.FirstOrDefault() != hero.LastSlot )
			{
				return slots;
			}
			return slots.Skip(1);
		}

        /// <summary>
        /// With roomToSkip, a slot topped by that room is replaced by a new slot that keeps the
        /// slot's ability damage and the rooms below, or is dropped when the room was alone. With
        /// slotToSkip, every slot sharing its top room is dropped. With neither filter the result
        /// is empty.
        /// </summary>
        public IEnumerable<DungeonSlot> RemoveFromDungeon(IEnumerable<DungeonSlot> dungeon, Room roomToSkip = null, DungeonSlot slotToSkip = null)
        {
            var result = new List<DungeonSlot>();
            foreach (var slot in dungeon)
            {
                if (roomToSkip != null)
                {
                    if (roomToSkip == slot.TopRoom)
                    {
                        if (slot.RoomStack.Count > 1)
                        {
                            var tempDungeonSlot = new DungeonSlot();
                            tempDungeonSlot.Deal(slot.AbilityDamage);
                            // Re-pushing the rooms in reversed enumeration order rebuilds the
                            // stack with the remaining rooms in their original order.
                            foreach (var room in slot.RoomStack.Reverse())
                            {
                                if (room != roomToSkip)
                                {
                                    tempDungeonSlot.RoomStack.Push(room);
                                }
                            }
                            result.Add(tempDungeonSlot);
                        }
                        continue;
                    }
                    else
                    {
                        result.Add(slot);
                    }
                }
                else if (slotToSkip != null)
                {
                    if (slotToSkip.TopRoom != slot.TopRoom)
                    {
                        result.Add(slot);
                    }
                    continue;
                }
            }
            return result;
        }

        public IEnumerable<DungeonSlot> SliceDungeon(IEnumerable<DungeonSlot> dungeon, DungeonSlot slotToFind = null)
        {
            int index = DungeonIndex(dungeon, slotToFind: slotToFind);
            return dungeon.Take(index);
        }

        /// <summary>
        /// Counts the slots before the first one that matches any of the given criteria. If nothing
        /// matches, or no criterion is set, it returns the total number of slots.
        /// </summary>
        public int DungeonIndex(IEnumerable<DungeonSlot> dungeon, Room roomToFind = null, DungeonSlot slotToFind = null, Hero heroToFind = null)
        {
            int count = 0;
            foreach (DungeonSlot slot in dungeon)
            {
                if (roomToFind != null && slot != null && slot.TopRoom != null && slot.TopRoom == roomToFind)
                {
                    break;
                }
                if (slotToFind != null && slot != null && slot == slotToFind)
                {
                    break;
                }
                if (heroToFind != null && slot != null && slot == heroToFind.InsideDungeonSlot)
                {
                    break;
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// Heroes move from higher to lower indices, so the previous slot is at i+1. Returns null
        /// for the last position or for a slot not in the dungeon.
        /// </summary>
        internal DungeonSlot PreviousSlot(Boss player, DungeonSlot currentSlot)
        {
            for (int i = 0; i < player.DungeonSize; i++)
            {
                if (player.Dungeon[i] == currentSlot)
                {
                    if (i < player.DungeonSize - 1)
                    {
                        return player.Dungeon[i + 1];
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// The next slot on the hero's path is at i-1. Returns null for the first position or for a
        /// slot not in the dungeon.
        /// </summary>
        internal DungeonSlot NextSlot(Boss player, DungeonSlot currentSlot)
        {
            for (int i = 0; i < player.DungeonSize; i++)
            {
                if (player.Dungeon[i] == currentSlot)
                {
                    if (i > 0)
                    {
                        return player.Dungeon[i - 1];
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the top rooms in SlotValue order, best first, leaving out any whose card number is
        /// listed in filterRoom.
        /// </summary>
        internal IEnumerable<Room> RoomsByValue(GameBoard gameState, Boss player, string[] filterRoom = null)
        {
            var roomList = SlotsByValue(gameState, player).Select(s => s.TopRoom);
            if (filterRoom != null)
            {
                roomList = roomList.Where(r => !filterRoom.Contains(r.CardNumber));
            }
            return roomList;
        }

        public IEnumerable<DungeonSlot> SlotsByValue(GameBoard gameState, Boss player)
        {
            return player.DungeonBuildedSlots.OrderByDescending(s => SlotValue(gameState, player, s));
        }

        /// <summary>
        /// Ascending by the damage the dungeon would still deal without each slot, so the slot
        /// whose loss hurts the total most comes first.
        /// </summary>
        public IEnumerable<DungeonSlot> SlotsByDamage(GameBoard gameState, Boss player)
        {
            return player.DungeonBuildedSlots.OrderBy(s => DungeonDamage(gameState, player, slotToSkip: s));
        }

        /// <summary>
        /// Only slots on the hero's remaining route are ranked, each by the damage it alone deals
        /// that hero (no active-room context), lowest first.
        /// </summary>
        public IEnumerable<DungeonSlot> SlotsByDamage(GameBoard gameState, Boss player, Hero hero)
        {
            return SlotsToVisit(player.DungeonBuildedSlots, hero).OrderBy(s => hero.GetTotalDamage(gameState, player, s, null));
        }

        /// <summary>
        /// Example: a room valued 120 that sits on another room and is not advanced scores 120 - 75
        /// = 45.
        /// </summary>
        private double SlotValue(GameBoard gameState, Boss player, DungeonSlot slot)
        {
            double value = Statistics.RoomCalculator.CalculateValue(gameState, player, slot.TopRoom, false);
            if (slot.RoomStack.Count > 1 && !slot.TopRoom.IsAdvanced)
            {
                value += severalRoomsInSlotFactor;
            }
            return value;
        }

        /// <summary>
        /// Scores a boss's position from its lured heroes. Each hero the dungeon kills adds 0.1 and
        /// each survivor takes 0.1 away; the held item adds a tenth of its ItemHeuristic and each
        /// discarded item adds 0.01. Example: 2 killed, 1 survives, item score 0.5 and 2 discards
        /// gives 0.1 + 0.05 + 0.02 = 0.17.
        /// </summary>
        public double BossHeuristic(GameBoard gameState, Boss player)
        {
            double wound = 0.0;
            var score = GetScore(gameState, player, AllHeroesLured(gameState, player));

            int heroesNoWound = score.Where(t => t.Item2 <= 0).Count();
            int heroesWeaked = score.Where(t => t.Item2 > 0).Count();

            wound += (heroesNoWound - heroesWeaked) * 0.1;
            if (player.HasItem)
            {
                wound += ItemHeuristic(player.ActiveItem, player) * 0.1;
            }
            wound += player.DiscardItems.Count * 0.01;

            // A boss whose survivors would bring it to the wound limit scores 0. Otherwise, one
            // whose kills would reach the soul goal gets a bonus of 1.
            if (player.Wounds + heroesWeaked >= GameBoard.WOUNDS_TO_DIE)
            {
                wound = 0.0;
            }
            else if (player.Souls + heroesNoWound >= GameBoard.SOULS_TO_WIN)
            {
                wound += 1;
            }
            return wound;
        }

        /// <summary>
        /// Keeps only opponents scoring at least as well as this boss, strongest first.
        /// </summary>
        internal IEnumerable<Tuple<Boss, double>> GetOpponentsOrdered(GameBoard gameState, Boss player)
        {
            double myHeuristic = BossHeuristic(gameState, player);
            return gameState.Players.Where(p => p != player).Select(p => new Tuple<Boss, double>(p, BossHeuristic(gameState, p))).Where(p => p.Item2 >= myHeuristic).OrderByDescending(p => p.Item2);
        }

        /// <summary>
        /// A hero whose item has the Kill factor starts at 1. Otherwise the score comes from its
        /// item, which can be -1 when the item is filtered out, or 0 with no item. Remaining health
        /// after the dungeon is then added at 0.01 per point, so a hero left with 3 health adds
        /// 0.03.
        /// </summary>
        public double HeroHeuristic(GameBoard gameState, Boss player, Hero hero, ILogicCard owner, bool inverse = false, AISpellTarget? filter = null)
        {
            double heuristic = 0;
            if (HeroMustDie(hero))
            {
                heuristic = 1;
            }
            else if (hero.HasItem)
            {
                heuristic += ItemHeuristic(hero.ActiveItem, owner, inverse, filter);
            }
            heuristic += HeroAfterDungeon(gameState, player, hero).Item2 * 0.01;
            return heuristic;
        }
        

        public IEnumerable<Tuple<Hero, double>> HeroHeuristic(GameBoard gameState, Boss player, ILogicCard owner, IEnumerable<Hero> heroes, bool inverse = false, AISpellTarget? filter = null)
        {
            return heroes.Select(h => new Tuple<Hero, double>(h, HeroHeuristic(gameState, player, h, owner, inverse, filter))).OrderByDescending(h => h.Item2);
        }
        
        /// <summary>
        /// Pairs each hero with its current health minus the damage of its own route. A value of
        /// zero or below means the dungeon kills it. Without a hero list, every lured hero is
        /// scored.
        /// </summary>
        public IEnumerable<Tuple<Hero, int>> GetScore(GameBoard gameState, Boss player, IEnumerable<Hero> heroes = null, Room roomToSkip = null, DungeonSlot slotToSkip = null)
        {
            if (heroes == null)
            {
                heroes = AllHeroesLured(gameState, player);
            }
            return heroes.Select(h => new Tuple<Hero, int>(h, h.CurrentHealth - DungeonDamage(gameState, player, h, roomToSkip: roomToSkip, slotToSkip: slotToSkip)));
        }

        public Tuple<Hero, int> HeroAfterDungeon(GameBoard gameState, Boss player, Hero hero, Room roomToSkip = null, DungeonSlot slotToSkip = null)
        {
            return GetScore(gameState, player, new List<Hero>() { hero }, roomToSkip: roomToSkip, slotToSkip: slotToSkip).FirstOrDefault();
        }

        /// <summary>
        /// Town heroes whose lure condition currently points at this boss.
        /// </summary>
        public IEnumerable<Hero> HerosLured(GameBoard gameboard, Boss player)
        {
            return gameboard.HeroesInTownQueue.Where(h => h.LuredCondition.GetBoss(gameboard) == player);
        }

        /// <summary>
        /// Union drops a hero that is both at the entrance and lured, so each hero appears once.
        /// </summary>
        public IEnumerable<Hero> AllHeroesLured(GameBoard gameState, Boss player)
        {
            return player.EntranceQueue.Union(HerosLured(gameState, player));
        }

        /// <summary>
        /// Score is the card's rank index divided by the list length, taken from the hero or boss
        /// list depending on the owner. Example: index 1 of 4 gives 0.25, or 0.75 with inverse. A
        /// null item or one whose targets lack the filter returns -1, and a card missing from the
        /// list gives -1 divided by the length.
        /// </summary>
        public double ItemHeuristic(Item key, ILogicCard owner, bool inverse=false, AISpellTarget? filter = null)
        {
            double heuristic = -1.0;
            bool filtred = true;
            if (key != null)
            {
                var items = bossHavingItems;
                if (owner is Hero)
                {
                    items = heroCarryingItems;
                }
                if (filter != null)
                {
                    AIItemInfo info = cardInfoService.GetAIItemInfo(key);
                    if (owner is Boss)
                    {
                        filtred = info.Boss.Targets.Contains((AISpellTarget)filter);
                    }
                    else
                    {
                        filtred = info.Hero.Targets.Contains((AISpellTarget)filter);
                    }
                }
                if (filtred)
                {
                    heuristic = items.IndexOf(key.CardNumber) * 1.0 / (items.Count * 1.0);
                    heuristic = inverse ? 1.0 - heuristic : heuristic;
                }
            }
            return heuristic;
        }

        public IEnumerable<Tuple<Item, double>> ItemHeuristic(IEnumerable<Item> itemList, ILogicCard owner, bool inverse = false, AISpellTarget? filter = null)
        {
            return itemList.Select(i => new Tuple<Item, double>(i, ItemHeuristic(i, owner, inverse, filter))).OrderByDescending(i => i.Item2);
        }

        /// <summary>
        /// True only when the hero carries an item whose hero-side AI factors include Kill.
        /// </summary>
        public bool HeroMustDie(Hero hero)
        {
            bool kill = hero.HasItem;
            if (kill)
            {
                kill = cardInfoService.GetAIItemInfo(hero.ActiveItem).Hero.Factors.Contains(AIItemFactorTypes.Kill);
            }

            return kill;
        }
        #endregion
    }
}
