/*
 * Links the local game board with the online layer during a match. Outgoing player actions are
 * packed into message models and handed to OnlineService. Debug and player-leave notifications
 * from OnlineService are applied to the board and raised again as this class's own events.
 * CreateWaitNextStepTask builds the task chain that holds each game step until pending remote and
 * human input has settled and the ClientSynchronizer agrees; it then advances the board and opens
 * a new synchronization point when the coming phase needs one. Dispose removes every subscription
 * made in the constructor and disposes the synchronizer.
 */
namespace DBM.Services.Online
{
    using DBMGameModel.Logic;
    using DBMGameModel.Logic.Abilities;
    using DBMGameModel.Logic.Abilities.Targets;
    using DBMGameModel.Logic.OnlineModels;
    using DBM.Services.Log;
    using DBM.Services.PlayerInteraction;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WaveEngine.Extensions;
    using WaveEngine.Extensions.ITasks;
    using WaveEngine.Framework.Services;

    public class OnlineFlowManager : IDisposable, IOnlineFlowSender
    {
        private GameBoard gameboard;
        private GameInitializationModel initializationModel;
        private OnlineService onlineService;
        /// <summary>
        /// Created and owned here; its errors are passed on through OnErrorOccurred, and it is
        /// disposed together with this manager.
        /// </summary>
        private ClientSynchronizer clientSynchronizer;

        public event EventHandler OnErrorOccurred;
        public event EventHandler<Boss> OnPlayerDebugDrawCards;
        public event EventHandler<Boss> OnPlayerLeaveGame;

        #region Construction
        public OnlineFlowManager(GameBoard gameboard, GameInitializationModel initializationModel)
        {
            this.gameboard = gameboard;
            this.initializationModel = initializationModel;

            this.clientSynchronizer = new ClientSynchronizer(this.gameboard);
            this.clientSynchronizer.OnErrorOccurred += ClientSynchronizer_OnErrorOccurred;
            
            // A shared service taken from WaveServices; Dispose detaches exactly these three
            // handlers.
            this.onlineService = WaveServices.GetService<OnlineService>();
            this.onlineService.OnPlayerLeave += OnlineService_OnPlayerLeave;
            this.onlineService.OnDebugDrawCard += OnlineService_OnDebugDrawCard;
            this.onlineService.OnDebugPutHeroInTown += OnlineService_OnDebugPutHeroInTown;
        }

        public void Dispose()
        {
            this.clientSynchronizer.OnErrorOccurred -= ClientSynchronizer_OnErrorOccurred;

            this.onlineService.OnPlayerLeave -= OnlineService_OnPlayerLeave;
            this.onlineService.OnDebugDrawCard -= OnlineService_OnDebugDrawCard;
            this.onlineService.OnDebugPutHeroInTown -= OnlineService_OnDebugPutHeroInTown;

            this.clientSynchronizer.Dispose();
        }
        #endregion

        #region Properties
        /// <summary>
        /// True for the whole of a spell battle, whatever the remote players are doing; otherwise
        /// true while any RemotePlayerInteraction is still awaiting messages. A wait on this
        /// condition therefore cannot finish while a spell battle is active.
        /// </summary>
        private bool IsAwaitingRemoteMessages
        {
            get
            {
                return (!this.gameboard.IsSpellBattleActive && this.gameboard.GetPlayerInteractions<RemotePlayerInteraction>().Any(interact => interact.IsAwaitingMessages)) ||
                    this.gameboard.IsSpellBattleActive;
            }
        }

