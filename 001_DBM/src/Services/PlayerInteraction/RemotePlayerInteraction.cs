/*
 * Stands in for a boss played on another client: the game logic's requests for this boss's
 * decisions are answered from messages that arrive through OnlineService events. Each event
 * handler keeps only messages whose ByBoss matches this owner and queues them, while each request
 * queues its callback. After either side changes, a matching Clean or Resolve method pairs the
 * oldest pending request with the oldest received answer, so the two may arrive in either order.
 * Build and play-ability messages are replayed only when their NextStep equals the board's current
 * step, and spell-battle readiness is accepted only when the hashes match. Dispose must be called
 * to unhook the eight event handlers.
 */
using DBM.Services.Log;
using DBM.Services.Online;
using DBMGameModel.Logic;
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;
using DBMGameModel.Logic.OnlineModels;
using System;
using System.Collections.Generic;
using System.Linq;
using WaveEngine.Framework.Services;

namespace DBM.Services.PlayerInteraction
{
    public class RemotePlayerInteraction : PlayerInteractionBase, IDisposable
    {
        /// <summary>
        /// Pending lists hold callbacks the game logic is waiting on; received lists hold answers
        /// that came in before a matching request existed.
        /// </summary>
        private List<Action<IEnumerable<CardTypes>>> pendingChooseDeckToDraw;
        private List<Action<IEnumerable<ILogicCard>>> pendingDiscardMessages;
        private List<UnresolvedChooseItemData> pendingChooseActiveItemMessages;
        private List<UnresolvedTargetData> pendingToResolveTargets;
        private List<ChooseItemModel> receivedChooseItemModels;
        /// <summary>
        /// Keyed by AbilityOwnerID * 20 + TargetID, the same key ResolveCurrentTargets builds from
        /// a pending target.
        /// </summary>
        private Dictionary<int, ResolvedTargetModel> receivedResolvedTargetModels;
        private List<ChooseDeckToDrawModel> receivedChooseDeckToDrawModels;
        private List<DiscardCardsModel> receivedDiscardCardsModels;
        private List<BuildRoomModel> receivedBuildRoomModels;
        private List<PlayCardAbilityModel> receivedPlayCardAbilityModels;
        /// <summary>
        /// Holds only the latest readiness message; a newer one replaces it, and it is cleared once
        /// its hash matches.
        /// </summary>
        private SpellBattleReadyModel lastSpellBattleReadyModelReceived;

        private OnlineService onlineService;

        /// <summary>
        /// Incremented and decremented by slow-down messages; IsPlaying stays true while it is
        /// above zero.
        /// </summary>
        private int slowDownCounter;

        /// <summary>
        /// True while at least one target, deck-to-draw or discard request still lacks its remote
        /// answer; pending active-item choices are not counted.
        /// </summary>
        public bool IsAwaitingMessages
        {
            get
            {
                return pendingToResolveTargets.Count > 0 || pendingChooseDeckToDraw.Count > 0 || pendingDiscardMessages.Count > 0;
            }
        }

        public bool IsPlaying
        {
            get
            {
                bool result = playerOwner.IsAlive;
                if (result)
                {
                    // && binds tighter than ||, so this reads: awaiting messages, or (build turn
                    // and awaiting sync), or slow-down active.
                    result &= IsAwaitingMessages || gameboard.IsPlayerBuildTurn(playerOwner) && onlineFlowManager.IsAwaitingSyncMessage(playerOwner) || slowDownCounter > 0;
                }
                return result;
            }
        }

        public bool IsAwaitingSpellBattleReady
        {
            get
            {
                return gameboard.PendingSpellBattlePlayers.Contains(playerOwner);
            }
        }

