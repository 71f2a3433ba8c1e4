/*
 * Answers a human player's game decisions. Normally it forwards them to the external resolvers. In
 * auto-play mode it chooses through RandomAI and random shuffles instead. Replies to other
 * players' abilities during a spell battle are delayed by random timers of one to four seconds.
 * Planned actions are gathered in lists and merged by GetTodoAction into one Action, or null when
 * there are none. Dispose sets a flag so that timers still pending do not run their callbacks.
 */
using DBM.AI;
using DBMGameModel;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;
using DBM.Services.Online;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework.Services;

namespace DBM.Services.PlayerInteraction
{
    public class HumanPlayerInteraction : PlayerInteractionBase, IDisposable
    {
        /// <summary>
        /// Created lazily the first time auto-play is turned on and kept after it is turned off.
        /// </summary>
        private RandomAI autoPlayBrain;
        private bool autoPlayMode;
        private bool isDisposed;
        public IExternalInteractionResolver ExternalInteractionResolver;
        public IExternalTargetResolver ExternalTargetResolver;

        public bool AutoPlayMode
        {
            get { return autoPlayMode; }
            set
            {
                autoPlayMode = value;
                if (autoPlayMode && autoPlayBrain == null)
                {
                    autoPlayBrain = new RandomAI();
                }

                // Sending online sync points is tied to auto-play: on when auto-play is on, off
                // when it is off.
                this.sendOnlineSynchronizationPoint = autoPlayMode;
            }
        }

        public HumanPlayerInteraction(GameBoard gameboard, Boss playerOwner, OnlineFlowManager onlineFlowManager = null) 
            : base(gameboard, playerOwner, onlineFlowManager)
        {
            // Player actions are sent online only when a flow manager is supplied.
            this.sendOnlinePlayerActions = onlineFlowManager != null;
        }

        public override void AbilityApplyRequest(Boss fromPlayer, IEnumerable<AbilityUnit> abilityUnits)
        {
            // Reacts only in auto-play, during a spell battle, and to another player's ability;
            // otherwise the request is ignored here.
            if (autoPlayMode && gameboard.IsSpellBattleActive && fromPlayer != this.playerOwner)
            {
                this.SimulateHumanCallback(
                    () =>
                    {
                        // After the delay, uses an ability if the AI finds one; otherwise it marks
                        // the player ready after a second delay.
                        var useAbility = this.UseAbility();
                        if (useAbility != null)
                            useAbility();
                        else
                            SimulateHumanCallback(() => this.SetSpellBattleReady());
                    });
            }
        }

        protected override void InternalResolveTarget(BaseTargetProvider target, Action<IEnumerable<ILogicCard>> callback, bool canBeCanceled = false)
        {
            if (AutoPlayMode)
            {
                IEnumerable<ILogicCard> affectedCards;
                {
                    if (target is SingleTargetProvider)
                    {
                        affectedCards =
                            (target as SingleTargetProvider).GetAvailableTargets(gameboard);
                    }
                    else
                    {
                        // A composed provider groups targets in a dictionary; shuffling it and
                        // taking the first entry picks one random group.
                        var validCardsDictionary = (target as ComposedTargetProvider).GetAvailableTargets(gameboard);
                        affectedCards = RandomProvider.Shuffle(validCardsDictionary, false).First().Value;
                    }

                    // Take never pads: with 5 valid cards and TargetsAmount 2, two random cards
                    // are chosen; with 1 valid card, only that card is returned.
                    affectedCards = RandomProvider.Shuffle(affectedCards, false).Take(target.TargetsAmount).ToList(); // CAREFUL: we have to shuffle the list in order to avoid being selected the cards in the same target order.
                }
                callback.Invoke(affectedCards);
            }
            else
            {
                var owner = target.Ability.AbilityOwner;
                
                this.ExternalTargetResolver.ResolveTarget(target, canBeCanceled, callback);
            }
        }

        protected override void InternalDiscardCardsInHand(List<ILogicCard> options, int amount, Action<IEnumerable<ILogicCard>> callback)
        {
            if (autoPlayMode)
            {
                // Returns fewer cards than amount when there are fewer options.
                var callbackResult = RandomProvider.Shuffle(options, false).Take(amount).ToList(); // the user's choice, not the game's shared sequence
                callback.Invoke(callbackResult);
            }
            else
            {
                this.ExternalInteractionResolver.ChooseCardsToDiscard(options, amount, callback);
            }
        }

        protected override void InternalChooseCardTypeToDraw(Action<IEnumerable<CardTypes>> callback, int numberOfCards, bool canAvoid)
        {
            if (autoPlayMode)
            {
                var callbackResult = new List<CardTypes>();
                for (int i = 0; i < numberOfCards; i++)
                {
                    // Each draw is independently a spell or an item with equal odds, so 3 draws
                    // can yield, for example, Spell, Spell, Item.
                    callbackResult.Add(WaveServices.Random.NextBool() ? CardTypes.Spell : CardTypes.Item);
                }

                callback.Invoke(callbackResult);
            }
            else
            {
                this.ExternalInteractionResolver.ChooseCardToDraw(callback, numberOfCards, canAvoid);
            }
        }

