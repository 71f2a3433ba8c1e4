/*
 * Drives a computer-controlled player by asking an AIBrain for every decision the base interaction
 * class requests: room builds, ability use, target picks, which deck to draw from, discards and
 * active items. Choices are made right away, but the resulting work is wrapped in deferred
 * Actions, and replies go out through InvokeCallback, which can hold them back by a random delay.
 * UseAbility stores the brain's chosen ability in a field, and InternalResolveTarget reads it back
 * later, so target resolution for that ability reuses the brain's pre-picked targets.
 */
using DBM.AI;
using DBM.Services.Log;
using DBM.Services.Online;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework.Services;

namespace DBM.Services.PlayerInteraction
{
    public class AIPlayerInteraction : PlayerInteractionBase
    {
        /// <summary>
        /// Written by UseAbility on every call and read by InternalResolveTarget; stays set until
        /// the next UseAbility call replaces it.
        /// </summary>
        private AbilitySelectedInformation abilitySelected;

        /// <summary>
        /// When true, every reply routed through InvokeCallback is delayed by a random 1 to 4
        /// seconds instead of running inline.
        /// </summary>
        public bool SimulateHumanDelays { get; set; }

        public AIBrain Brain { get; set; }

        public AIPlayerInteraction(GameBoard gameboard, Boss playerOwner, AIBrain brain, OnlineFlowManager onlineFlowManager = null)
            : base(gameboard, playerOwner, onlineFlowManager)
        {
            this.Brain = brain;

            // Online synchronization points and player actions are sent only when an online flow
            // manager was supplied.
            sendOnlineSynchronizationPoint = onlineFlowManager != null;
            sendOnlinePlayerActions = onlineFlowManager != null;
        }

        public override void AbilityApplyRequest(Boss fromPlayer, IEnumerable<AbilityUnit> abilityUnits)
        {
            // Reacts only to abilities applied by another player while a spell battle is active;
            // this player's own requests are ignored here.
            if (gameboard.IsSpellBattleActive && fromPlayer != playerOwner)
            {
                InvokeCallback(() =>
                {
                    var useAbilityAction = this.UseAbility();
                    if (useAbilityAction != null)
                    {
                        useAbilityAction();
                    }

                    // Ready is signalled in a second, separately delayed callback even when the
                    // brain chose no ability, so the battle can move on.
                    this.InvokeCallback(() =>
                    {
                        this.SetSpellBattleReady();
                    });
                });
            }
        }

        protected override void InternalResolveTarget(BaseTargetProvider target, Action<IEnumerable<ILogicCard>> callback, bool canBeCanceled = true)
        {
            IEnumerable<ILogicCard> targetSelected = null;
            bool hasErrors = false;
            try
            {
                // Uses targets already picked together with the ability in UseAbility, and falls
                // back to asking the brain only when these give null.
                if (this.abilitySelected != null)
                {
                    targetSelected = this.abilitySelected.GetSelectedTargets(target);
                }

                if (targetSelected == null)
                {
                    // Targets tied to an ability go through trigger selection, which also receives
                    // the owning player; ones without an ability use command selection.
                    if (target.Ability != null)
                    {
                        targetSelected = Brain.SelectTriggerTargets(this.gameboard, this.playerOwner, target);
                    }
                    else
                    {
                        targetSelected = Brain.SelectCommandTargets(this.gameboard, target);
                    }
                }
            }
            catch (Exception ex)
            {
                object cardNumber = target.Ability != null ? (object)target.Ability.AbilityOwner.CardNumber : null;
                string context = string.Format("Apply ability aborted: {0} from {1}", cardNumber, this.playerOwner);
                LogService.Instance.LogError(LogCategory.GameLogic, string.Format("{0}\n An exception ocurred resolving a target: {1}", context, ex));
                hasErrors = true;
            }

            // After an exception the callback still runs, but with an empty list, so the caller is
            // never left waiting.
            if (hasErrors)
            {
                callback(new List<ILogicCard>());
            }
            else
            {
                callback(targetSelected);
            }
        }

        protected override void InternalDoPlayerActions(Action<Action> callback)
        {
            var todoActions = new List<Action>();

            // Room builds are queued before the ability, so in the combined action the builds run
            // first.
            if (this.gameboard.IsPlayerBuildTurn(this.playerOwner))
            {
                var todoBuildAction = this.BuildRoom();
                if (todoBuildAction != null)
                {
                    todoActions.Add(todoBuildAction);
                }
            }

            if (this.gameboard.IsPlayerBuildTurn(this.playerOwner) || this.gameboard.IsAdventureInteractionTurn() || this.gameboard.IsSpellBattleActive)
            {
                var todoAbilityAction = this.UseAbility();
                if (todoAbilityAction != null)
                {
                    todoActions.Add(todoAbilityAction);
                }
            }

            // Merges the queued build and ability work into one Action, or null when neither
            // produced anything.
            Action plainTodoAction = this.GetTodoAction(todoActions);

            this.InvokeCallback(() => callback(plainTodoAction));
        }

        protected override void InternalChooseCardTypeToDraw(Action<IEnumerable<CardTypes>> drawCard, int numberOfCards, bool canAvoid)
        {
            this.InvokeCallback(() =>
            {
                var cardTypes = new List<CardTypes>();
                // One brain choice per requested card; deck types other than room and spell add
                // nothing, so the list can end up shorter than numberOfCards.
                for (int i = 0; i < numberOfCards; i++)
                {
                    switch (Brain.SelectWhereToDrawFrom(this.gameboard, this.playerOwner))
                    {
                        case DeckType.RoomDeck:
                            cardTypes.Add(CardTypes.Room);
                            break;
                        case DeckType.SpellDeck:
                            cardTypes.Add(CardTypes.Spell);
                            break;
                    }
                }

                drawCard(cardTypes);
            });
        }

