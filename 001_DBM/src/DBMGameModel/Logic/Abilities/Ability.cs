/*
 * Builds an ability from its info as a list of ability units and answers questions about the whole
 * ability by scanning those units, stopping at the first that matches. A user-activated ability is
 * one with a unit lacking a trigger. A passive one has a unit with a passive damage or build
 * restriction command. ShallowCopy rebinds the ability to a new owner and gives it its own unit
 * copies. The static GetPassiveDamage walks a list of abilities and, for each qualifying unit,
 * resolves targets through an AbilityTransaction before reading the unit's damage and multiplier.
 */
using System.Collections.Generic;
using System.Linq;
using DBM.Services.Log;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands;
using DBMGameModel.Logic.Abilities.Commands.Interfaces;
using DBMGameModel.Logic.Abilities.Triggers;

namespace DBMGameModel.Logic.Abilities
{
    public class Ability
    {
        /// <summary>
        /// Created empty by the parameterless constructor, so it is not null after construction;
        /// each unit is built with a back-reference to this ability.
        /// </summary>
        public List<AbilityUnit> AbilityUnits { get; internal set; } // the OR are split in differents Ability Effects

        /// <summary>
        /// True as soon as one unit has a null trigger; an ability with no units reports false.
        /// </summary>
        public bool IsActivatedByUser
        {
            get
            {
                var activatedByUser = false;
                foreach (var effect in AbilityUnits)
                {
                    // If any of the effects has no trigger it is considered to be
                    // activated by the user.
                    if (effect.Trigger == null)
                    {
                        activatedByUser = true;
                        break;
                    }
                }
                return activatedByUser;
            }
        }

        /// <summary>
        /// Abilities whose only relevant unit holds a build restriction command also report true
        /// here.
        /// </summary>
        public bool IsPassiveType
        {
            get
            {
                var PassiveDamageType = false;
                foreach (var effect in AbilityUnits)
                {
                    if (effect.CheckCommandType<IPassiveDamageCommand>() || effect.CheckCommandType<IBuildRestrictionCommand>())
                    {
                        PassiveDamageType = true;
                        break;
                    }
                }
                return PassiveDamageType;
            }
        }

        public ILogicCard AbilityOwner { get; private set; }
        public bool IsLocked { get; set; }

        #region Chapter 26 referenced fields

        /// <summary>
        /// Chains to the parameterless constructor first, so AbilityUnits exists even when info is
        /// null; in that case AbilityOwner also stays null. Each unit info yields one AbilityUnit,
        /// in the same order.
        /// </summary>
        public Ability(AbilityInfo info, ILogicCard abilityOwner) : this()
        {
            if (info != null)
            {
                this.AbilityOwner = abilityOwner;
                if (info.AbilityUnitInfo != null)
                {
                    foreach (var effect in info.AbilityUnitInfo)
                    {
                        this.AbilityUnits.Add(new AbilityUnit(effect, this));
                    }
                }
            }
        }

        internal Ability()
        {
            this.AbilityUnits = new List<AbilityUnit>();
        }

        #endregion Chapter 26 referenced fields

        public void Clean()
        {
            foreach (var unit in this.AbilityUnits)
            {
                unit.Clean();
            }
        }

        /// <summary>
        /// MemberwiseClone copies IsLocked and the list reference, which is then replaced by a new
        /// list of unit copies bound to the copy. Unit order is kept, which
        /// AbilityTransaction.ShallowCopy relies on when it maps units by index.
        /// </summary>
        public Ability ShallowCopy(ILogicCard newOwner)
        {
            var copy = this.MemberwiseClone() as Ability;
            copy.AbilityOwner = newOwner;
            var copyAbilityUnits = new List<AbilityUnit>();
            foreach (var unit in this.AbilityUnits)
            {
                copyAbilityUnits.Add(unit.ShallowCopy(copy));
            }
            copy.AbilityUnits = copyAbilityUnits;
            return copy;
        }

        #region Chapter 25.4 referenced code

        public bool IsEffectApplied
        {
            get
            {
                var isEffectApplied = false;
                foreach (var effect in this.AbilityUnits)
                {
                    if (effect.IsEffectApplied) { isEffectApplied = true; break; }
                }

                return isEffectApplied;
            }
        }

        /// <summary>
        /// Distinct removes bosses reported by more than one unit; the result is evaluated lazily
        /// over the collected list.
        /// </summary>
        public IEnumerable<Boss> GetAgainstPlayers(GameBoard gameboard)
        {
            var agPlayersList = new List<Boss>();
            foreach (var au in this.AbilityUnits)
                agPlayersList.AddRange(au.GetAgainstPlayers(gameboard));

            return agPlayersList.Distinct();
        }

        #endregion Chapter 25.4 referenced code

        /// <summary>
        /// Concat builds a lazy chain, so each unit's targets are read when the caller enumerates,
        /// not when this returns; duplicates across units are kept.
        /// </summary>
        public IEnumerable<ILogicCard> GetCommandTargets()
        {
            IEnumerable<ILogicCard> targets = Enumerable.Empty<ILogicCard>();
            foreach (var unit in AbilityUnits)
            {
                targets = targets.Concat(unit.GetCommandTargets());
            }
            return targets;
        }

        #region Chapter 23.1.4 Passive Damage Referenced Code

        /// <summary>
        /// Damage is summed and multipliers are multiplied over every qualifying unit, so the
        /// caller must seed totalMultiplier with a nonzero value. Example: starting at (0, 1),
        /// units giving (2, 1) and (3, 2) end at damage 5, multiplier 2.
        /// </summary>
        public static void GetPassiveDamage(
            GameBoard gameboard,
            Room room,
            List<Ability> abilityList,
            ref int totalPassiveDamage,
            ref int totalMultiplier)
        {
            foreach (var ability in abilityList)
            {
                foreach (var unit in ability.AbilityUnits)
                {
                    if (unit.IsPassiveDamageType() && unit.CheckConditions(gameboard))
                    {
                        // Resolve targets
                        var transaction = new AbilityTransaction(ability, new[] { unit }, gameboard, false);
                        transaction.ResolveTargets();

                        var passiveDamageCmd = unit.GetPassiveDamageCommand(gameboard, room);
                        totalPassiveDamage += passiveDamageCmd.Item1;
                        totalMultiplier *= passiveDamageCmd.Item2;
                    }
                }
            }
        }

        #endregion Chapter 23.1.4 Passive Damage Referenced Code
        
        /// <summary>
        /// Matches triggers of type T or any subclass; units with a null trigger never match.
        /// </summary>
        public bool CheckTriggerType<T>() where T : BaseTrigger
        {
            bool check = false;

            foreach (var effect in AbilityUnits)
            {
                if (effect.Trigger is T)
                {
                    check = true;
                    break;
                }
            }

            return check;
        }
    }
}