        protected override void InternalChooseActiveItem(Action<Item> callback, IEnumerable<Item> items)
        {
            // Item choice always goes to the external resolver, even in auto-play.
            this.ExternalInteractionResolver.ChooseActiveItem(items, callback);
        }

        protected override void InternalDoPlayerActions(Action<Action> callback)
        {
            List<Action> toDoActions = new List<Action>();

            // Auto-play plans turn actions only outside a spell battle; otherwise the callback
            // receives null.
            if (autoPlayMode && !gameboard.IsSpellBattleActive)
            {
                if (gameboard.IsPlayerBuildTurn(playerOwner))
                {
                    var buildRoom = this.BuildRoom();

                    if (buildRoom != null)
                    {
                        toDoActions.Add(buildRoom);
                    }
                }

                if (playerOwner == gameboard.ActivePlayer)
                {
                    // Abilities are planned only for the active player, either in BuildPhase_a or
                    // on an adventure interaction turn.
                    bool isPostOutsideBattlePhase = gameboard.CurrentGamePhase == GameBoard.GamePhases.BuildPhase_a;
                    bool isAdventureInteraction = gameboard.IsAdventureInteractionTurn(false);
                    if (isPostOutsideBattlePhase || isAdventureInteraction)
                    {
                        toDoActions.Add(() =>
                        {
                            var useAbility = this.UseAbility(); // chosen after the rooms above are built
                            if (useAbility != null)
                            {
                                useAbility();
                            }
                        });
                    }
                }
            }

            // The callback always runs synchronously, with null when nothing was planned.
            callback.Invoke(this.GetTodoAction(toDoActions));
        }

        public void Dispose()
        {
            isDisposed = true;
        }

        private void SimulateHumanCallback(Action callback)
        {
            // A fresh Guid keeps the timer name unique, so overlapping simulated replies do not
            // collide.
            string timerName = string.Format("{0}_HumanInteraction{1}", this.playerOwner.Alias, Guid.NewGuid());
            // NextDouble is in [0, 1), so the delay is uniform in [1, 4) seconds.
            TimeSpan span = TimeSpan.FromSeconds(WaveServices.Random.NextDouble() * 3 + 1);
            WaveServices.TimerFactory.CreateTimer(timerName, span, () =>
            {
                // Timers cannot be cancelled here, so the disposed flag stops late callbacks from
                // acting.
                if (!isDisposed)
                {
                    callback.Invoke();
                }
            }, false, null);
        }

        private Action BuildRoom()
        {
            List<Action> toDoActions = new List<Action>();
            //Realiza tantas construcciones como pueda mientras queden espacios libres en la mazmorra
            for (int buildedRooms = playerOwner.Dungeon.Count(slot => slot.PendingToBeBuilt); buildedRooms < playerOwner.MaxBuildRoomLimit; buildedRooms++)
            {
                // Room and position are chosen now, but the builds run only when the returned
                // action is invoked.
                var room = this.autoPlayBrain.SelectRoomToBuild(this.gameboard, playerOwner);
                if (room != null)
                {
                    var buildRoomPosition = this.autoPlayBrain.SelectPositionToBuild(this.gameboard, playerOwner, room);

                    if (buildRoomPosition != null)
                    {
                        toDoActions.Add(() => BuildRoom(room, buildRoomPosition));
                    }
                }
            }

            return GetTodoAction(toDoActions);
        }

        private Action GetTodoAction(List<Action> toDoActions)
        {
            // Actions run in the order they were added.
            Action callbackResult = toDoActions.Any() ? new Action(() =>
            {
                foreach (var action in toDoActions)
                {
                    action.Invoke();
                }
            }) : null;
            return callbackResult;
        }

        private Action UseAbility()
        {
            List<Action> toDoActions = new List<Action>();
            // Returns null when the AI selects nothing, or when the ability owner is not a room,
            // spell or item.
            var abilityToUseInformation = this.autoPlayBrain.SelectAbilityToUse(gameboard, playerOwner);

            if (abilityToUseInformation != null)
            {
                ILogicCard abilityOwner = abilityToUseInformation.Ability.AbilityOwner;
                if (abilityOwner is Room)
                {
                    toDoActions.Add(() => this.PlayRoomAbility(abilityOwner as Room));
                }
                else if (abilityOwner is Spell)
                {
                    toDoActions.Add(() => this.PlaySpell(abilityOwner as Spell));
                }
                else if (abilityOwner is Item)
                {
                    toDoActions.Add(() => this.PlayItem(abilityOwner as Item));
                }

                if (toDoActions.Any())
                {
                    // After the ability is played, readiness for the spell battle is signalled
                    // after a random delay, but only if an ability was actually queued.
                    toDoActions.Add(() => this.SimulateHumanCallback(() => this.SetSpellBattleReady()));
                }
            }

            return GetTodoAction(toDoActions);
        }
    }
}