        protected override void InternalDiscardCardsInHand(List<ILogicCard> options, int amount, Action<IEnumerable<ILogicCard>> callback)
        {
            this.InvokeCallback(() =>
            {
                var cardsToDiscard = Brain.DiscardCards(this.gameboard, this.playerOwner, options, amount);
                callback(cardsToDiscard);
            });
        }

        /// <summary>
        /// Returns null for an empty list, so callers can tell "nothing to do" from a no-op action;
        /// otherwise runs the actions in list order.
        /// </summary>
        private Action GetTodoAction(List<Action> toDoActions)
        {
            Action todoAction = null;

            if (toDoActions.Any())
            {
                todoAction = () =>
                {
                    foreach (var action in toDoActions)
                    {
                        action();
                    }
                };
            }

            return todoAction;
        }

        private Action BuildRoom()
        {
            var todoActions = new List<Action>();
            // Starts from the rooms already pending and asks the brain once per free build slot;
            // with 1 pending and a limit of 3 it makes two attempts, and an attempt that picks no
            // room or position still uses up its slot.
            for (int currentPendingRooms = this.playerOwner.Dungeon.Count(slot => slot.PendingToBeBuilt); currentPendingRooms < this.playerOwner.MaxBuildRoomLimit; currentPendingRooms++)
            {
                var roomSelected = Brain.SelectRoomToBuild(this.gameboard, this.playerOwner);
                if (roomSelected != null)
                {
                    var positionSelected = Brain.SelectPositionToBuild(this.gameboard, this.playerOwner, roomSelected);
                    if (positionSelected != null)
                    {
                        // Building is deferred, so nothing changes on the board until the returned
                        // action runs.
                        todoActions.Add(() =>
                        {
                            this.BuildRoom(roomSelected, positionSelected);
                        });
                    }
                }
            }

            return GetTodoAction(todoActions);
        }

        private Action UseAbility()
        {
            var todoActions = new List<Action>();
            abilitySelected = Brain.SelectAbilityToUse(this.gameboard, this.playerOwner);
            if (abilitySelected != null)
            {
                var abilityOwner = this.abilitySelected.Ability.AbilityOwner as LogicCardBase;
                // Playability is checked now, when the action is chosen; the queued action runs
                // later, possibly after a delay or after queued room builds.
                if (this.playerOwner.CanPlayAbility(this.gameboard, abilityOwner))
                {
                    if (abilityOwner is Room)
                    {
                        todoActions.Add(() =>
                        {
                            // Checked again at run time, because the board may have changed since
                            // the choice was made.
                            if (this.playerOwner.CanPlayAbility(this.gameboard, abilityOwner))
                            {
                                this.PlayRoomAbility(abilityOwner as Room);
                            }
                        });
                    }
                    else if (abilityOwner is Spell)
                    {
                        todoActions.Add(() =>
                        {
                            this.PlaySpell(abilityOwner as Spell);
                        });
                    }
                    else if (abilityOwner is Boss)
                    {
                        todoActions.Add(() =>
                        {
                            this.PlayBossLevelUpAbility(abilityOwner as Boss);
                        });
                    }
                    else if (abilityOwner is Item)
                    {
                        todoActions.Add(() =>
                        {
                            // The item is played only if this player still owns it when the action
                            // runs.
                            if (this.gameboard.GetOwnerPlayer(abilityOwner) == this.playerOwner)
                            {
                                this.PlayItem(abilityOwner as Item);
                            }
                        });
                    }

                    // SetSpellBattleReady is appended only when one of the four card kinds queued
                    // an action, so it runs right after that ability is played.
                    if (todoActions.Any())
                    {
                        todoActions.Add(() =>
                        {
                            this.SetSpellBattleReady();
                        });
                    }
                }
            }

            return GetTodoAction(todoActions);
        }

        private void InvokeCallback(Action action)
        {
            if (this.SimulateHumanDelays)
            {
                // A new Guid in the name gives each delay timer a distinct name, even when several
                // are pending for the same player.
                string timerName = string.Format("{0}_HumanDelay{1}", this.playerOwner.Alias, Guid.NewGuid());
                // NextDouble gives a value in [0, 1), so the interval falls in [1, 4) seconds; for
                // example 0.5 gives 2.5 seconds.
                TimeSpan interval = TimeSpan.FromSeconds((WaveServices.Random.NextDouble() * 3d) + 1);
                WaveServices.TimerFactory.CreateTimer(timerName, interval, () => action());
            }
            else
            {
                action();
            }
        }

        protected override void InternalChooseActiveItem(Action<Item> callback, IEnumerable<Item> items)
        {
            // Takes the first entry the item heuristic returns, logs it, and replies at once
            // without going through InvokeCallback.
            var itemSelected = AIHelper.Instance.ItemHeuristic(items, this.playerOwner, false).FirstOrDefault();

            LogService.Instance.LogInfo(LogCategory.GameLogic, string.Format("{0}: Selected item {1}", this.PlayerOwner, itemSelected.Item1));
            callback(itemSelected.Item1);
        }
    }
}