        public RemotePlayerInteraction(GameBoard gameboard, Boss playerOwner, OnlineFlowManager onlineFlowManager) : base(gameboard, playerOwner, onlineFlowManager)
        {
            // Clears the base class's two flags for sending player actions and synchronization
            // points online; what they control lives in the base class.
            this.sendOnlinePlayerActions = false;
            this.sendOnlineSynchronizationPoint = false;

            this.pendingChooseDeckToDraw = new List<Action<IEnumerable<CardTypes>>>();
            this.pendingDiscardMessages = new List<Action<IEnumerable<ILogicCard>>>();

            this.pendingChooseActiveItemMessages = new List<UnresolvedChooseItemData>();

            this.pendingToResolveTargets = new List<UnresolvedTargetData>();

            this.receivedChooseItemModels = new List<ChooseItemModel>();
            this.receivedResolvedTargetModels = new Dictionary<int, ResolvedTargetModel>();
            this.receivedChooseDeckToDrawModels = new List<ChooseDeckToDrawModel>();
            this.receivedDiscardCardsModels = new List<DiscardCardsModel>();
            this.receivedBuildRoomModels = new List<BuildRoomModel>();
            this.receivedPlayCardAbilityModels = new List<PlayCardAbilityModel>();

            this.lastSpellBattleReadyModelReceived = null;

            // Subscribes to every message type this class handles; Dispose removes the same eight
            // handlers.
            this.onlineService = WaveServices.GetService<OnlineService>();
            this.onlineService.OnDiscardCards += OnlineService_OnDiscardCards;
            this.onlineService.OnBuildRoom += OnlineService_OnBuildRoom;
            this.onlineService.OnSetSpellBattleReady += OnlineService_OnSetSpellBattleReady;
            this.onlineService.OnChooseDeckToDraw += OnlineService_OnChooseDeckToDraw;
            this.onlineService.OnPlayCardAbility += OnlineService_OnPlayCardAbility;
            this.onlineService.OnResolvedTarget += OnlineService_OnResolvedTarget;
            this.onlineService.OnSlowDown += OnlineService_OnSlowDown;
            this.onlineService.OnChooseItem += OnlineService_OnChooseItem;
        }

        /// <summary>
        /// Without this, the shared OnlineService keeps a reference to this instance and keeps
        /// feeding it messages.
        /// </summary>
        public void Dispose()
        {
            this.onlineService.OnDiscardCards -= OnlineService_OnDiscardCards;
            this.onlineService.OnBuildRoom -= OnlineService_OnBuildRoom;
            this.onlineService.OnSetSpellBattleReady -= OnlineService_OnSetSpellBattleReady;
            this.onlineService.OnChooseDeckToDraw -= OnlineService_OnChooseDeckToDraw;
            this.onlineService.OnPlayCardAbility -= OnlineService_OnPlayCardAbility;
            this.onlineService.OnResolvedTarget -= OnlineService_OnResolvedTarget;
            this.onlineService.OnSlowDown -= OnlineService_OnSlowDown;
            this.onlineService.OnChooseItem -= OnlineService_OnChooseItem;
        }

        private void OnlineService_OnDiscardCards(object sender, DiscardCardsModel message)
        {
            // Every handler applies this filter, because the service raises events for all bosses
            // and one instance exists per remote boss.
            if (this.playerOwner.UniqueID == message.ByBoss)
            {
                this.receivedDiscardCardsModels.Add(message);
                this.CleanDiscardCards();
            }
        }

        /// <summary>
        /// A discard may arrive before this gameboard asks for it (the other client went ahead): it waits for the request.
        /// </summary>
        private void CleanDiscardCards()
        {
            // Pairs in FIFO order: the oldest discard request gets the oldest received discard.
            if (this.pendingDiscardMessages.Any() && this.receivedDiscardCardsModels.Any())
            {
                var message = this.receivedDiscardCardsModels.First();
                this.receivedDiscardCardsModels.RemoveAt(0);
                var pendingCallback = this.pendingDiscardMessages.First();
                this.pendingDiscardMessages.RemoveAt(0);

                // Candidates are the rooms and spells in the owner's hand; Single throws if an ID
                // matches no card or more than one.
                var availableCards = this.playerOwner.RoomsInHand.Cast<LogicCardBase>().Union(this.playerOwner.SpellsInHand);
                var discardedCards = new List<LogicCardBase>();
                foreach (var uniqueID in message.DiscardedCardsIDs)
                {
                    var selectedCard = availableCards.Single(card => card.UniqueID == uniqueID);
                    discardedCards.Add(selectedCard);
                }

                // The callback receives the cards named by the message; the requested amount and
                // options passed to InternalDiscardCardsInHand are not checked here.
                pendingCallback.Invoke(discardedCards);
            }
        }

        public void OnlineService_OnChooseItem(object sender, ChooseItemModel message)
        {
            if (this.playerOwner.UniqueID == message.ByBoss)
            {
                this.receivedChooseItemModels.Add(message);
                this.CleanChooseActiveItem();
            }
        }

