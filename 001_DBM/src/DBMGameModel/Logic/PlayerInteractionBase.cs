/*
 * The answer requests ResolveTarget, DiscardCardsInHand, ChooseCardTypeToDraw and ChooseActiveItem
 * follow one pattern. Each raises pendingInternalActions and calls the abstract Internal method.
 * In its callback it lowers the counter, logs the answer, sends it when SendsOnline holds, and
 * then hands it to the caller. Player moves act on the Boss or the gameboard, log, and send. Card
 * plays are sent before they are logged and applied, so other devices get the play ahead of any
 * answer the ability later asks for.
 */
using DBMGameModel.Logic.Abilities;
using DBMGameModel.Logic.Abilities.Targets;
using DBMGameModel.Logic.OnlineModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBMGameModel.Logic
{
    /// <summary>
    /// How a player (human, computer or remote) answers the gameboard and plays its cards.
    /// The gameboard asks through the public methods; each kind of player answers in the Internal ones.
    /// Local players' moves are logged and, in online games, sent to the other players.
    /// </summary>
    public abstract class PlayerInteractionBase
    {
        protected GameBoard gameboard;
        protected Boss playerOwner;
        /// <summary>
        /// May be null in an offline game; every send is guarded by SendsOnline, and the sync-point
        /// check tests it directly.
        /// </summary>
        protected IOnlineFlowSender onlineFlowManager;
        /// <summary>
        /// Not assigned in this class, so false unless a derived class sets it; it gates every send
        /// through SendsOnline.
        /// </summary>
        protected bool sendOnlinePlayerActions;
        /// <summary>
        /// Not assigned in this class; when true and a manager exists, DoPlayerActions waits for
        /// the sync point to be unlocked.
        /// </summary>
        protected bool sendOnlineSynchronizationPoint;

        /// <summary>
        /// Raised before each Internal call and lowered in its callback, so it counts questions
        /// still open; if an implementation never calls back, the board keeps seeing this player as
        /// waiting.
        /// </summary>
        private int pendingInternalActions;

        public Boss PlayerOwner
        {
            get { return this.playerOwner; }
        }

        /// <summary>
        /// True while the gameboard waits for this player to answer.
        /// </summary>
        public bool WaitingInternalPlayerActions
        {
            get { return this.pendingInternalActions > 0; }
        }

        protected PlayerInteractionBase(GameBoard gameboard, Boss playerOwner, IOnlineFlowSender onlineFlowManager)
        {
            this.gameboard = gameboard;
            this.playerOwner = playerOwner;
            this.onlineFlowManager = onlineFlowManager;
        }

        /// <summary>
        /// Both the flag and a manager are needed; with no manager nothing is sent, whatever the
        /// flag says.
        /// </summary>
        private bool SendsOnline
        {
            get { return this.sendOnlinePlayerActions && this.onlineFlowManager != null; }
        }

        #region Gameboard requests

        /// <summary>
        /// Does nothing here; only an override reacts to abilities applied by fromPlayer.
        /// </summary>
        public virtual void AbilityApplyRequest(Boss fromPlayer, IEnumerable<AbilityUnit> abilityUnits)
        {
        }

        public void DoPlayerActions()
        {
            // While the sync point is locked the call returns without changing the counter or
            // asking the player, and nothing is remembered, so the actions start only on a later
            // call once it is unlocked.
            if (this.sendOnlineSynchronizationPoint && this.onlineFlowManager != null && !this.onlineFlowManager.IsSyncPointUnlocked(this.playerOwner))
            {
                return;
            }

            this.pendingInternalActions++;
            // The callback may pass null when there is nothing to run; otherwise the given action
            // runs after the counter drops, so the board no longer counts as waiting while it
            // runs.
            this.InternalDoPlayerActions(actions =>
            {
                this.pendingInternalActions--;
                if (actions != null)
                {
                    actions();
                }
            });
        }

        public void ResolveTarget(BaseTargetProvider target, Action<IEnumerable<ILogicCard>> callback, bool canBeCanceled)
        {
            // A target with a single choice is taken at once, the same on every device (nothing is asked nor sent)
            IEnumerable<ILogicCard> autoSelected;
            if (target.TryToAutoresolve(this.gameboard, out autoSelected))
            {
                callback(autoSelected);
                return;
            }

            // Reached only when autoresolving fails; from here the choice is logged and may be
            // sent, unlike the autoresolved case.
            this.pendingInternalActions++;
            this.InternalResolveTarget(target, selected =>
            {
                this.pendingInternalActions--;
                // The answer is logged and sent before callback runs, so these records come before
                // any moves the callback itself triggers.
                this.gameboard.Logger.ResolveTarget(this.playerOwner.CardNumber, target, selected);
                if (this.SendsOnline)
                {
                    this.onlineFlowManager.SendResolvedTarget(this.playerOwner, target, selected);
                }

                callback(selected);
            }, canBeCanceled);
        }

        public void DiscardCardsInHand(int amount, Action<IEnumerable<ILogicCard>> callback)
        {
            this.pendingInternalActions++;
            // The options are every card in the owner's hand; amount is handed unchanged to the
            // implementation.
            this.InternalDiscardCardsInHand(this.playerOwner.AllCardsInHand, amount, selected =>
            {
                this.pendingInternalActions--;
                // The log keeps only UniqueIDs, and Cast throws if a selected card is not a
                // LogicCardBase.
                this.gameboard.Logger.DiscardCardsInHand(this.playerOwner.CardNumber, selected.Cast<LogicCardBase>().Select(card => card.UniqueID).ToList());
                if (this.SendsOnline)
                {
                    this.onlineFlowManager.SendDiscardCards(this.playerOwner, selected);
                }

                callback(selected);
            });
        }

        public void ChooseCardTypeToDraw(Action<IEnumerable<CardTypes>> callback, int numberOfCards, bool canAvoid)
        {
            this.pendingInternalActions++;
            this.InternalChooseCardTypeToDraw(selection =>
            {
                this.pendingInternalActions--;
                // selection is enumerated here, again in the send, and again by the caller, so an
                // implementation should pass a collection that yields the same items each time.
                this.gameboard.Logger.ChooseCardTypeToDraw(this.playerOwner.CardNumber, selection.ToList());
                if (this.SendsOnline)
                {
                    this.onlineFlowManager.SendChooseDeckToDraw(this.playerOwner, selection);
                }

                callback(selection);
            }, numberOfCards, canAvoid);
        }

        public void ChooseActiveItem(Action<Item> callback, List<Item> items)
        {
            this.pendingInternalActions++;
            this.InternalChooseActiveItem(item =>
            {
                this.pendingInternalActions--;
                this.gameboard.Logger.ChooseActiveItem(this.playerOwner.CardNumber, item);
                if (this.SendsOnline)
                {
                    this.onlineFlowManager.SendChooseActiveItem(this.playerOwner, item);
                }

                callback(item);
            }, items);
        }

        /// <summary>
        /// Virtual; by default it asks the gameboard to kill this player's boss.
        /// </summary>
        public virtual void KillManually()
        {
            this.gameboard.KillManually(this.playerOwner);
        }

        #endregion

        #region Player moves

        /// <summary>
        /// The move is logged and sent whatever Boss.BuildRoom did, unlike UndoBuildRoom, which
        /// records only a successful undo.
        /// </summary>
        public void BuildRoom(Room room, DungeonSlot dungeonSlot)
        {
            this.playerOwner.BuildRoom(room, dungeonSlot);
            this.gameboard.Logger.BuildRoom(this.playerOwner, room, dungeonSlot);
            if (this.SendsOnline)
            {
                this.onlineFlowManager.SendBuildRoom(this.playerOwner, room, dungeonSlot);
            }
        }

        public void UndoBuildRoom(Room room)
        {
            // Only a true result from Boss.UndoBuildRoom is logged and sent, so a refused undo
            // leaves no record here or online.
            if (this.playerOwner.UndoBuildRoom(room))
            {
                this.gameboard.Logger.UndoBuildRoom(this.playerOwner, room);
                if (this.SendsOnline)
                {
                    this.onlineFlowManager.SendUndoBuildRoom(this.playerOwner, room);
                }
            }
        }

        public void PlayRoomAbility(Room room)
        {
            // Sent first, then logged, then applied. Any target answers the gameboard asks for
            // during PlayRoomAbility are therefore sent after this play.
            this.SendPlayCardAbility(room);
            this.gameboard.Logger.PlayRoomAbility(room.UniqueID, this.playerOwner.CardNumber);
            this.gameboard.PlayRoomAbility(room);
        }

        public void PlaySpell(Spell spell)
        {
            this.SendPlayCardAbility(spell);
            this.gameboard.Logger.PlaySpell(new PlayCardAbilityModel(this.playerOwner, spell.UniqueID), this.playerOwner.CardNumber);
            this.gameboard.PlaySpell(spell);
        }

        public void PlayItem(Item item)
        {
            this.SendPlayCardAbility(item);
            this.gameboard.Logger.PlayItem(new PlayCardAbilityModel(this.playerOwner, item.UniqueID), this.playerOwner.CardNumber);
            this.gameboard.PlayItem(item);
        }

        public void PlayBossLevelUpAbility(Boss boss)
        {
            this.SendPlayCardAbility(boss);
            this.gameboard.Logger.PlayBossLevelUpAbility(new PlayCardAbilityModel(this.playerOwner, boss.UniqueID), this.playerOwner.CardNumber);
            this.gameboard.PlayBossLevelUpAbility(boss);
        }

        public void SetSpellBattleReady()
        {
            // Ignored unless a spell battle is active and this player is among
            // PendingSpellBattlePlayers.
            if (this.gameboard.IsSpellBattleActive && this.gameboard.PendingSpellBattlePlayers.Contains(this.playerOwner))
            {
                // The hash sent is the one of the battle this player agrees to, before it may end.
                if (this.SendsOnline)
                {
                    this.onlineFlowManager.SendSpellBattleReady(this.playerOwner);
                }

                this.gameboard.Logger.SetSpellBattleReady(this.playerOwner);
                this.gameboard.SetSpellBattleReady(this.playerOwner);
            }
        }

        /// <summary>
        /// Linear search over every place a card can be held. That covers the bosses, each player's
        /// rooms and spells in hand, dungeon room stacks, entrance queue, souls, wounds, items and
        /// until-end-of-game spells. It also covers heroes in town and the active items of those
        /// that have one, items waiting to be attached, and the decks and discard piles.
        /// </summary>
        public LogicCardBase GetCardByUniqId(int uniqueID)
        {
            var board = this.gameboard;
            var cards = board.Players.Cast<LogicCardBase>()
                .Concat(board.Players.SelectMany(p => p.RoomsInHand.Cast<LogicCardBase>().Concat(p.SpellsInHand)
                    .Concat(p.Dungeon.SelectMany(slot => slot.RoomStack)).Concat(p.EntranceQueue)
                    .Concat(p.SoulsHeroes).Concat(p.WoundsHeroes).Concat(p.AllItems).Concat(p.UntilEndOfGameSpells)))
                .Concat(board.HeroesInTownQueue).Concat(board.HeroesInTownQueue.Where(h => h.HasItem).Select(h => h.ActiveItem))
                .Concat(board.PendingToAttachItems)
                .Concat(board.DeckRooms).Concat(board.DiscardPileRooms).Concat(board.DeckSpells).Concat(board.DiscardPileSpells)
                .Concat(board.DeckHeroes).Concat(board.DeckItems);
            // Null entries are skipped. If two places held the same id, the one earlier in the
            // Concat order wins; if none matches, the result is null.
            return cards.FirstOrDefault(card => card != null && card.UniqueID == uniqueID);
        }

        /// <summary>
        /// Shared by the four card plays so that every play is sent, when SendsOnline holds, before
        /// it is logged and applied.
        /// </summary>
        private void SendPlayCardAbility(ILogicCard card)
        {
            if (this.SendsOnline)
            {
                this.onlineFlowManager.SendPlayCardAbility(this.playerOwner, card);
            }
        }

        #endregion

        #region Player answers

        /// <summary>
        /// callback takes the actions to run once the counter drops, or null for none; calling it
        /// once per request keeps pendingInternalActions balanced.
        /// </summary>
        protected abstract void InternalDoPlayerActions(Action<Action> callback);

        /// <summary>
        /// The default of true is never used by ResolveTarget, which always passes its own
        /// canBeCanceled.
        /// </summary>
        protected abstract void InternalResolveTarget(BaseTargetProvider target, Action<IEnumerable<ILogicCard>> callback, bool canBeCanceled = true);

        protected abstract void InternalDiscardCardsInHand(List<ILogicCard> options, int amount, Action<IEnumerable<ILogicCard>> callback);

        protected abstract void InternalChooseCardTypeToDraw(Action<IEnumerable<CardTypes>> callback, int numberOfCards, bool canAvoid);

        protected abstract void InternalChooseActiveItem(Action<Item> callback, IEnumerable<Item> items);

        #endregion
    }
}
