/*
 * Carries one ability activation for a single owner card through a state machine: Waiting,
 * ResolvingTargets, TargetsResolved, Running, then Finished or Canceled. ResolveTargets builds a
 * sequence of actions that clears each effect's targets and asks the owner's player to pick
 * targets for each provider. A final action then marks the targets resolved, optionally notifies
 * the gameboard, and runs the ability if Run was requested earlier. Run either starts that
 * resolution or, once targets are resolved, checks every effect and applies each unit. The THK011
 * branch swaps in a copy of a chosen item's ability and restarts resolution. ShallowCopy remaps
 * the transaction onto a cloned gameboard, and GetHashBytes feeds state hashing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBM.Services.Log;
using DBMGameModel.Info;
using DBMGameModel.Logic.Abilities.Targets;
using Newtonsoft.Json;

namespace DBMGameModel.Logic.Abilities
{
    public class AbilityTransaction 
    {
        /// <summary>
        /// Only Waiting lets ResolveTargets start; TargetsResolved lets Run apply effects; Finished
        /// is never overwritten by Cancel.
        /// </summary>
        public enum TransactionStates
        {
            Waiting,
            ResolvingTargets,
            TargetsResolved,
            Running,
            Canceled,
            Finished
        }

        /// <summary>
        /// Equals AbilityOwner until the THK011 branch points it at the chosen item.
        /// </summary>
        public LogicCardBase VisibleAbilityOwner { get; private set; }
        public LogicCardBase AbilityOwner { get; private set; }
        public Boss FromPlayer { get; private set; }
        /// <summary>
        /// Evaluated on each read, so units removed during resolution change the answer.
        /// </summary>
        public bool IsActivatedByUser => AbilityUnits.Any(unit => unit.IsActivatedByUser);

        public List<AbilityUnit> AbilityUnits { get; private set; }
        public TransactionStates State { get; private set; }

        /// <summary>
        /// Rebuilt each time resolution starts from Waiting.
        /// </summary>
        private ActionsSequence pendingResolveActions;

        private GameBoard gameboard;
        /// <summary>
        /// Set when Run is called in Waiting; the final resolution action then calls Run again, so
        /// effects apply without a second call from outside.
        /// </summary>
        private bool runOnResolved;
        /// <summary>
        /// When true, the gameboard gets OnAbilityApplyRequest after targets resolve and
        /// OnAbilityApplyDone after effects apply.
        /// </summary>
        private bool doGameboardCallBacks;

        public AbilityTransaction(
            Ability ability, IEnumerable<AbilityUnit> AbilityUnits, GameBoard gameboard, bool doGameboardCallBacks = false)
        {
            // Copied into a new list, so units removed during resolution leave the caller's
            // collection untouched. State starts as Waiting, the enum's first value.
            this.AbilityUnits = AbilityUnits.ToList();
            this.AbilityOwner = ability.AbilityOwner as LogicCardBase;
            this.VisibleAbilityOwner = this.AbilityOwner;
            this.FromPlayer = gameboard.GetOwnerPlayer(this.AbilityOwner);

            this.gameboard = gameboard;
            this.doGameboardCallBacks = doGameboardCallBacks;
        }

        #region Methods

        public void ResolveTargets()
        {
            if (State == TransactionStates.Waiting)
            {
                // Set the ability transaction in the targets resolution state.
                PrepareResolveTargetActionsQueue();
                
                if (pendingResolveActions.Count == 0)
                {
                    State = TransactionStates.TargetsResolved;
                    if (runOnResolved)
                    {
                        Run();
                    }
                }
                else
                {
                    // Control passes to the queued actions; the last of them moves the state to
                    // TargetsResolved and calls Run when runOnResolved is set.
                    State = TransactionStates.ResolvingTargets;
                    pendingResolveActions.Run();
                }
            }
        }

        /// <summary>
        /// Two-phase: in Waiting it only flags runOnResolved and starts resolution; in
        /// TargetsResolved it applies effects; in any other state it does nothing.
        /// </summary>
        public void Run()
        {
            if (State == TransactionStates.Waiting)
            {
                runOnResolved = true;
                ResolveTargets();
            }
            else if (State == TransactionStates.TargetsResolved)
            {
                State = TransactionStates.Running;
                // A single effect that is not well resolved cancels the whole transaction, and no
                // unit is applied.
                if (CheckIfAbilityTargetsAreWellResolved())
                {
                    //Apply effect
                    try
                    {
                        foreach (var unit in this.AbilityUnits)
                        {
                            unit.DoEffect(gameboard);
                        }
                    }
                    catch (Exception e)
                    {
                        LogService.Instance.LogException(new Exception($"An exception ocurred when running card {AbilityOwner} from {FromPlayer} activatedByUser? {IsActivatedByUser}", e));
                    }

                    if (doGameboardCallBacks)
                    {
                        gameboard.OnAbilityApplyDone(this);
                    }

                    State = TransactionStates.Finished;
                }
                else
                {
                    Cancel();
                    var info = $" Apply ability aborted: {this.AbilityOwner.CardNumber} from {this.FromPlayer}";
                    LogService.Instance.LogError(LogCategory.GameLogic, "Effect solved incorrectly." + info);
                }
            }
        }

        /// <summary>
        /// Any state except Finished, including Running, becomes Canceled.
        /// </summary>
        public void Cancel()
        {
            if (State != TransactionStates.Finished)
            {
                State = TransactionStates.Canceled;
            }
        }

        /// <summary>
        /// Reads the units' current targets, so it reflects only targets already set.
        /// </summary>
        public bool ContainsResolvedTarget(ILogicCard target)
        {
            return AbilityUnits.Any(unit => unit.GetCommandTargets().Contains(target));
        }

        #endregion

        /// <summary>
        /// Copy of this transaction for a cloned gameboard: the cards are the clones already made.
        /// </summary>
        public AbilityTransaction ShallowCopy(GameBoard gameboard, ref Dictionary<ILogicCard, ILogicCard> visited)
        {
            // MemberwiseClone keeps State, both flags and the pending action sequence; owner,
            // visible owner and player are remapped through visited, falling back to the originals
            // when no clone is recorded.
            var copy = (AbilityTransaction)this.MemberwiseClone();
            copy.gameboard = gameboard;
            copy.AbilityOwner = CloneOf(this.AbilityOwner, visited);
            copy.VisibleAbilityOwner = CloneOf(this.VisibleAbilityOwner, visited);
            copy.FromPlayer = (Boss)CloneOf(this.FromPlayer, visited);

            // Units from the owner's own ability are matched by position to the cloned owner's
            // units; any others, such as units swapped in by the THK011 branch, are kept as they
            // are.
            var ownUnits = this.AbilityOwner.Ability.AbilityUnits;
            copy.AbilityUnits = this.AbilityUnits
                .Select(unit => ownUnits.Contains(unit) ? copy.AbilityOwner.Ability.AbilityUnits[ownUnits.IndexOf(unit)] : unit)
                .ToList();
            return copy;
        }

        private static LogicCardBase CloneOf(LogicCardBase card, Dictionary<ILogicCard, ILogicCard> visited)
        {
            ILogicCard clone;
            // A null card passes through unchanged.
            return card != null && visited.TryGetValue(card, out clone) ? (LogicCardBase)clone : card;
        }

        #region Hash Functions

        /// <summary>
        /// Writes, in order, the two flags, the owner and player UniqueIDs, then State as an int;
        /// units and targets are not included.
        /// </summary>
        internal byte[] GetHashBytes()
        {
            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(runOnResolved));
            bytes.AddRange(BitConverter.GetBytes(doGameboardCallBacks));
            bytes.AddRange(BitConverter.GetBytes(AbilityOwner.UniqueID));
            bytes.AddRange(BitConverter.GetBytes(FromPlayer.UniqueID));
            bytes.AddRange(BitConverter.GetBytes((int)State));
            return bytes.ToArray();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Prepare the queue of targets resolution
        /// </summary>
        private void PrepareResolveTargetActionsQueue()
        {
            this.pendingResolveActions = new ActionsSequence();

            // A snapshot is iterated because the selection callbacks remove units from
            // AbilityUnits while the sequence runs.
            foreach (var abilityUnit in AbilityUnits.ToList()) // Copy list to modify safely next lines
            {                
                foreach (var effect in abilityUnit.Effects)
                {
                    // Queued before the effect's providers, so the selections made next add to an
                    // emptied target set.
                    this.pendingResolveActions.Enqueue(() =>
                    {
                        // Clear the previous targets if we are doing a complete targets resolution
                        effect.ClearTargets(gameboard);
                    });
                    foreach (var target in effect.TargetsProviders)
                    {
                        // This action receives nextAction, and the sequence advances only when the
                        // callback invokes it; a path that does not call it stops the sequence
                        // there.
                        this.pendingResolveActions.Enqueue((Action nextAction) => 
                        {
                            this.FromPlayer.PlayerInteraction.ResolveTarget(target, (selectedItems) =>
                            {
                                bool isValidTarget = true;

                                // When the selection is null or empty and the effect is not
                                // already well resolved, the unit is dropped. An And unit lets the
                                // sequence continue; any other type cancels the transaction
                                // without calling nextAction, so the final action never runs.
                                if (!effect.CheckIfAreWellResolved() && (!isValidTarget || selectedItems == null || selectedItems.Count() == 0))
                                {
                                    this.AbilityUnits.Remove(abilityUnit);
                                    if (abilityUnit.AbilityUnitType == AbilityUnitTypes.And)
                                    {
                                        nextAction();
                                    }
                                    else
                                    {
                                        this.Cancel();
                                    }


                                    var info = $" Apply ability aborted: {this.AbilityOwner.CardNumber} from {this.FromPlayer}";
                                    if (!isValidTarget)
                                        LogService.Instance.LogError(LogCategory.GameLogic, "Target solved incorrectly." + info);
                                    else
                                        LogService.Instance.LogInfo(LogCategory.GameLogic, "Player interaction canceled." + info);

                                    return;
                                }
                                // THK011 is the only boss who has an ability and must be discarded to play.
                                else if (!CheckTHK011BossAbility(target, selectedItems))
                                {
                                    // IsMultiTarget is passed so the effect can treat several
                                    // selections from one provider accordingly.
                                    foreach (var selectedItem in selectedItems)
                                        effect.SetEffectTarget(selectedItem, target.IsMultiTarget);

                                    nextAction();
                                }                                
                            }, abilityUnit.CanAvoid || abilityUnit.AbilityUnitType == AbilityUnitTypes.And);
                        });
                    }
                }
            }
            // Final action
            this.pendingResolveActions.Enqueue(() =>
            {
                State = TransactionStates.TargetsResolved;
                if (doGameboardCallBacks)
                {
                    gameboard.OnAbilityApplyRequest(this);
                }

                if (runOnResolved)
                {
                    Run();
                }
            });
        }

        /// <summary>
        /// Applies only when the provider is PlayableFaceUpItemInGame and the owner's number is
        /// "THK011". The first selected item's ability is copied under AbilityOwner and replaces
        /// the units, and the item becomes the visible owner and lends its description. The state
        /// is reset to Waiting and resolution starts over with a new sequence, keeping
        /// runOnResolved. Returning true makes the caller skip setting targets and calling
        /// nextAction, so the old sequence stops.
        /// </summary>
        private bool CheckTHK011BossAbility(BaseTargetProvider target, IEnumerable<ILogicCard> selection)
        {
            var resolved = target is PlayableFaceUpItemInGame && AbilityOwner.CardNumber == "THK011";
            
            if (resolved)
            {
                var item = selection.First() as Item;
                var copy = item.Ability.ShallowCopy(AbilityOwner);
                this.AbilityUnits = copy.AbilityUnits;
                this.VisibleAbilityOwner = item;
                this.AbilityOwner.Description = item.Description;

                this.State = TransactionStates.Waiting;
                this.ResolveTargets();
            }

            return resolved;
        }

        /// <summary>
        /// An AND over every effect of the remaining units; with no units left it returns true. The
        /// &amp;&amp; skips further checks once one effect fails.
        /// </summary>
        private bool CheckIfAbilityTargetsAreWellResolved()
        {
                bool resolvedOk = true;
                foreach (var abilityEffect in AbilityUnits.SelectMany(unit=>unit.Effects))
                {
                    resolvedOk = resolvedOk && abilityEffect.CheckIfAreWellResolved();
                }
                return resolvedOk;
        }

        private bool CheckIfTargetIsWellResolved(BaseTargetProvider target, GameBoard gameboard, IEnumerable<ILogicCard> selectedItems)
        {
            bool success = false;
            if(target is SingleTargetProvider)
            {
                var validItems = (target as SingleTargetProvider).GetAvailableTargets(gameboard);
                success = selectedItems.All(item => validItems.Contains(item));
            }
            else
            {
                foreach(var target_str in (target as ComposedTargetProvider).GetAvailableTargets(gameboard).Values)
                {
                    var validItems = target_str;
                    success = selectedItems.All(item => validItems.Contains(item));
                    if(success) break;
                }
            }
            return success;
        }
        #endregion

        #region Chapter 18.10.11 referenced code

        /// <summary>
        /// This method check if the AbilityTransaction is a CounterSpell type
        /// </summary>
        internal bool IsCounterSpellType(out Spell counterSpellCard)
        {
            bool isCounterSpellType = false;
            counterSpellCard = null;
            foreach (var unit in this.AbilityUnits)
            {
                isCounterSpellType = unit.IsCounterSpellType(out counterSpellCard);
                if (isCounterSpellType) { break; }
            }

            return isCounterSpellType;
        }

        /// <summary>
        /// True when any remaining unit lasts until the end of the game.
        /// </summary>
        internal bool IsUntilEndOfGameSpellType()
        {
            return this.AbilityUnits.Any(unit => unit.IsUntilEndOfGameSpellType());
        }
        #endregion
    }
}