        private void OnlineService_OnBuildRoom(object sender, BuildRoomModel message)
        {
            if (this.playerOwner.UniqueID == message.ByBoss)
            {
                this.receivedBuildRoomModels.Add(message);
                // Queued first, then retried at once; it runs now only if its NextStep equals the
                // current step.
                this.ProcessReceivedBuildMessages();
            }
        }

        private void OnlineService_OnPlayCardAbility(object sender, PlayCardAbilityModel message)
        {
            if (this.playerOwner.UniqueID == message.ByBoss)
            {
                this.receivedPlayCardAbilityModels.Add(message);
                this.ProcessReceivedPlayAbilityMessages();
            }
        }

        private void OnlineService_OnSetSpellBattleReady(object sender, SpellBattleReadyModel message)
        {
            if (this.playerOwner.UniqueID == message.ByBoss)
            {
                LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("SpellBattleReady received from {0}. Hash: {1}", this.playerOwner, message.SpellBattleHash));
                this.lastSpellBattleReadyModelReceived = message;
                // The check succeeds only if the board already lists this boss as pending;
                // otherwise the message waits for AbilityApplyRequest to retry it.
                this.CheckSpellBattleReady();
            }
        }

        private void OnlineService_OnChooseDeckToDraw(object sender, ChooseDeckToDrawModel message)
        {
            if (this.playerOwner.UniqueID == message.ByBoss)
            {
                this.receivedChooseDeckToDrawModels.Add(message);
                this.CleanChooseDeckToDraw();
            }
        }

        private void OnlineService_OnResolvedTarget(object sender, ResolvedTargetModel message)
        {
            if (this.playerOwner.UniqueID == message.ByBoss)
            {
                var abilityOwnerID = message.AbilityOwnerID;
                var targetID = message.TargetID;
                // Example: ability owner 3 and target 7 give 3 * 20 + 7 = 67. Dictionary.Add
                // throws if a message with the same key is still unconsumed.
                var hash = abilityOwnerID * 20 + targetID;

                this.receivedResolvedTargetModels.Add(hash, message);
                this.ResolveCurrentTargets();
            }
        }

        private void OnlineService_OnSlowDown(object sender, SlowDownModel message)
        {
            if (this.playerOwner.UniqueID == message.ByBoss)
            {
                // Each active message adds one and each inactive one subtracts one, so nested
                // slow-downs balance out.
                this.slowDownCounter += message.IsSlowDownActive ? 1 : -1;
            }
        }

        /// <summary>
        /// Matches every pending target against the received answers by key, in any order, unlike
        /// the FIFO pairing used by other requests.
        /// </summary>
        private void ResolveCurrentTargets()
        {
            // Iterates a copy because matched entries are removed and the list may be replaced by
            // RemovePendingTargetsByAbilityOwner during the loop.
            foreach (var unresolvedTarget in this.pendingToResolveTargets.ToList())
            {
                var targetId = unresolvedTarget.AbilityOwner.UniqueID * 20 + unresolvedTarget.Target.UniqueID;
                ResolvedTargetModel resolvedTarget;
                if (this.receivedResolvedTargetModels.TryGetValue(targetId, out resolvedTarget))
                {
                    this.receivedResolvedTargetModels.Remove(targetId);
                    this.pendingToResolveTargets.Remove(unresolvedTarget);

                    List<LogicCardBase> result = null;
                    // An empty or null selection ends the whole ability: the owner's other pending
                    // targets and their received answers are dropped, and this callback gets an
                    // empty list.
                    if (resolvedTarget.SelectedCards == null || resolvedTarget.SelectedCards.Count() == 0)
                    {
                        result = new List<LogicCardBase>();
                        this.RemovePendingTargetsByAbilityOwner(unresolvedTarget.AbilityOwner);
                    }
                    else
                    {
                        result = this.ResolveTargetWithReceived(resolvedTarget, unresolvedTarget);
                    }

                    unresolvedTarget.Callback(result);
                }
            }
        }