        /// <summary>
        /// True while any human interaction still has local actions pending.
        /// </summary>
        private bool IsAwaitingHumanMessages
        {
            get
            {
                return this.gameboard.GetPlayerInteractions<HumanPlayerInteraction>().Any(interact => interact.WaitingInternalPlayerActions);
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Returns one chained task that runs in this order: wait until no remote or human input is
        /// pending; send localPlayer's synchronization point if the synchronizer still expects one;
        /// wait until the synchronizer stops awaiting that point; wait again for pending input to
        /// clear; call NextStep; wait until remote messages settle; start a new synchronization
        /// point if the coming phase calls for one. The calls are nested inside-out, so the
        /// innermost CreateWaitConditionTask runs first.
        /// </summary>
        public ITask CreateWaitNextStepTask(BaseScene scene, Boss localPlayer)
        {
            return TaskFactory.ContinueWith(
                // 1. Ensure local/remote player has acted in its turn
                TaskFactory.AndWaitConditionActively(
                    TaskFactory.ContinueWith(
                        // 2. Ensure all players are in the same stage
                        TaskFactory.AndWaitConditionActively(
                            TaskFactory.AndWaitConditionActively(
                                TaskFactory.ContinueWith(
                                    TaskFactory.CreateWaitConditionTask(scene, () => { return !IsAwaitingRemoteMessages && !IsAwaitingHumanMessages; }),
                                    () => 
                                    {
                                        // 3. Send synchronization to the server
                                        if (IsAwaitingSyncMessage(localPlayer))
                                        {
                                            this.clientSynchronizer.SendSynchronizationPoint(localPlayer);
                                        }
                                    }),
                                () => { return !clientSynchronizer.IsAwaintingSychronizationPoint; }),
                            () => { return !IsAwaitingRemoteMessages && !IsAwaitingHumanMessages; }),
                        () =>
                        {
                            // 4. Change gameboard step
                            gameboard.NextStep();
                            LogService.Instance.LogInfo(LogCategory.Multiplayer, "Next step performed. Current phase: {0}. Hash: {1}", gameboard.CurrentGamePhase, gameboard.GetHashString());
                        }),
                    () => { return !IsAwaitingRemoteMessages; }),
                () =>
                {
                    // 5. If necesary start synchronization point on the server
                    if (IsSynchronizationPointPhase())
                    {
                        this.clientSynchronizer.StartSynchronizationPoint();
                    }
                });
        }

        
        public bool IsSyncPointUnlocked(Boss localPlayer)
        {
            return this.clientSynchronizer.IsSyncPointUnlocked(localPlayer);
        }

        public void RaiseOnErrorOccurred()
        {
            if (this.OnErrorOccurred != null)
            {
                this.OnErrorOccurred(this, EventArgs.Empty);
            }
        }

        public void RaiseOnPlayerDebugDrawCards(Boss remotePlayer)
        {
            if (this.OnPlayerDebugDrawCards != null)
            {
                this.OnPlayerDebugDrawCards(this, remotePlayer);
            }
        }

        private void RaiseOnPlayerLeaveGame(Boss bossPlayer)
        {
            if (OnPlayerLeaveGame != null)
            {
                OnPlayerLeaveGame(this, bossPlayer);
            }
        }
        #endregion

        #region Private methods
        private void ClientSynchronizer_OnErrorOccurred(object sender, EventArgs e)
        {
            this.RaiseOnErrorOccurred();
        }

        private void OnlineService_OnPlayerLeave(object sender, OnlinePlayerInfo playerInfo)
        {
            // SelectedPlayers pairs an online player Id with a boss card number. The leaving
            // player's Id gives the card number, and the card number gives the boss. First throws
            // if either lookup finds nothing, so a leave for an unknown Id comes out of this
            // handler as an exception.
            string bossCardNumber = this.initializationModel.SelectedPlayers.First(player => { return player.Key == playerInfo.Id; }).Value;
            Boss bossPlayer = gameboard.Players.First(boss => boss.CardNumber == bossCardNumber);

            // The steps below run in order: the view drops the boss, then its interaction is
            // killed, then it is removed from synchronization using both the boss and its online
            // Id.
            LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("Player {0} was disconnected!", bossPlayer));

            //update view by removing the boss off scene
            RaiseOnPlayerLeaveGame(bossPlayer);

            //Force kill of interactions
            bossPlayer.PlayerInteraction.KillManually();

            // Remove the player from synchronization
            clientSynchronizer.RemovePlayerFromSynchronization(bossPlayer, playerInfo.Id);
        }

        private void OnlineService_OnDebugDrawCard(object sender, DebugTBModel message)
        {
            // Replays a remote debug draw on the local board, matching the boss by UniqueID and
            // the card by CardNumber. Listeners are told before the result is checked, so they
            // hear of the draw even when DrawToHand fails; the failure is then raised as an error
            // as well.
            Boss remotePlayer = gameboard.Players.First(boss => boss.UniqueID == message.ByBoss);

            bool resultOperation = gameboard.DrawToHand(remotePlayer, message.CardNumber, false); // disable automatic hash check
            this.RaiseOnPlayerDebugDrawCards(remotePlayer);
            if (resultOperation == false)
            {
                LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("DrawRoomOrSpellToHand returns null!"));
                this.RaiseOnErrorOccurred();
            }
        }

