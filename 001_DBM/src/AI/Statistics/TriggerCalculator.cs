/*
 * Chooses targets for card abilities on behalf of an AI boss. Triggered abilities are dispatched
 * by the owning card's number to a per-card heuristic, and spell-in-hand or room-in-dungeon
 * commands get a random available target. A heuristic that finds something fills selectedTargets
 * with one or more target groups, usually the chosen card or cards followed by a group holding the
 * acting player, and the public methods hand these groups out one per call. State persists between
 * calls: the first trigger call for an owner card computes the groups and returns the first one,
 * and the next call for the same owner returns the following group and resets, unless the
 * heuristic already cleared resolvingCard so that the next call recomputes. Scoring comes from
 * RoomCalculator, AbilityCalculator and AIHelper, and the BMA033 heuristic uses private helpers
 * that look for room pairs in a dungeon that form or break adjacency-based combos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBMGameModel;
using DBMGameModel.Info;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBM.AI.Statistics
{
    public class TriggerCalculator
    {
        /// <summary>
        /// Owner card of the trigger whose groups are cached. It is compared by reference, and null
        /// means the next trigger call recomputes.
        /// </summary>
        private ILogicCard resolvingCard;
        /// <summary>
        /// Position of the next group to hand out from selectedTargets. It is post-incremented on
        /// each read and rewound to 0 by ClearSelectedTargets and by several heuristics.
        /// </summary>
        private int targetIndex;
        /// <summary>
        /// Target groups for the current ability, one inner list per target slot. Null means no
        /// heuristic produced anything, and the callers turn that into an empty sequence.
        /// </summary>
        private List<List<ILogicCard>> selectedTargets;

        /// <summary>
        /// Called once per target slot of a trigger. For example, for BMA010 the first call
        /// computes [room] and [player] and returns [room]. The second call for the same owner
        /// takes the cached path, returns [player] and clears resolvingCard, so a later trigger of
        /// that card starts fresh.
        /// </summary>
        public IEnumerable<ILogicCard> CalculateTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider trigger)
        {
            // resolvingCard is set before the heuristic runs, so a heuristic that sets it back to
            // null disables the cached second read for this owner.
            if (resolvingCard != trigger.Ability.AbilityOwner)
            {
                resolvingCard = trigger.Ability.AbilityOwner;
                return InternalCalculateTriggerTargets(gameState, player, trigger);
            }

            return InternalObtainCalculatedTarget();
        }

        /// <summary>
        /// Recomputes on every call and returns only the first group, leaving resolvingCard
        /// untouched. Commands of any other provider type leave selectedTargets null and yield an
        /// empty sequence.
        /// </summary>
        public IEnumerable<ILogicCard> CalculateCommandTargets(GameBoard gameState, BaseTargetProvider command)
        {
            targetIndex = 0;
            selectedTargets = null;

            if (command is SpellInHand)
            {
                CheckSpellInHandCommand(gameState, command);
            }
            else if (command is RoomInDungeon)
            {
                // RoomInDungeon commands use the same random pick as spell-in-hand commands.
                CheckSpellInHandCommand(gameState, command);
            }

            if (selectedTargets == null)
            {
                return Enumerable.Empty<ILogicCard>();
            }

            // Post-increment returns group 0 and leaves targetIndex at 1.
            return selectedTargets[targetIndex++];
        }

        /// <summary>
        /// Dispatches on the owner's card number. Heuristics that clear resolvingCard produce one
        /// group and force a recompute on the next call. Those that leave it set expect the caller
        /// to fetch a second group, typically the acting player.
        /// </summary>
        private IEnumerable<ILogicCard> InternalCalculateTriggerTargets(GameBoard gameState, Boss player, BaseTargetProvider trigger)
        {
            // Clearing first means a heuristic that finds nothing leaves selectedTargets null,
            // instead of exposing groups from an earlier card.
            targetIndex = 0;
            selectedTargets = null;

            switch (trigger.Ability.AbilityOwner.CardNumber)
            {
                case "BMA010":
                    CheckBMA010(gameState, player, trigger.Ability);
                    break;
                case "BMA011":
                    CheckBMA011(gameState, player, trigger.Ability);
                    break;
                case "BMA012":
                    CheckBMA012(gameState, player, trigger.Ability);
                    break;
                case "BMA017":
                    CheckBMA017(gameState, player, trigger);
                    break;
                case "BMA021":
                    CheckBMA021(gameState, player, trigger);
                    break;
                case "BMA022":
                    CheckBMA022(gameState, player, trigger.Ability);
                    break;
                case "BMA033":
                    CheckBMA033(gameState, player, trigger.Ability);
                    break;
                case "BMA034":
                    CheckBMA034(gameState, player, trigger.Ability);
                    break;
                case "BMA036":
                    CheckBMA036(gameState, player, trigger.Ability);
                    break;
                case "BMA037":
                    CheckBMA037(gameState, player, trigger.Ability);
                    break;
                case "BMA014":
                    CheckBMA014(gameState, player, trigger.Ability);
                    break;
                case "BMA019":
                    CheckBMA019(gameState, player, trigger.Ability);
                    break;
                case "BMA031":
                    CheckBMA031(gameState, player, trigger.Ability);
                    break;
                case "BMA000":
                    CheckBMA000(gameState, player, trigger.Ability);
                    break;
                case "BMA001":
                    CheckBMA001(gameState, player, trigger.Ability);
                    break;
                case "BMA002":
                    CheckBMA002(gameState, player, trigger.Ability);
                    break;
                case "BMA003":
                    CheckBMA003(gameState, player, trigger.Ability);
                    break;
                case "BMA004":
                    CheckBMA004(gameState, player, trigger.Ability);
                    break;
                case "BMA005":
                    CheckBMA005(gameState, player, trigger.Ability);
                    break;
                case "BMA006":
                    CheckBMA006(gameState, player, trigger.Ability);
                    break;
                case "BMA007":
                    CheckBMA007(gameState, player, trigger.Ability);
                    break;
                case "BMA008":
                    CheckBMA008(gameState, player, trigger.Ability);
                    break;
                case "KSA002":
                    CheckKSA002(gameState, player, trigger.Ability);
                    break;
                case "KSA003":
                    CheckKSA003(gameState, player, trigger.Ability);
                    break;
                case "KSA004":
                    CheckKSA004(gameState, player, trigger.Ability);
                    break;
                case "TPU002":
                    CheckTPU002(gameState, player, trigger.Ability);
                    break;
                case "TPU004":
                    CheckTPU004(gameState, player, trigger.Ability);
                    break;
                case "TPU009":
                    CheckTPU009(gameState, player, trigger.Ability);
                    break;
                // These cards need no computed target, so selectedTargets stays null and an empty
                // sequence is returned. resolvingCard stays set, so the next call for the same
                // card also returns empty and resets.
                case "KSA001":
                case "KSA005":
                case "KSA006":
                case "KSA007":
                    break;
                // Unknown cards return empty at once. resolvingCard still holds this owner, so a
                // repeated call takes the cached path and, with selectedTargets null, also returns
                // empty.
                default:
                    return Enumerable.Empty<ILogicCard>();
            }

            if (selectedTargets == null)
            {
                return Enumerable.Empty<ILogicCard>();
            }

            // Returns group 0 and advances targetIndex to 1, ready for
            // InternalObtainCalculatedTarget.
            return selectedTargets[targetIndex++];
        }

        /// <summary>
        /// Returns the group at targetIndex, then rewinds the index and clears resolvingCard. This
        /// means the trigger path reads at most two groups per owner before recalculating.
        /// </summary>
        private IEnumerable<ILogicCard> InternalObtainCalculatedTarget()
        {
            var result = selectedTargets == null ? Enumerable.Empty<ILogicCard>() : selectedTargets[targetIndex++];

            targetIndex = 0;
            resolvingCard = null;

            return result;
        }

        /// <summary>
        /// Rooms are sorted by a bool with OrderByDescending, which puts buildable rooms first,
        /// then the highest RoomCalculator value. For example, a buildable room of value 3 beats an
        /// unbuildable one of value 9. An empty discard pile selects nothing.
        /// </summary>
        private void CheckBMA010(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            if (gameState.DiscardPileRooms.Any())
            {
                var cardToReincarnate = gameState.DiscardPileRooms.
                                        OrderByDescending(r => player.CanBuildRoom(gameState, r)).
                                        ThenByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).
                                        First();

                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { cardToReincarnate });
                selectedTargets.Add(new List<ILogicCard> { player });
            }
        }

        /// <summary>
        /// Targets the highest-scoring opponent holding spells, with ties going to more spells.
        /// Only one group is produced, so resolvingCard is cleared and the next call recomputes.
        /// </summary>
        private void CheckBMA011(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            var best = gameState.GetOpponents(player).
                Where(p => p.SpellsInHand.Count > 0).
                OrderByDescending(p => p.Score).
                ThenByDescending(p => p.SpellsInHand.Count);

            if (best.Any())
            {
                selectedTargets.Add(new List<ILogicCard> { best.First() });
            }

            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Like BMA011, but counts rooms as well as spells in hand. When no opponent holds any card
        /// it falls back to the first opponent, which relies on GetOpponents returning at least
        /// one.
        /// </summary>
        private void CheckBMA012(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            var opponents = gameState.GetOpponents(player);
            var best = opponents.
                Where(p => (p.SpellsInHand.Count + p.RoomsInHand.Count) > 0).
                OrderByDescending(p => p.Score).
                ThenByDescending(p => p.SpellsInHand.Count);

            if (best.Any())
            {
                selectedTargets.Add(new List<ILogicCard> { best.First() });
            }
            else
            {
                selectedTargets.Add(new List<ILogicCard> { opponents.First() });
            }
        }

        /// <summary>
        /// Takes the first target offered by the trigger's own single-target provider, without any
        /// scoring.
        /// </summary>
        private void CheckBMA017(GameBoard gameState, Boss player, BaseTargetProvider trigger)
        {
            ClearSelectedTargets();
            var selected = (trigger as SingleTargetProvider).GetAvailableTargets(gameState).FirstOrDefault();
            selectedTargets.Add(new List<ILogicCard> { selected });

            // we got a match
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Targets the acting player itself.
        /// </summary>
        private void CheckBMA021(GameBoard gameState, Boss player, BaseTargetProvider trigger)
        {
            ClearSelectedTargets();
            selectedTargets.Add(new List<ILogicCard> { player });

            // we got a match
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Uses SelectSpellToDiscard, so the group holds null when the player has no spells.
        /// </summary>
        private void CheckBMA022(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            selectedTargets.Add(new List<ILogicCard> { SelectSpellToDiscard(gameState, player) });

            // we got a match
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Produces one group holding a pair of rooms. Opponents are tried from highest score down,
        /// and the first whose dungeon has at least two slots and matches a break helper wins.
        /// Helpers are tried in the order MinotaurMaze, VampireBordello, Dizzygas, GoblinArmory.
        /// Only if no opponent yields a pair are the matching create helpers tried on the player's
        /// own dungeon.
        /// </summary>
        private void CheckBMA033(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            List<ILogicCard> bestCombo = null;

            // check break combo - oppenents
            foreach (var opponent in gameState.GetOpponents(player).OrderByDescending(p => p.Score))
            {
                // A dungeon with fewer than two slots cannot hold a pair, so that opponent is
                // passed over.
                if (opponent.DungeonSize >= 2)
                {
                    bestCombo = BreakMinotaurMazeCombo(opponent);
                    if (bestCombo == null)
                    {
                        bestCombo = BreakVampireBordelloCombo(opponent);
                        if (bestCombo == null)
                        {
                            bestCombo = BreakDizzygasCombo(opponent);
                            if (bestCombo == null)
                            {
                                bestCombo = BreakGoblinArmoryCombo(opponent);
                            }
                        }
                    }
                }

                if (bestCombo != null)
                {
                    break;
                }
            }

            // check create combo
            if (bestCombo == null)
            {
                // Returning here leaves selectedTargets null, which gives an empty result.
                if (player.DungeonSize < 2)
                {
                    return;
                }

                bestCombo = CreateMinotaurMazeCombo(gameState, player);
                if (bestCombo == null)
                {
                    bestCombo = CreateVampireBordelloCombo(player);
                    if (bestCombo == null)
                    {
                        bestCombo = CreateDizzygasCombo(player);
                        if (bestCombo == null)
                        {
                            bestCombo = CreateGoblinArmoryCombo(player);
                        }
                    }
                }
            }

            if (bestCombo != null)
            {
                ClearSelectedTargets();
                selectedTargets.Add(bestCombo);

                // we got a match
                targetIndex = 0;
                resolvingCard = null;
            }
        }

        private void CheckBMA034(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            selectedTargets.Add(new List<ILogicCard> { player });

            // we got a match
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Takes the first ordinary hero in the town queue who is not already lured to this player
        /// and whose current health the player's dungeon damage covers. For example, damage 5
        /// accepts a hero at 5 health but not one at 6. DungeonDamage is called inside the filter,
        /// so it is evaluated once per hero reaching that condition.
        /// </summary>
        private void CheckBMA036(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var toSteal = gameState.HeroesInTownQueue.
                Where(h => h.HeroType == HeroInfo.HeroTypes.Ordinary).
                Where(h => h.LuredCondition.GetBoss(gameState) != player).
                Where(h => h.CurrentHealth <= AIHelper.Instance.DungeonDamage(gameState, player, null, null, null)).
                FirstOrDefault();

            if (toSteal != null)
            {
                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { toSteal });
                selectedTargets.Add(new List<ILogicCard> { player });
            }
        }

        /// <summary>
        /// Picks the best-valued monster room from the discard pile, followed by the player group.
        /// </summary>
        private void CheckBMA037(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var roomToReuse = gameState.DiscardPileRooms.
                                Where(r => r.RoomType == RoomInfo.RoomTypes.Monster).
                                OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).
                                FirstOrDefault();

            if (roomToReuse != null)
            {
                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { roomToReuse });
                selectedTargets.Add(new List<ILogicCard> { player });
            }
        }

        /// <summary>
        /// Picks the wounding hero with the most souls. First relies on WoundsHeroes being
        /// non-empty whenever Wounds is above zero.
        /// </summary>
        private void CheckBMA014(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            if (player.Wounds > 0)
            {
                var hero = player.WoundsHeroes.
                            OrderByDescending(h => h.Souls).First();

                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { hero });

                // we got a match
                targetIndex = 0;
                resolvingCard = null;
            }
        }

        /// <summary>
        /// Targets the acting player itself.
        /// </summary>
        private void CheckBMA019(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            selectedTargets.Add(new List<ILogicCard> { player });

            // we got a match
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Targets the acting player itself.
        /// </summary>
        private void CheckBMA031(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            selectedTargets.Add(new List<ILogicCard> { player });

            // we got a match
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Puts every opponent into a single group, rather than one group per opponent.
        /// </summary>
        private void CheckBMA000(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            selectedTargets.Add(gameState.GetOpponents(player).AsEnumerable<ILogicCard>().ToList());
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Opponents with any hand cards are ranked by score, then by spell count, and the first
        /// ranked opponent holding a spell gives a random spell. Only when none holds spells does
        /// the second pass take, from the first ranked opponent with rooms, the best room the
        /// player could build, or failing that its best room by value.
        /// </summary>
        private void CheckBMA001(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            // check spells to target
            ILogicCard toTarget = null;
            // The query is lazy, so the second pass enumerates it again and re-runs the filter and
            // ordering.
            var targetting = gameState.GetOpponents(player).Where(p => p.SpellsInHand.Count + p.RoomsInHand.Count > 0).
                                        OrderByDescending(p => p.Score).
                                        ThenByDescending(p => p.SpellsInHand.Count);
            foreach (var target in targetting)
            {
                toTarget = target.SpellsInHand.Shuffle().FirstOrDefault();
                if (toTarget != null)
                {
                    break;
                }
            }

            // check rooms to target if not spells available
            if (toTarget == null)
            {
                foreach (var target in targetting)
                {
                    if (toTarget == null)
                    {
                        // Rooms are valued with RoomCalculator for the acting player, not for the
                        // opponent who holds them.
                        toTarget = target.RoomsInHand.Where(r => player.CanBuildRoom(gameState, r)).
                                                        OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).
                                                        FirstOrDefault();
                    }

                    if (toTarget == null)
                    {
                        toTarget = target.RoomsInHand.OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).
                                                        FirstOrDefault();
                    }

                    if (toTarget != null)
                    {
                        break;
                    }
                }
            }

            if (toTarget != null)
            {
                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { toTarget });
                selectedTargets.Add(new List<ILogicCard> { player });
            }
        }

        /// <summary>
        /// Collects up to two discard-pile cards: random spells first, then buildable rooms by
        /// value, then any rooms by value. For example, one spell plus one buildable room gives
        /// [spell, room]. An empty discard pile gives an empty first group, but both groups are
        /// always created.
        /// </summary>
        private void CheckBMA002(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var discardPile = new List<ILogicCard>();
            discardPile.AddRange(gameState.DiscardPileSpells.Shuffle().Take(2));
            if (discardPile.Count < 2)
            {
                discardPile.AddRange(gameState.DiscardPileRooms.
                                        Where(r => player.CanBuildRoom(gameState, r)).
                                        OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).
                                        Take(2 - discardPile.Count));
            }

            if (discardPile.Count < 2)
            {
                discardPile.AddRange(gameState.DiscardPileRooms.
                                        OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).
                                        Take(2 - discardPile.Count));
            }

            ClearSelectedTargets();
            selectedTargets.Add(discardPile.ToList());
            selectedTargets.Add(new List<ILogicCard> { player });
        }

        /// <summary>
        /// Builds a RoomInDeck provider for one advanced monster room from any deck, keeps the
        /// rooms the player can build and targets the highest-valued one.
        /// </summary>
        private void CheckBMA003(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var deckTargeting = new RoomInDeck(ability)
            {
                Number = 1,
                RoomLevel = RoomLevels.Advanced,
                RoomType = RoomTypes.Monster,
                DeckType = DeckTypes.Any,
            };

            var targets = deckTargeting.GetAvailableTargets(gameState).OfType<Room>().Where(r => player.CanBuildRoom(gameState, r));
            if (targets.Any())
            {
                var bestRoom = targets.OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).First();

                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { bestRoom });
                selectedTargets.Add(new List<ILogicCard> { player });
            }
        }

        /// <summary>
        /// OrderBy on !IsAdvanced sorts false first, so advanced rooms come before basic ones, and
        /// then the lowest RoomCalculator value wins. For example, an advanced room of value 4 is
        /// chosen over a basic room of value 1.
        /// </summary>
        private void CheckBMA004(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var best = player.DungeonActiveRooms.OrderBy(r => !r.IsAdvanced)
                                                .ThenBy(r => RoomCalculator.CalculateValue(gameState, player, r))
                                                .FirstOrDefault();
            if (best != null)
            {
                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { best });

                // we got a match
                targetIndex = 0;
                resolvingCard = null;
            }
        }

        /// <summary>
        /// Uses the same discard choice as BMA022.
        /// </summary>
        private void CheckBMA005(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            selectedTargets.Add(new List<ILogicCard> { SelectSpellToDiscard(gameState, player) });

            // we got a match
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Considers heroes in the town queue and the hero deck, keeps those whose health the
        /// dungeon damage covers, and takes the one with the most souls. For example, damage 5 with
        /// heroes (health 4, souls 2), (6, 4) and (5, 1) picks the first, because the 6-health hero
        /// is filtered out.
        /// </summary>
        private void CheckBMA006(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var heroesReachable = gameState.HeroesInTownQueue.Concat(gameState.DeckHeroes);
            if (heroesReachable.Count() > 0)
            {
                int damage = AIHelper.Instance.DungeonDamage(gameState, player, null, null, null);
                var best = heroesReachable.Where(h => h.CurrentHealth <= damage).OrderByDescending(h => h.Souls).FirstOrDefault();
                if (best != null)
                {
                    ClearSelectedTargets();
                    selectedTargets.Add(new List<ILogicCard> { best });
                    selectedTargets.Add(new List<ILogicCard> { player });
                }
            }
        }

        /// <summary>
        /// Works like BMA003, but for advanced trap rooms.
        /// </summary>
        private void CheckBMA007(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var trapTargeting = new RoomInDeck(ability)
            {
                Number = 1,
                RoomLevel = RoomLevels.Advanced,
                RoomType = RoomTypes.Trap,
                DeckType = DeckTypes.Any,
            };

            var targets = trapTargeting.GetAvailableTargets(gameState).OfType<Room>().Where(r => player.CanBuildRoom(gameState, r));
            if (targets.Any())
            {
                var bestRoom = targets.OrderByDescending(r => RoomCalculator.CalculateValue(gameState, player, r)).First();

                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { bestRoom });
                selectedTargets.Add(new List<ILogicCard> { player });
            }
        }

        /// <summary>
        /// The second OrderByDescending becomes the primary key, so heroes are ranked by health
        /// minus damage, highest first. Because LINQ ordering is stable, the earlier souls order
        /// only breaks ties. For example, damage 4 with (health 6, souls 1), (6, 3) and (3, 5)
        /// picks the 6-health hero with 3 souls.
        /// </summary>
        private void CheckBMA008(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            if (gameState.HeroesInTownQueue.Any())
            {
                int damage = AIHelper.Instance.DungeonDamage(gameState, player, null, null, null);
                var best = gameState.HeroesInTownQueue.OrderByDescending(h => h.Souls).
                    OrderByDescending(h => h.CurrentHealth - damage).FirstOrDefault();
                if (best != null)
                {
                    ClearSelectedTargets();
                    selectedTargets.Add(new List<ILogicCard> { best });
                    selectedTargets.Add(new List<ILogicCard> { player });
                }
            }
        }

        /// <summary>
        /// Targets the top rooms of the highest-scoring opponent from a RoomInDungeon provider, in
        /// priority order. The order is BMA080, then BMA014, then traps other than BMA029 (with
        /// BMA015 placed right after the first trap when present), then BMA029, then the remaining
        /// top rooms.
        /// </summary>
        private void CheckKSA002(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var upper = new RoomInDungeon(ability)
            {
                AllRequired = false,
                Number = 5,
                PlayerType = PlayerTypes.Opponent,
                RoomLevel = RoomLevels.Any,
                RoomType = RoomTypes.Any,
            };
            var opponents = upper.GetAvailableTargets(gameState);
            // Keys are the opponent bosses, and First requires the provider to return at least
            // one.
            var best = opponents.Keys.OrderByDescending(b => b.Score).First();
            var upperRow = best.Dungeon.Select(s => s.TopRoom).Where(r => r != null).ToList();
            var toSteal = new List<ILogicCard>();

            // stronger-traps (BMA080) and boss's-trap (BMA014) are the most important
            var strongerTrap = upperRow.FirstOrDefault(r => r.CardNumber == "BMA080");
            if (strongerTrap != null)
            {
                toSteal.Add(strongerTrap);
            }

            var powerMeter = upperRow.FirstOrDefault(r => r.CardNumber == "BMA014");
            if (powerMeter != null)
            {
                toSteal.Add(powerMeter);
            }

            // create a combo if possible: BMA015 + a trap
            var comboRoom = upperRow.FirstOrDefault(r => r.CardNumber == "BMA015");
            var traps = upperRow.Where(r => r.RoomType == RoomInfo.RoomTypes.Trap &&
                           r.CardNumber != "BMA029"); // not dizzygas

            var dizzygas = upperRow.FirstOrDefault(r => r.CardNumber == "BMA029");
            // For example, a top row of [trap A, BMA015, trap B] is ordered A, BMA015, B. Without
            // BMA015 the traps are added in dungeon order.
            if (comboRoom != null)
            {
                if (traps.Any())
                {
                    toSteal.Add(traps.First());
                }

                toSteal.Add(comboRoom);
                if (traps.Count() > 1)
                {
                    toSteal.AddRange(traps.Skip(1));
                }
            }
            else if (traps.Any())
            {
                toSteal.AddRange(traps);
            }

            if (dizzygas != null)
            {
                toSteal.Add(dizzygas);
            }

            // fill the rest
            foreach (var r in upperRow)
            {
                // Contains skips rooms already placed, so the list ends with each top room not
                // chosen above.
                if (!toSteal.Contains(r))
                {
                    toSteal.Add(r);
                }
            }

            ClearSelectedTargets();
            selectedTargets.Add(toSteal);
            selectedTargets.Add(new List<ILogicCard> { player });
        }

        private void CheckKSA003(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            // Picks the spell with the highest AbilityCalculator value from the spell deck.
            var bestSpell = gameState.DeckSpells.OrderByDescending(r => AbilityCalculator.CalculateSpellValue(r)).FirstOrDefault();
            if (bestSpell != null)
            {
                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { bestSpell });
                selectedTargets.Add(new List<ILogicCard> { player });
            }
        }

        /// <summary>
        /// Walks opponents in AIHelper's order, where Item1 is the boss. From the first opponent
        /// with any soul heroes, it takes the hero with the best steal value for the player.
        /// </summary>
        private void CheckKSA004(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            foreach (var opponent in AIHelper.Instance.GetOpponentsOrdered(gameState, player))
            {
                var toSteal = opponent.Item1.SoulsHeroes.OrderByDescending(r => AbilityCalculator.CalculateHeroValuetoSteal(r, player)).FirstOrDefault();
                if (toSteal != null)
                {
                    ClearSelectedTargets();
                    selectedTargets.Add(new List<ILogicCard> { toSteal });
                    selectedTargets.Add(new List<ILogicCard> { player });
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same discard choice as BMA022.
        /// </summary>
        private void CheckTPU004(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            selectedTargets.Add(new List<ILogicCard> { SelectSpellToDiscard(gameState, player) });

            // we got a match
            targetIndex = 0;
            resolvingCard = null;
        }

        /// <summary>
        /// Adds one group per opponent, in AIHelper's order, holding the first room RoomsByWounds
        /// lists for that opponent. Opponents without such a room add no group, so group positions
        /// need not match opponent positions.
        /// </summary>
        private void CheckTPU009(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            ClearSelectedTargets();
            var opponents = AIHelper.Instance.GetOpponentsOrdered(gameState, player).Select(p => p.Item1);
            foreach (var opponent in opponents)
            {
                AIHelper.Instance.GetScore(gameState, opponent);
                var theRoom = AIHelper.Instance.RoomsByWounds(gameState, opponent).FirstOrDefault();
                if (theRoom != null)
                {
                    selectedTargets.Add(new List<ILogicCard> { theRoom.Item1 });
                }
            }
        }

        /// <summary>
        /// Takes the first room in the player's own RoomsByWounds list whose card number is not
        /// TPU005.
        /// </summary>
        private void CheckTPU002(GameBoard gameState, Boss player, AbilityUnit ability)
        {
            var best = AIHelper.Instance.RoomsByWounds(gameState, player).
                                        Where(r => r.Item1.CardNumber != "TPU005").FirstOrDefault();
            if (best != null)
            {
                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { best.Item1 });
            }
        }

        /// <summary>
        /// Picks a random available target. A single provider gives a flat list, while a composed
        /// provider uses the value collection of its first entry. First requires at least one
        /// available target.
        /// </summary>
        private void CheckSpellInHandCommand(GameBoard gameState, BaseTargetProvider command)
        {
            if (command is SingleTargetProvider)
            {
                var available = ((SingleTargetProvider)command).GetAvailableTargets(gameState);

                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { available.Shuffle().First() });
            }
            else if (command is ComposedTargetProvider)
            {
                var available = ((ComposedTargetProvider)command).GetAvailableTargets(gameState);

                ClearSelectedTargets();
                selectedTargets.Add(new List<ILogicCard> { available.First().Value.Shuffle().First() });
            }
        }

        /// <summary>
        /// Creates the list on first use and otherwise empties it in place, and always rewinds
        /// targetIndex. Each method that adds groups calls it first, so groups from different cards
        /// never mix.
        /// </summary>
        private void ClearSelectedTargets()
        {
            if (selectedTargets == null)
            {
                selectedTargets = new List<List<ILogicCard>>();
            }
            else
            {
                selectedTargets.Clear();
            }

            targetIndex = 0;
        }

        /// <summary>
        /// Returns null when the player holds no spells.
        /// </summary>
        private ILogicCard SelectSpellToDiscard(GameBoard gameState, Boss player)
        {
            // choose one of the preferred discard spells first, otherwise a random one
            ILogicCard best = player.SpellsInHand.
                                        FirstOrDefault(s => s.CardNumber == "BMA048" ||
                                                            s.CardNumber == "BMA049");
            if (best == null)
            {
                best = player.SpellsInHand.Shuffle().FirstOrDefault();
            }
            return best;
        }

        /// <summary>
        /// Pairs the first BMA014 slot with the last other non-empty slot, but only when that slot
        /// lies after it. For example, BMA014 at index 1 and another room at index 3 gives [BMA014
        /// room, room at 3].
        /// </summary>
        private List<ILogicCard> BreakVampireBordelloCombo(Boss player)
        {
            var witchserv = player.Dungeon.FirstOrDefault(s => !s.IsEmpty && s.TopRoom.CardNumber == "BMA014");
            var monster = player.Dungeon.LastOrDefault(s => !s.IsEmpty && s.TopRoom.CardNumber != "BMA014");
            if (witchserv != null && monster != null && player.Dungeon.IndexOf(monster) > player.Dungeon.IndexOf(witchserv))
            {
                return new List<ILogicCard> { witchserv.TopRoom, monster.TopRoom };
            }

            return null;
        }

        /// <summary>
        /// Mirrors the break check: takes the last BMA014 slot and the first other non-empty slot,
        /// and pairs them only when that slot lies before it.
        /// </summary>
        private List<ILogicCard> CreateVampireBordelloCombo(Boss player)
        {
            var potion = player.Dungeon.LastOrDefault(s => !s.IsEmpty && s.TopRoom.CardNumber == "BMA014");
            var monster = player.Dungeon.FirstOrDefault(s => !s.IsEmpty && s.TopRoom.CardNumber != "BMA014");
            if (potion != null && monster != null && player.Dungeon.IndexOf(monster) < player.Dungeon.IndexOf(potion))
            {
                return new List<ILogicCard> { potion.TopRoom, monster.TopRoom };
            }

            return null;
        }

        /// <summary>
        /// Pairs the first BMA017 slot with the last other non-empty slot when that slot lies after
        /// it.
        /// </summary>
        private List<ILogicCard> BreakMinotaurMazeCombo(Boss player)
        {
            var minotaur = player.Dungeon.FirstOrDefault(s => !s.IsEmpty && s.TopRoom.CardNumber == "BMA017");
            var otherRoom = player.Dungeon.LastOrDefault(s => !s.IsEmpty && s.TopRoom.CardNumber != "BMA017");
            if (minotaur != null && otherRoom != null && player.Dungeon.IndexOf(otherRoom) > player.Dungeon.IndexOf(minotaur))
            {
                return new List<ILogicCard> { minotaur.TopRoom, otherRoom.TopRoom };
            }

            return null;
        }

        /// <summary>
        /// For each BMA017 slot, collects the other non-empty slots, excluding its previous slot,
        /// whose total damage is below a threshold. It then pairs the minotaur with the room in the
        /// slot after the lowest-damage candidate that has a next slot.
        /// </summary>
        private List<ILogicCard> CreateMinotaurMazeCombo(GameBoard gameState, Boss player)
        {
            foreach (var minotaur in player.Dungeon.Where(s => !s.IsEmpty && s.TopRoom.CardNumber == "BMA017"))
            {
                int bestDamage = 0;
                var best = new List<Tuple<int, DungeonSlot>>();

                // lets calculate the can we boost the previous slot calculated, if none, use the first
                var previousSlot = AIHelper.Instance.PreviousSlot(player, minotaur);
                // Damages are negated, so greater means less damage. For example, a previous slot
                // with damage 3 sets the threshold to -3, so slots with damage 1 and 2 qualify and
                // damage 5 does not. Without a previous slot the threshold stays 0.
                if (previousSlot != null)
                {
                    bestDamage = -previousSlot.GetTopRoomTotalDamage(gameState);
                }

                foreach (var otherRoom in player.Dungeon.Where(s => !s.IsEmpty && s != minotaur && s != previousSlot))
                {
                    var damage = -(otherRoom.GetTopRoomTotalDamage(gameState));
                    if (damage > bestDamage)
                    {
                        best.Add(Tuple.Create(damage, otherRoom));
                    }
                }

                // Candidates are tried from lowest damage up, and one whose NextSlot is null is
                // passed over.
                foreach (var target in best.OrderByDescending(t => t.Item1))
                {
                    var next = AIHelper.Instance.NextSlot(player, target.Item2);
                    if (next != null)
                    {
                        return new List<ILogicCard> { minotaur.TopRoom, next.TopRoom };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Pairs the first BMA029 slot with the first other trap slot when that trap lies before
        /// it.
        /// </summary>
        private List<ILogicCard> BreakDizzygasCombo(Boss player)
        {
            var dizzygas = player.Dungeon.FirstOrDefault(s => !s.IsEmpty && s.TopRoom.CardNumber == "BMA029");
            var trap = player.Dungeon.FirstOrDefault(s => !s.IsEmpty && s.TopRoom.CardNumber != "BMA029" && s.TopRoom.RoomType == RoomInfo.RoomTypes.Trap);
            if (dizzygas != null && trap != null && player.Dungeon.IndexOf(trap) < player.Dungeon.IndexOf(dizzygas))
            {
                return new List<ILogicCard> { dizzygas.TopRoom, trap.TopRoom };
            }

            return null;
        }

        /// <summary>
        /// For each BMA029 slot whose next slot is missing or not topped by a trap, pairs it with
        /// the room in the slot before the first other trap that has a previous slot. A BMA029
        /// already followed by a trap yields nothing.
        /// </summary>
        private List<ILogicCard> CreateDizzygasCombo(Boss player)
        {
            foreach (var dizzygas in player.Dungeon.Where(s => !s.IsEmpty && s.TopRoom.CardNumber == "BMA029"))
            {
                // check if we can use next slot
                var nextSlot = AIHelper.Instance.NextSlot(player, dizzygas);
                if (nextSlot == null || nextSlot.TopRoom.RoomType != RoomInfo.RoomTypes.Trap)
                {
                    // if not find a trap somewhere in the dungeon and check if it's previous slot is free
                    var anyTrapSlot = player.Dungeon.Where(s => !s.IsEmpty &&
                                                          s.TopRoom.CardNumber != "BMA029" &&
                                                          s.TopRoom.RoomType == RoomInfo.RoomTypes.Trap);

                    foreach (var any in anyTrapSlot)
                    {
                        var prevSlot = AIHelper.Instance.PreviousSlot(player, any);
                        if (prevSlot != null)
                        {
                            return new List<ILogicCard> { dizzygas.TopRoom, prevSlot.TopRoom };
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// For each BMA015 slot, finds the other non-empty slot with the fewest adjacent monsters,
        /// keeping the first one on ties because the comparison is strict. It pairs them when that
        /// count is below the BMA015 slot's own. For example, BMA015 between two monsters (count 2)
        /// and a slot with 0 gives a pair.
        /// </summary>
        private List<ILogicCard> BreakGoblinArmoryCombo(Boss player)
        {
            // there aren't enough slots for this combo
            if (player.DungeonSize < 3)
            {
                return null;
            }

            foreach (var goblins in player.Dungeon.Where(s => !s.IsEmpty && s.TopRoom.CardNumber == "BMA015"))
            {
                var currentValue = CalculateMonsterAdjacency(player, goblins);
                var worstValue = Int32.MaxValue;
                DungeonSlot otherSlot = null;

                foreach (var otherRoom in player.Dungeon.Where(s => !s.IsEmpty && s != goblins))
                {
                    var value = CalculateMonsterAdjacency(player, otherRoom);
                    if (value < worstValue)
                    {
                        worstValue = value;
                        otherSlot = otherRoom;
                    }
                }

                if (worstValue < currentValue)
                {
                    return new List<ILogicCard> { goblins.TopRoom, otherSlot.TopRoom };
                }
            }

            return null;
        }

        /// <summary>
        /// The opposite of the break check: it picks the other slot with the most adjacent monsters
        /// and pairs it with BMA015 when that count beats the BMA015 slot's own, for example 2
        /// against 0.
        /// </summary>
        private List<ILogicCard> CreateGoblinArmoryCombo(Boss player)
        {
            // there aren't enough slots for this combo
            if (player.DungeonSize < 3)
            {
                return null;
            }

            foreach (var goblins in player.Dungeon.Where(s => !s.IsEmpty && s.TopRoom.CardNumber == "BMA015"))
            {
                var currentValue = CalculateMonsterAdjacency(player, goblins);
                var worstValue = Int32.MinValue;
                DungeonSlot otherSlot = null;

                foreach (var otherRoom in player.Dungeon.Where(s => !s.IsEmpty && s != goblins))
                {
                    var value = CalculateMonsterAdjacency(player, otherRoom);
                    if (value > worstValue)
                    {
                        worstValue = value;
                        otherSlot = otherRoom;
                    }
                }

                if (worstValue > currentValue)
                {
                    return new List<ILogicCard> { goblins.TopRoom, otherSlot.TopRoom };
                }
            }

            return null;
        }

        /// <summary>
        /// Counts monster rooms directly before and after the slot, so the result is 0, 1 or 2. A
        /// missing neighbour counts as none.
        /// </summary>
        private int CalculateMonsterAdjacency(Boss player, DungeonSlot slot)
        {
            var adjacentMonsters = 0;

            var previousSlot = AIHelper.Instance.PreviousSlot(player, slot);
            if (previousSlot != null && previousSlot.TopRoom.RoomType == RoomInfo.RoomTypes.Monster)
            {
                adjacentMonsters++;
            }

            var nextSlot = AIHelper.Instance.NextSlot(player, slot);
            if (nextSlot != null && nextSlot.TopRoom.RoomType == RoomInfo.RoomTypes.Monster)
            {
                adjacentMonsters++;
            }

            return adjacentMonsters;
        }
    }
}