        /// <summary>
        /// Maps the received IDs to this client's own options, dropping unknown IDs, then checks
        /// the count against the target's bounds.
        /// </summary>
        private List<LogicCardBase> ResolveTargetWithReceived(ResolvedTargetModel resolvedTarget, UnresolvedTargetData pendingTarget)
        {
            var resolvedCards = new List<LogicCardBase>();

            var availableCards = pendingTarget.AvailableOptions;
            foreach (var uniqueID in resolvedTarget.SelectedCards)
            {
                var selectedCard = availableCards.FirstOrDefault(card => card.UniqueID == uniqueID);
                if (selectedCard != null)
                {
                    resolvedCards.Add(selectedCard);
                }
            }

            var min = pendingTarget.Target.MinTargetsAmount;
            var max = pendingTarget.Target.TargetsAmount;

            // Example: min 1, max 2, three IDs with one unknown gives 2 cards, which is in range.
            // The list is returned even when out of range, after the error is raised.
            if (resolvedCards.Count < min || resolvedCards.Count > max)
            {
                LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("Target {0} [{1}] from {2} can not be resolved by {3}. {4} is not in range [{5},{6}]", pendingTarget.Target.GetType().Name, resolvedTarget.TargetID, pendingTarget.AbilityOwner, this.playerOwner, resolvedCards.Count, min, max));
                this.onlineFlowManager.RaiseOnErrorOccurred();
            }
            else
            {
                // In range but some IDs were dropped: this is only logged as info, and the partial
                // list is still used.
                if (resolvedTarget.SelectedCards.Length != resolvedCards.Count)
                {
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Target {0} [{1}] from {2} can not be resolved by {3}", pendingTarget.Target.GetType().Name, resolvedTarget.TargetID, pendingTarget.AbilityOwner, this.playerOwner));
                }
                else
                {
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Target {0} [{1}] from {2} resolved by {3}", pendingTarget.Target.GetType().Name, resolvedTarget.TargetID, pendingTarget.AbilityOwner, this.playerOwner));
                }
            }