        private void OnlineService_OnDebugPutHeroInTown(object sender, DebugTBModel message)
        {
            // Unlike the draw handler, this one does not look up the sending boss; it uses only
            // the card number.
            bool result = gameboard.DrawToTown(message.CardNumber, false); // disable automatic hash check
            if (result == false)
            {
                LogService.Instance.LogError(LogCategory.Multiplayer, string.Format("PutHeroInTown returns null!"));
                this.RaiseOnErrorOccurred();
            }
        }

        /// <summary>
        /// A synchronization point is needed when the next phase is the bait phase, when any player
        /// is in a build turn, or when IsAdventureInteractionTurn(true) holds. It is evaluated only
        /// after NextStep has already moved the board.
        /// </summary>
        private bool IsSynchronizationPointPhase()
        {
            bool isBaitPhase = this.gameboard.NextGamePhase == GameBoard.GamePhases.BaitPhase;

            bool isBossBuildPhase = this.gameboard.Players.Any(p => this.gameboard.IsPlayerBuildTurn(p));
            bool isAdventureInteractionPhase = this.gameboard.IsAdventureInteractionTurn(true);

            return isBaitPhase || isBossBuildPhase || isAdventureInteractionPhase;
        }

        public bool IsAwaitingSyncMessage(Boss player)
        {
            return this.clientSynchronizer.IsAwaitingSyncMessage(player);
        }

        /// <summary>
        /// Each Send method names the acting boss by UniqueID. Cards, items and targets are also
        /// sent by UniqueID, except in the two debug messages, which carry CardNumber.
        /// </summary>
        public void SendSlowDownModel(Boss byBoss, bool isSlowDownActive)
        {
            SlowDownModel message = new SlowDownModel
            {
                ByBoss = byBoss.UniqueID,
                IsSlowDownActive = isSlowDownActive
            };

            this.onlineService.SendSlowDownModel(message);
        }

        public void SendDiscardCards(Boss byBoss, IEnumerable<ILogicCard> selected)
        {
            // Every selected card must be a LogicCardBase, or Cast throws InvalidCastException
            // while the array is being built.
            int[] selectedCardsIDs = selected.Cast<LogicCardBase>().Select(card => card.UniqueID).ToArray();
            DiscardCardsModel message = new DiscardCardsModel
            {
                ByBoss = byBoss.UniqueID,
                DiscardedCardsIDs = selectedCardsIDs
            };

            this.onlineService.SendDiscardCards(message);
        }

        public void SendChooseDeckToDraw(Boss byBoss, IEnumerable<CardTypes> cardTypes)
        {
            ChooseDeckToDrawModel message = new ChooseDeckToDrawModel
            {
                ByBoss = byBoss.UniqueID,
                CardTypes = cardTypes.ToArray()
            };

            this.onlineService.SendChooseDeckToDraw(message);
        }

