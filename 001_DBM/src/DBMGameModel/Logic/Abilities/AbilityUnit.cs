/*
 * Models one trigger, conditions and effects unit of a card ability and answers rule queries about
 * it. It is built from AbilityUnitInfo through AbilityFactory. It keeps a back-reference to its
 * parent Ability for the owner card and the lock state, and it owns its Effect list.
 * CheckConditions gates use in order: parent lock, then each condition, then whether the target
 * providers can find enough targets. Most query methods go through CheckCommandType, which walks
 * the effects and hands matching commands to a callback that builds up totals.
 */
using DBM.Services;
using DBM.Services.Log;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using DBMGameModel.Logic.Abilities.Conditions;
using DBMGameModel.Logic.Abilities.Targets;
using DBMGameModel.Logic.Abilities.Triggers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic.Abilities
{
    public class AbilityUnit
    {
        /// <summary>
        /// Counter behind GetNextTargetUID; starts at 1 and only grows.
        /// </summary>
        private int targetUIDIndex;

        /// <summary>
        /// Owning ability; supplies AbilityOwner and the IsLocked flag that CheckConditions tests
        /// first.
        /// </summary>
        private Ability parent;

        public AbilityUnitTypes AbilityUnitType { get; private set; }

        public bool CanAvoid { get; private set; }

        public List<BaseCondition> Conditions { get; private set; }

        public BaseTrigger Trigger { get; private set; }

        public List<Effect> Effects { get; private set; }

        public bool IsEffectApplied { get; private set; }

        /// <summary>
        /// A unit with no trigger is activated by the user; CheckTargetsProviders rejects such
        /// units during the Setup_b phase.
        /// </summary>
        public bool IsActivatedByUser
        {
            get
            {
                return this.Trigger == null;
            }
        }

        public ILogicCard AbilityOwner
        {
            get
            {
                return this.parent.AbilityOwner;
            }
        }

        /// <summary>
        /// Chains to the internal constructor so Effects and Conditions exist before they are
        /// filled. The info's Effects are iterated without a null check, so they must be present;
        /// Trigger and Conditions may be null. Each Effect and each condition receives this unit.
        /// </summary>
        public AbilityUnit(AbilityUnitInfo abilityUnitInfo, Ability ability) : this()
        {
            this.parent = ability;
            this.AbilityUnitType = abilityUnitInfo.AbilityUnitType;
            this.CanAvoid = abilityUnitInfo.CanAvoid;

            if (abilityUnitInfo.Trigger != null)
            {
                this.Trigger = AbilityFactory.Instance.CreateTrigger(abilityUnitInfo.Trigger.TypeName, abilityUnitInfo.Trigger.Parameters);
            }

            foreach (var effectUnit in abilityUnitInfo.Effects)
            {
                this.Effects.Add(new Effect(effectUnit, this));
            }

            if (abilityUnitInfo.Conditions != null)
            {
                foreach (var item in abilityUnitInfo.Conditions)
                {
                    this.Conditions.Add(AbilityFactory.Instance.CreateCondition(item.TypeName, this, item.Parameters));
                }
            }
        }

        internal AbilityUnit()
        {
            this.Effects = new List<Effect>();
            this.Conditions = new List<BaseCondition>();
            this.targetUIDIndex = 1;
        }

        /// <summary>
        /// Post-increment returns the current value and then advances, so a fresh unit hands out 1,
        /// then 2, then 3.
        /// </summary>
        internal int GetNextTargetUID()
        {
            return this.targetUIDIndex++;
        }

        /// <summary>
        /// MemberwiseClone copies every field, so the copy shares Trigger and the Conditions list,
        /// whose conditions were created with the original unit. The copy's UID counter continues
        /// from the original's current value. Only parent and Effects are replaced, and each effect
        /// is copied and re-pointed at the new unit.
        /// </summary>
        public AbilityUnit ShallowCopy(Ability newAbility)
        {
            var abilityUnit = this.MemberwiseClone() as AbilityUnit;
            abilityUnit.parent = newAbility;

            var auxlist = new List<Effect>();
            for (var i = 0; i < this.Effects.Count; i++)
            {
                auxlist.Add(this.Effects[i].ShallowCopy(abilityUnit));
            }

            abilityUnit.Effects = auxlist;
            return abilityUnit;
        }

        /// <summary>
        /// True only if the unit is allowed in the current phase, has at least one effect, and
        /// every provider of every effect can offer its MinTargetsAmount.
        /// </summary>
        internal bool CheckTargetsProviders(GameBoard gameboard)
        {
            bool res = this.Trigger != null || gameboard.CurrentGamePhase != GameBoard.GamePhases.Setup_b;
            res &= this.Effects.Count > 0;

            // Flattens providers across all effects; the first provider short of targets ends the
            // loop.
            var allTargets = this.Effects.SelectMany(effect => effect.TargetsProviders);
            foreach (var target in allTargets)
            {
                var minAmount = target.MinTargetsAmount;

                if (target is SingleTargetProvider)
                {
                    if ((target as SingleTargetProvider).GetAvailableTargets(gameboard).Count() >= minAmount)
                    {
                        continue;
                    }
                    else
                    {
                        res = false;
                        break;
                    }
                }
                else if (target is ComposedTargetProvider)
                {
                    var targets = (target as ComposedTargetProvider).GetAvailableTargets(gameboard);
                    // Passes when there is at least one group and some group reaches the minimum.
                    // With minAmount 2, group sizes 1 and 3 pass because not all are below 2;
                    // sizes 1 and 1 fail.
                    if (targets.Count() != 0 && !targets.Values.All(ienum => ienum.Count() < minAmount))
                    {
                        continue;
                    }
                    else
                    {
                        res = false;
                        break;
                    }
                }
                else
                {
                    // Unknown provider kinds are logged and leave the result unchanged.
                    LogService.Instance.LogWarning(LogCategory.GameLogic, "target is not simple or composed", target);
                }
            }

            return res;
        }

        /// <summary>
        /// Lazily concatenates each effect's targets in effect order; nothing runs until the caller
        /// enumerates.
        /// </summary>
        public IEnumerable<ILogicCard> GetCommandTargets()
        {
            IEnumerable<ILogicCard> resList = Enumerable.Empty<ILogicCard>();
            foreach (var effect in this.Effects)
            {
                resList = resList.Concat(effect.GetCommandTargets());
            }

            return resList;
        }

        /// <summary>
        /// Asks each effect in order for commands of type T and passes the callback through. With
        /// firstOnly true it stops at the first effect that reports a match. Otherwise every effect
        /// is visited, and the value returned is the last effect's answer, so the accumulating
        /// getters below read their callback totals instead.
        /// </summary>
        public bool CheckCommandType<T>(Action<BaseCommand> commandFoundAction = null, bool firstOnly = true)
        {
            var res = false;
            foreach (var effect in this.Effects)
            {
                res = effect.HasCommandsType<T>(commandFoundAction, firstOnly);

                if (res && firstOnly)
                {
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the summed passive damage and the product of multipliers; with no commands the
        /// result is (0, 1). Example: damage 2 with multiplier 2 plus damage 1 with multiplier 3
        /// gives (3, 6).
        /// </summary>
        public Tuple<int, int> GetPassiveDamageCommand(GameBoard gameboard, Room targetRoom)
        {
            var damageResult = 0;
            var multiplier = 1;
            Action<BaseCommand> passiveBuffEffectMatch = command =>
            {
                if (command is IPassiveDamageCommand)
                {
                    damageResult += (command as IPassiveDamageCommand).GetPassiveDamage(gameboard, targetRoom);
                    multiplier *= (command as IPassiveDamageCommand).GetPassiveMultiPlier(gameboard, targetRoom);
                }
            };

            this.CheckCommandType<IPassiveDamageCommand>(passiveBuffEffectMatch, false);

            return new Tuple<int, int>(damageResult, multiplier);
        }

        public bool IsUndoableType()
        {
            return this.CheckCommandType<IUndoableCommand>(null);
        }

        public bool IsUntilEndOfGameSpellType()
        {
            return this.CheckCommandType<IUntilEndOfGameCommand>(null);
        }

        public bool IsPassiveDamageType()
        {
            return this.CheckCommandType<IPassiveDamageCommand>(null);
        }

        public bool IsCanChooseCardToDraw()
        {
            return this.CheckCommandType<ChooseCardToDraw>(null);
        }

        /// <summary>
        /// Stays true with no restriction commands. Because &amp;&amp; short-circuits, once one
        /// command refuses the room, later commands' CanRoomBeBuilt are not called.
        /// </summary>
        public bool CheckBuildRestriction(Room roomToBeBuilt)
        {
            bool res = true;
            Action<BaseCommand> passiveBuffEffectMatch = command =>
            {
                res = res && (command as IBuildRestrictionCommand).CanRoomBeBuilt(roomToBeBuilt);
            };

            this.CheckCommandType<IBuildRestrictionCommand>(passiveBuffEffectMatch, false);
            return res;
        }

        /// <summary>
        /// Uses firstOnly true; target gets Target1 of the cancel command seen, and stays null when
        /// none is found.
        /// </summary>
        public bool IsCounterSpellType(out Spell target)
        {
            Spell targetResult = null;
            bool isCounterSpell = this.CheckCommandType<CancelSpellAbility>(command =>
            {
                targetResult = (command as CancelSpellAbility).Target1;
            });

            target = targetResult;
            return isCounterSpell;
        }

        /// <summary>
        /// Sums WoundBuff over every scorekeep command in all effects; 0 when there are none.
        /// </summary>
        public int GetPassiveWoundsCommand()
        {
            var buffResult = 0;
            Action<BaseCommand> actionWoundsMatch = command =>
            {
                if (command is IPassiveScorekeepCommand)
                {
                    buffResult += (command as IPassiveScorekeepCommand).WoundBuff();
                }
            };

            this.CheckCommandType<IPassiveScorekeepCommand>(actionWoundsMatch, false);

            return buffResult;
        }

        /// <summary>
        /// Same walk as the wounds getter, summing SoulBuff instead.
        /// </summary>
        public int GetPassiveSoulsCommand()
        {
            var buffResult = 0;
            Action<BaseCommand> actionSoulsMatch = command =>
            {
                if (command is IPassiveScorekeepCommand)
                {
                    buffResult += (command as IPassiveScorekeepCommand).SoulBuff();
                }
            };

            this.CheckCommandType<IPassiveScorekeepCommand>(actionSoulsMatch, false);

            return buffResult;
        }

        /// <summary>
        /// Collects the treasure types of every treasure command in effect order, keeping
        /// duplicates.
        /// </summary>
        public IEnumerable<CardInfo.TreasureTypes> GetPassiveTreasuresCommand()
        {
            var buffResult = new List<CardInfo.TreasureTypes>();
            Action<BaseCommand> actionWoundsMatch = command =>
            {
                if (command is IPassiveTreasureCommand)
                {
                    buffResult.AddRange((command as IPassiveTreasureCommand).TreasureBuff());
                }
            };

            this.CheckCommandType<IPassiveTreasureCommand>(actionWoundsMatch, false);

            return buffResult;
        }

        /// <summary>
        /// A Boss target stands for itself, and any other card is replaced by its owner from the
        /// board. Null owners are dropped and repeats collapse, so two rooms of one boss give a
        /// single entry.
        /// </summary>
        public IEnumerable<Boss> GetAgainstPlayers(GameBoard gameboard)
        {
            var againstPlayers = from target in this.GetCommandTargets()
                                 select target is Boss ? target : gameboard.GetOwnerPlayer(target);
            
            return againstPlayers.Where(boss => boss != null).Distinct().Cast<Boss>();

        }

        /// <summary>
        /// True as soon as any command in any effect reports HasCollectionTargets.
        /// </summary>
        public bool IsCollectionTargets()
        {
            bool res = false;
            foreach (var effect in this.Effects)
            {
                if (effect.Commands.FirstOrDefault(c => c.HasCollectionTargets) != null)
                {
                    res = true;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Checks run cheapest first and stop early: a locked parent skips the conditions, the
        /// first failing condition skips the rest, and providers are queried only when all earlier
        /// checks passed.
        /// </summary>
        public bool CheckConditions(GameBoard gameboard)
        {
            bool res = true;

            res &= !this.parent.IsLocked;

            if (res)
            {
                foreach (var item in this.Conditions)
                {
                    if (!item.CheckCondition(gameboard))
                    {
                        res = false;
                        break;
                    }
                }
            }

            if (res)
            {
                res &= this.CheckTargetsProviders(gameboard);
            }

            return res;
        }

        public override string ToString()
        {
            // A unit without a trigger shows as Undefined; conditions are joined with commas
            // through their own ToString.
            var triggerSenetence = this.Trigger != null ? this.Trigger.ToString() : "Undefined";
            var conditionsSenetence = string.Join(",", this.Conditions);
            return string.Format("Trigger: {0}, Conditions: {1}, EffectsCount: {2}", triggerSenetence, conditionsSenetence, this.Effects.Count);
        }

        /// <summary>
        /// Runs effects in list order; the flag is set only after all of them return.
        /// </summary>
        internal void DoEffect(GameBoard gameboard)
        {
            foreach (var effect in this.Effects)
            {
                effect.Execute(gameboard);
            }

            this.IsEffectApplied = true;
        }

        /// <summary>
        /// Undoes effects in the same forward order, then clears the flag.
        /// </summary>
        internal void UnDoEffect(GameBoard gameboard)
        {
            foreach (var effect in this.Effects)
            {
                effect.Undo(gameboard);
            }

            this.IsEffectApplied = false;
        }

        /// <summary>
        /// Resets the flag without undoing any effect.
        /// </summary>
        internal void Clean()
        {
            this.IsEffectApplied = false;
        }

        /// <summary>
        /// Takes the given list references as they are; AbilityUnitType and parent are left
        /// unchanged.
        /// </summary>
        internal void SetProperties(BaseTrigger trigger, bool canAvoid, List<BaseCondition> conditions, List<Effect> effects)
        {
            this.Trigger = trigger;
            this.CanAvoid = canAvoid;
            this.Conditions = conditions;
            this.Effects = effects;
        }
    }
}