            return resolvedCards;
        }

        private void RemovePendingTargetsByAbilityOwner(LogicCardBase abilityOwner)
        {
            // Both collections are rebuilt rather than edited, which is why ResolveCurrentTargets
            // loops over a copy.
            this.pendingToResolveTargets = this.pendingToResolveTargets.Where(target => target.AbilityOwner != abilityOwner).ToList();
            this.receivedResolvedTargetModels = this.receivedResolvedTargetModels.Where(pair => pair.Value.AbilityOwnerID != abilityOwner.UniqueID).ToDictionary(pair => pair.Key, pair => pair.Value);
            LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Removing pending Targets by AbilityOwner {0}. Player: {1}", abilityOwner, this.playerOwner));
        }

        /// <summary>
        /// Acts only for a dead owner: every waiting callback gets a default answer so the game
        /// logic is not left blocked, then the queues are emptied.
        /// </summary>
        private void CleanPendingMessages()
        {
            if (!this.playerOwner.IsAlive)
            {
                this.SetSpellBattleReady();
                foreach (var callback in this.pendingChooseDeckToDraw)
                {
                    callback(new List<CardTypes>());
                }

                foreach (var callback in this.pendingDiscardMessages)
                {
                    callback(Enumerable.Empty<ILogicCard>());
                }

                foreach (var pendingTarget in this.pendingToResolveTargets)
                {
                    // Targets get null here, not an empty list as in ResolveCurrentTargets.
                    pendingTarget.Callback(null);
                }

                foreach (var pendingItem in this.pendingChooseActiveItemMessages)
                {
                    // The first available item is picked; First throws if the list is empty.
                    pendingItem.Callback(pendingItem.AvailableItems.First());
                }

                this.pendingChooseDeckToDraw.Clear();
                this.pendingDiscardMessages.Clear();
                this.pendingChooseActiveItemMessages.Clear();
                this.pendingToResolveTargets.Clear();
                this.receivedChooseDeckToDrawModels.Clear();
                this.receivedDiscardCardsModels.Clear();
                this.receivedBuildRoomModels.Clear();
                this.receivedResolvedTargetModels.Clear();
                this.receivedChooseItemModels.Clear();
            }
        }

        /// <summary>
        /// Runs queued build messages whose step equals the current step and keeps those for later
        /// steps; one from an earlier step is logged and raised as an error without being removed.
        /// </summary>
        private void ProcessReceivedBuildMessages()
        {
            for (int i = 0; i < this.receivedBuildRoomModels.Count; i++)
            {
                var message = this.receivedBuildRoomModels[i];
                if (message.NextStep < this.gameboard.CurrentNextStep)
                {
                    LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("Build message from Room {0} on nextStep {1} was not processed. Current Next Step: {2}", message.RoomID, message.NextStep, this.gameboard.CurrentNextStep));
                    onlineFlowManager.RaiseOnErrorOccurred();
                }
                else if (message.NextStep == this.gameboard.CurrentNextStep)
                {
                    this.RunBuildRoomMessage(message);
                    this.receivedBuildRoomModels.RemoveAt(i);
                    // Steps back after RemoveAt so the element shifted into index i is not
                    // skipped.
                    i--;
                }
            }
        }

        private void RunBuildRoomMessage(BuildRoomModel message)
        {
            // A non-negative slot index builds the hand room into that dungeon slot; a negative
            // one undoes the built room with that ID found on top of a slot.
            if (message.SlotIndex >= 0)
            {
                var roomInHand = this.playerOwner.RoomsInHand.First(room => room.UniqueID == message.RoomID);
                var slot = this.playerOwner.Dungeon[message.SlotIndex];
                this.BuildRoom(roomInHand, slot);
            }
            else
            {
                var roomToUndo = this.playerOwner.Dungeon.Select(slot => slot.TopRoom).First(room => room != null && room.UniqueID == message.RoomID);
                this.UndoBuildRoom(roomToUndo);
            }
        }

        /// <summary>
        /// Same step gating and index handling as ProcessReceivedBuildMessages, for card abilities.
        /// </summary>
        private void ProcessReceivedPlayAbilityMessages()
        {
            for (int i = 0; i < this.receivedPlayCardAbilityModels.Count; i++)
            {
                var message = this.receivedPlayCardAbilityModels[i];
                if (message.NextStep < this.gameboard.CurrentNextStep)
                {
                    LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("Play Ability message from Card {0} on nextStep {1} was not processed. Current Next Step: {2}", message.PlayedCardID, message.NextStep, this.gameboard.CurrentNextStep));
                    onlineFlowManager.RaiseOnErrorOccurred();
                }
                else if (message.NextStep == this.gameboard.CurrentNextStep)
                {
                    this.RunPlayAbilityMessage(message);
                    this.receivedPlayCardAbilityModels.RemoveAt(i);
                    i--;
                }
            }
        }

        private void RunPlayAbilityMessage(PlayCardAbilityModel message)
        {
            LogicCardBase card = this.GetCardByUniqId(message.PlayedCardID);
            // The card's runtime type chooses the action; for a boss the owner's level-up ability
            // is played rather than the found card.
            if (card is Boss)
            {
                LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Plays the boss ability {0}", playerOwner));
                this.PlayBossLevelUpAbility(this.playerOwner);
            }
            else if (card is Room)
            {
                var room = card as Room;
                LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("{0} plays the room ability {1}", this.playerOwner, room.CardNumber));
                this.PlayRoomAbility(room);
            }
            else if (card is Spell)
            {
                var spell = card as Spell;
                LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("{0} plays the spell {1}", this.playerOwner, spell.CardNumber));
                this.PlaySpell(spell);
            }
            else if (card is Item)
            {
                var item = card as Item;
                LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("{0} plays the item {1}", this.playerOwner, item.CardNumber));
                this.PlayItem(item);
            }
            else
            {
                // An ID resolving to none of the four types is only logged; the message is still
                // removed by the caller.
                LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("PlayCardAbility command can not be done by {0}. Conflict on card uniqueID: [{1}]", this.playerOwner, message.PlayedCardID));
            }
        }

        /// <summary>
        /// FirstOrDefault yields null on an empty list, so nothing happens until both a request and
        /// an answer exist.
        /// </summary>
        private void CleanChooseDeckToDraw()
        {
            var callback = this.pendingChooseDeckToDraw.FirstOrDefault();
            var message = this.receivedChooseDeckToDrawModels.FirstOrDefault();

            if (callback != null && message != null)
            {
                this.pendingChooseDeckToDraw.RemoveAt(0);
                this.receivedChooseDeckToDrawModels.RemoveAt(0);

                callback(message.CardTypes);
            }
        }

        private void CleanChooseActiveItem()
        {
            var callback = this.pendingChooseActiveItemMessages.FirstOrDefault();
            var receivedItem = this.receivedChooseItemModels.FirstOrDefault();

            if (callback != null && receivedItem != null)
            {
                this.pendingChooseActiveItemMessages.RemoveAt(0);
                this.receivedChooseItemModels.RemoveAt(0);

                // The received item ID must be among the items offered with the request, or First
                // throws.
                var selectedItem = callback.AvailableItems.First(i => i.UniqueID == receivedItem.ItemID);
                callback.Callback(selectedItem);
            }
        }

        /// <summary>
        /// Accepts readiness only when both clients report the same spell-battle hash; on a
        /// mismatch the message is kept so a later check after local changes can succeed.
        /// </summary>
        private void CheckSpellBattleReady()
        {
            if (this.lastSpellBattleReadyModelReceived != null && this.IsAwaitingSpellBattleReady)
            {
                var localHash = this.gameboard.GetSpellBattleHash();
                var receivedHash = lastSpellBattleReadyModelReceived.SpellBattleHash;
                if (localHash == receivedHash)
                {
                    this.SetSpellBattleReady();
                    this.lastSpellBattleReadyModelReceived = null;
                }
                else
                {
                    LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("SpellBattleReady not valid. Local hash: {0} \t Remote hash: {1}", localHash, receivedHash));
                }
            }
        }

        /// <summary>
        /// Ability applications change the board, so a stored readiness message whose hash did not
        /// match is checked again here.
        /// </summary>
        public override void AbilityApplyRequest(Boss fromPlayer, IEnumerable<AbilityUnit> abilityUnits)
        {
            if (this.IsAwaitingSpellBattleReady)
            {
                this.CheckSpellBattleReady();
            }
        }

        /// <summary>
        /// Stores the target with its options computed on this board; the remote choice is later
        /// mapped onto these options.
        /// </summary>
        protected override void InternalResolveTarget(BaseTargetProvider target, Action<IEnumerable<ILogicCard>> callback, bool canBeCanceled = true)
        {
            IEnumerable<ILogicCard> availableCards = null;
            if (target is SingleTargetProvider)
            {
                availableCards = (target as SingleTargetProvider).GetAvailableTargets(this.gameboard);
            }
            else
            {
                availableCards = (target as ComposedTargetProvider).GetAvailableTargets(this.gameboard).SelectMany(pair => pair.Value);
            }

            // With no options, nothing is stored and the callback is never invoked.
            if (availableCards != null)
            {
                var unresolvedTarget = new UnresolvedTargetData()
                {
                    Target = target,
                    AbilityOwner = target.Ability.AbilityOwner as LogicCardBase,
                    AvailableOptions = availableCards.Cast<LogicCardBase>().ToList(),
                    Callback = callback
                };

                LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("{0} UnresolveTargetData stored -> {1}", this.playerOwner, unresolvedTarget));

                this.pendingToResolveTargets.Add(unresolvedTarget);

                // A dead owner answers the new request at once; otherwise an answer that already
                // arrived may resolve it immediately.
                this.CleanPendingMessages();
                this.ResolveCurrentTargets();
            }
        }

        /// <summary>
        /// Options and amount are not used; the cards come from the remote message.
        /// </summary>
        protected override void InternalDiscardCardsInHand(List<ILogicCard> options, int amount, Action<IEnumerable<ILogicCard>> callback)
        {
            this.pendingDiscardMessages.Add(callback);
            this.CleanPendingMessages();
            this.CleanDiscardCards();
        }

        protected override void InternalChooseActiveItem(Action<Item> callback, IEnumerable<Item> items)
        {
            var pendingItemData = new UnresolvedChooseItemData()
            {
                AvailableItems = items.ToList(),
                Callback = callback
            };

            this.pendingChooseActiveItemMessages.Add(pendingItemData);

            // Unlike the other requests, this does not call CleanPendingMessages, so a dead
            // owner's item choice waits for a message.
            this.CleanChooseActiveItem();
        }

        /// <summary>
        /// The card count and the avoid flag are not used; the remote message supplies the card
        /// types.
        /// </summary>
        protected override void InternalChooseCardTypeToDraw(Action<IEnumerable<CardTypes>> drawCard, int numberOfCards, bool canAvoid)
        {
            this.pendingChooseDeckToDraw.Add(drawCard);
            this.CleanPendingMessages();
            this.CleanChooseDeckToDraw();
        }

        /// <summary>
        /// Hands the caller an action that replays queued build and ability messages for the
        /// current step; the caller decides when it runs.
        /// </summary>
        protected override void InternalDoPlayerActions(Action<Action> callback)
        {
            callback(() =>
            {
                this.ProcessReceivedBuildMessages();
                this.ProcessReceivedPlayAbilityMessages();
            });
        }

        /// <summary>
        /// CleanPendingMessages acts only for a dead owner, so it runs after the base call.
        /// </summary>
        public override void KillManually()
        {
            base.KillManually();
            this.CleanPendingMessages();
        }
    }
}