        /// <summary>
        /// Sends the slot itself together with the board's CurrentNextStep. SendUndoBuildRoom sends
        /// the same model type through the same call, and the two differ only in the slot, which is
        /// null for an undo.
        /// </summary>
        public void SendBuildRoom(Boss byBoss, Room roomToBeBuilt, DungeonSlot dungeonSlot)
        {
            int dungeonCellPosition = byBoss.Dungeon.IndexOf(dungeonSlot);
            BuildRoomModel message = new BuildRoomModel(byBoss, roomToBeBuilt, dungeonSlot, gameboard.CurrentNextStep);
            this.onlineService.SendBuildRoom(message);
        }

        public void SendChooseActiveItem(Boss boss, Item result)
        {
            ChooseItemModel message = new ChooseItemModel
            {
                ByBoss = boss.UniqueID,
                ItemID = result.UniqueID
            };
            this.onlineService.SendChooseActiveItem(message);
        }

        public void SendUndoBuildRoom(Boss byBoss, Room roomToUndoBuild)
        {
            BuildRoomModel message = new BuildRoomModel(byBoss, roomToUndoBuild, null, gameboard.CurrentNextStep);
            this.onlineService.SendBuildRoom(message);
        }

        public void SendPlayCardAbility(Boss byBoss, ILogicCard abilityCard)
        {
            // abilityCard is expected to be a LogicCardBase, because reading its UniqueID depends
            // on this cast succeeding.
            var roomOrSpellCard = abilityCard as LogicCardBase;
            PlayCardAbilityModel message = new PlayCardAbilityModel
            {
                ByBoss = byBoss.UniqueID,
                PlayedCardID = roomOrSpellCard.UniqueID,
                NextStep = gameboard.CurrentNextStep,
            };

            this.onlineService.SendPlayCardAbility(message);
        }

        public void SendDebugDrawCard(Boss byBoss, ILogicCard desiredCard)
        {
            DebugTBModel message = new DebugTBModel
            {
                ByBoss = byBoss.UniqueID,
                CardNumber = desiredCard.CardNumber
            };
            this.onlineService.SendDebugDrawCard(message);
        }

        public void SendDebugPutHeroInTown(Boss byBoss, ILogicCard desiredHero)
        {
            DebugTBModel message = new DebugTBModel
            {
                ByBoss = byBoss.UniqueID,
                CardNumber = desiredHero.CardNumber
            };
            this.onlineService.SendDebugPutHeroInTown(message);
        }

        public void SendSpellBattleReady(Boss byBoss)
        {
            // Sends the local board's GetSpellBattleHash along with the ready signal.
            SpellBattleReadyModel message = new SpellBattleReadyModel
            {
                ByBoss = byBoss.UniqueID,
                SpellBattleHash = gameboard.GetSpellBattleHash()
            };

            this.onlineService.SendSpellBattleReady(message);
        }

        public void SendResolvedTarget(Boss byBoss, BaseTargetProvider target, IEnumerable<ILogicCard> selected)
        {
            // A null selection stays null in SelectedCards, while an empty selection becomes an
            // empty array.
            int[] selectedCardsIDs = null;
            if (selected != null)
            {
                selectedCardsIDs = selected.Cast<LogicCardBase>().Select(card => card.UniqueID).ToArray();
            }

            // The ability owner must be a LogicCardBase for its UniqueID to be read; the target is
            // identified by its own UniqueID.
            var abilityOwner = target.Ability.AbilityOwner as LogicCardBase;
            ResolvedTargetModel message = new ResolvedTargetModel
            {
                ByBoss = byBoss.UniqueID,                
                AbilityOwnerID = abilityOwner.UniqueID,
                TargetID = target.UniqueID,
                SelectedCards = selectedCardsIDs
            };

            LogService.Instance.LogInfo(LogCategory.Multiplayer, string.Format("Send Resolved target {0} [{1}] from {2} by {3}", target.GetType().Name, message.TargetID, abilityOwner, byBoss));

            this.onlineService.SendResolvedTargetsModel(message);
        }

        #endregion
    }
}
