/*
 * Holds one ability effect: its target providers and the commands that act on the chosen targets,
 * both built from EffectInfo through AbilityFactory. ClearTargets resets the commands and, when
 * there is one multi-target provider, clones the per-target commands into extra groups.
 * SetEffectTarget fills the base commands first and sends further multi-target cards into those
 * groups, so the groups must be built before targets are assigned. Execute and Undo run the base
 * commands and the group copies together, guarded by IsExecuted. ShallowCopy and
 * ChangeTargetsFields rebind a copied effect to a new ability and to remapped cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Commands;
using DBMGameModel.Logic.Abilities.Targets;

namespace DBMGameModel.Logic.Abilities {
    public class Effect {
        /// <summary>
        /// Extra copies of the per-target commands, one list for each multi-target beyond what the
        /// base Commands take. ClearTargets rebuilds it, and it stays empty until then.
        /// </summary>
        private List<List<BaseCommand>> multiTargetCommandsGroups;
        /// <summary>
        /// Owner card number, used only to label the exception in ClearTargets; it stays null when
        /// the ability has no owner.
        /// </summary>
        private string cardOwnerNumber;
        private AbilityUnit ability;

        public List<BaseTargetProvider> TargetsProviders { get; internal set; }
        public List<BaseCommand> Commands { get; internal set; }

        /// <summary>
        /// Set by Execute and cleared by Undo or ClearTargets, so a repeated Execute or Undo does
        /// nothing.
        /// </summary>
        public bool IsExecuted { get; private set; }


        public Effect()
        {
            TargetsProviders = new List<BaseTargetProvider>();
            Commands = new List<BaseCommand>();
            multiTargetCommandsGroups = new List<List<BaseCommand>>();
        }

        public Effect(EffectInfo info, AbilityUnit ability)
            : this()
        {
            this.ability = ability;
            // The owner may be null here, which leaves cardOwnerNumber unset.
            if (ability.AbilityOwner != null)
            {
                cardOwnerNumber = ability.AbilityOwner.CardNumber;
            }

            // Providers and commands keep the order given in info. That order matters:
            // ClearTargets sizes groups from Commands[0], and Undo walks Commands backwards.
            foreach (TypeParametersPair targetPair in info.Targets)
            {
                TargetsProviders.Add(AbilityFactory.Instance.CreateTargetProvider(targetPair.TypeName, ability, targetPair.Parameters));
            }
            foreach (TypeParametersPair commandPair in info.Commands)
            {
                Commands.Add(
                    AbilityFactory.Instance.CreateCommand(commandPair.TypeName, ability, commandPair.Parameters));
            }
        }

        public void Execute(GameBoard gameboard)
        {
            if (!IsExecuted)
            {
                // Base commands run first in list order, then every group copy, group by group.
                foreach (BaseCommand cmd in Commands)
                {
                    cmd.Execute(gameboard);
                }
                foreach (BaseCommand cmd in multiTargetCommandsGroups.SelectMany(group => group))
                {
                    cmd.Execute(gameboard);
                }
                IsExecuted = true;
            }
        }

        public void Undo(GameBoard gameboard)
        {
            if (IsExecuted)
            {
                // Base commands are undone last to first, the reverse of Execute; group copies are
                // then undone in their forward order.
                foreach (BaseCommand cmd in Enumerable.Reverse(Commands))
                {
                    cmd.Undo(gameboard);
                }
                foreach (BaseCommand cmd in multiTargetCommandsGroups.SelectMany(group => group))
                {
                    cmd.Undo(gameboard);
                }
                IsExecuted = false;
            }
        }

        /// <summary>
        /// Offers one chosen card to the commands. SetTarget's result is treated as whether the
        /// command took the card, and anySet records whether any base command did.
        /// </summary>
        public void SetEffectTarget(ILogicCard target, bool isMultiTarget)
        {
            var anySet = false;
            foreach (BaseCommand cmd in Commands)
            {
                var commandSet = cmd.SetTarget(target);
                anySet |= commandSet;
            }

            // A multi-target card that no base command took goes to the first group that has a
            // command taking it; the break keeps it out of later groups.
            if (isMultiTarget && !anySet)
            {
                foreach (var cmdGroup in multiTargetCommandsGroups)
                {
                    foreach (var cmd in cmdGroup)
                    {
                        var commandSet = cmd.SetTarget(target);
                        anySet |= commandSet;
                    }
                    if (anySet)
                    {
                        break;
                    }
                }
            }
            else if (!isMultiTarget && anySet)
            {
                // A single-target card that the base commands took is also handed to every command
                // in every group, so each copy shares it.
                foreach (var cmdGroup in multiTargetCommandsGroups)
                {
                    foreach (var cmd in cmdGroup)
                    {
                        cmd.SetTarget(target);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the effect for a new round of targeting and rebuilds the multi-target groups from
        /// the current board.
        /// </summary>
        public void ClearTargets(GameBoard gameboard)
        {
            IsExecuted = false;
            foreach (BaseCommand cmd in Commands)
            {
                cmd.Clear();
            }
            multiTargetCommandsGroups.Clear();
            
            var multiTargetProviders = TargetsProviders.Where(t => t.IsMultiTarget).ToList();
            // At most one provider in an effect may be multi-target; two or more throw, with the
            // owner card number in the message.
            if (multiTargetProviders.Count > 1)
            {
                throw new InvalidOperationException(cardOwnerNumber + " Too many multiTargets in the same effect");
            }
            if (multiTargetProviders.Count == 1)
            {
                var provider = multiTargetProviders[0];

                List<ILogicCard> availableMultiTargets;
                // A single provider gives a flat list; a composed provider's per-boss lists are
                // flattened into one.
                if (provider is SingleTargetProvider)
                {
                    availableMultiTargets = (provider as SingleTargetProvider).GetAvailableTargets(gameboard).ToList();
                }
                else
                {
                    availableMultiTargets = ((provider as ComposedTargetProvider)
                        .GetAvailableTargets(gameboard)
                        .SelectMany(keyVal => keyVal.Value)).ToList();
                }
                // Groups are sized by the cards actually available, not the nominal TargetsAmount:
                // with 3 available cards and TargetsAmount 5, only 3 are planned for.
                var multiTargetAmount = Math.Min(availableMultiTargets.Count, provider.TargetsAmount);

                // Commands[0] is read here, so an effect with a multi-target provider and
                // available targets needs at least one command. A first command that takes whole
                // collections needs no groups.
                if (multiTargetAmount > 0 && !Commands[0].HasCollectionTargets)
                {
                    var cardAmountPerGroup = Commands[0].RequiredTargetsCountByType(availableMultiTargets[0].GetType());
                    // The base Commands already form the first group, hence the minus one.
                    // Example: 3 targets at 1 card per group gives 3/1-1 = 2 extra groups; 5
                    // targets at 2 per group gives 5/2-1 = 1, since integer division drops the
                    // remainder.
                    int groupsAmount = multiTargetAmount/cardAmountPerGroup - 1;

                    for (int i = 0; i < groupsAmount; i++)
                    {
                        multiTargetCommandsGroups.Add(new List<BaseCommand>());
                    }

                    foreach (var cmd in Commands)
                    {
                        // Probing with the first available card finds the commands that act per
                        // target. Clear undoes the probe's assignment at once, and only those
                        // commands are copied into the groups.
                        if (cmd.SetTarget(availableMultiTargets[0]))
                        {
                            cmd.Clear();
                            for (int i = 0; i < groupsAmount; i++)
                            {
                                var multiCmd = cmd.ShallowCopy(ability);
                                multiTargetCommandsGroups[i].Add(multiCmd);
                            }
                        }
                    }
                }
            }
        }

        public Effect ShallowCopy(AbilityUnit newAbility)
        {
            // MemberwiseClone copies IsExecuted and the field references. Each list is therefore
            // replaced below with fresh copies bound to newAbility, so no providers or commands
            // are shared. newAbility must have an owner, because its CardNumber is read with no
            // null check.
            var newEffect = MemberwiseClone() as Effect;
            newEffect.ability = newAbility;
            newEffect.cardOwnerNumber = newAbility.AbilityOwner.CardNumber;

            var newTargetsList = new List<BaseTargetProvider>();
            foreach (var targetProvider in TargetsProviders)
            {
                newTargetsList.Add(targetProvider.ShallowCopy(newAbility));
            }
            newEffect.TargetsProviders = newTargetsList;

            var newCommandsList = new List<BaseCommand>();
            foreach (var cmd in Commands)
            {
                newCommandsList.Add(cmd.ShallowCopy(newAbility));
            }
            newEffect.Commands = newCommandsList;

            newEffect.multiTargetCommandsGroups = new List<List<BaseCommand>>();
            foreach (var cmdGroup in multiTargetCommandsGroups)
            {
                var newGroupList = new List<BaseCommand>();
                foreach (var cmd in cmdGroup)
                {
                    newGroupList.Add(cmd.ShallowCopy(newAbility));
                }
                newEffect.multiTargetCommandsGroups.Add(newGroupList);
            }
            return newEffect;
        }

        public IEnumerable<ILogicCard> GetCommandTargets()
        {
            var allTargets = Enumerable.Empty<ILogicCard>();
            // Union skips commands already seen among base and group commands. Targets are not
            // filtered, so null entries pass through.
            foreach (var cmd in Commands.Union(multiTargetCommandsGroups.SelectMany(group => group)))
            {
                allTargets = allTargets.Concat(cmd.GetTargets());
            }
            return allTargets;
        }

        /// <summary>
        /// True only when no command reports a null target, and an effect with no commands counts
        /// as resolved. Once the result is false, short-circuiting stops later commands from being
        /// queried.
        /// </summary>
        public bool CheckIfAreWellResolved()
        {
            var targetsWellResolved = true;
            foreach (var cmd in Commands.Union(multiTargetCommandsGroups.SelectMany(group => group)))
            {
                targetsWellResolved = targetsWellResolved && cmd.GetTargets().All(cmdTarget => cmdTarget != null);
            }
            return targetsWellResolved;
        }

        /// <summary>
        /// Uses reflection to rebind every command's target fields to the matching cards in
        /// visited, which maps old cards to their replacements.
        /// </summary>
        public void ChangeTargetsFields(ref Dictionary<ILogicCard, ILogicCard> visited)
        {
            IEnumerable<BaseCommand> allCommands = Commands.Concat(multiTargetCommandsGroups.SelectMany(group => group));

            foreach (var cmd in allCommands)
            {
                foreach (var field in cmd.GetTargetsFieldsInfo())
                {
                    var targetValue = field.GetValue(cmd);
                    if (targetValue is List<ILogicCard>)
                    {
                        // A list field is first replaced by a new list of the field's declared
                        // type holding the same cards, so the command stops sharing the list
                        // instance. Activator needs that type to have a parameterless constructor.
                        var newList = Activator.CreateInstance(field.FieldType) as List<ILogicCard>;
                        newList.AddRange(targetValue as List<ILogicCard>);
                        field.SetValue(cmd, newList);
                    }
                    else
                    {
                        // Any other value, including null, is looked up directly, so each single
                        // target must be a non-null key of visited.
                        field.SetValue(cmd, visited[targetValue as ILogicCard]);
                    }
                }

                // The second pass maps the elements of the lists that are now the command's own,
                // so each listed card must also be a key of visited.
                foreach (var field in cmd.GetTargetsFieldsInfo())
                {
                    var targetList = field.GetValue(cmd) as List<ILogicCard>;
                    if (targetList != null)
                    {
                        for (int i = 0; i < targetList.Count; i++)
                        {
                            targetList[i] = visited[targetList[i]];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs commandFoundAction on the base and group commands of type T, or only on the first
        /// when firstOnly is set; the action may be null. The result says whether any such command
        /// exists, whatever firstOnly is.
        /// </summary>
        public bool HasCommandsType<T>(Action<BaseCommand> commandFoundAction, bool firstOnly)
        {
            var allCommands = multiTargetCommandsGroups.SelectMany(commands => commands);
            var foundCommands = Commands.Concat(allCommands).Where(c => c is T);
            foreach (var command in foundCommands)
            {
                if (commandFoundAction != null)
                {
                    commandFoundAction(command);
                }

                if (firstOnly)
                {
                    break;
                }
            }

            // Count runs the deferred query again and scans all commands a second time.
            return foundCommands.Count() > 0;
        }
    }
}
