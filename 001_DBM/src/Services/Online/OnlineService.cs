/*
 * Wraps a Photon load-balancing client as a WaveEngine updatable service that finds, creates,
 * joins and closes game rooms and relays the game's own messages between players. Outgoing models
 * go to the client through typed Send methods. Incoming events wait in the client's queues until
 * Update dispatches them on the caller's frame: unordered events are drained at once, and ordered
 * ones are released per remote player in strict sequence. Codes defined in DBMEventCode are
 * deserialized from JSON and raised as typed .NET events, while other codes are Photon room events
 * that maintain the players-in-room snapshot and the sequence counters. Room matching relies on
 * two lobby-visible custom properties, the expansion list and a private flag, which
 * CreateRoomOptions writes and CheckCustomProperties checks. Initialize must run before the other
 * members, and Connect keeps Update retrying the connection until Disconnect is called.
 */
namespace DBM.Services.Online
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DBM.Factories;
    using DBM.Services.AppPurchase;
    using DBM.Services.Log;
    using DBMGameModel.Info;
    using DBMGameModel.Logic.OnlineModels;
    using DBMGameProject.Storage;
    using ExitGames.Client.Photon;
    using ExitGames.Client.Photon.Lite;
    using ExitGames.Client.Photon.LoadBalancing;
    using Newtonsoft.Json;
    using WaveEngine.Common;
    using WaveEngine.Components;
    using WaveEngine.Framework;
    using WaveEngine.Framework.Services;
    using EventData = ExitGames.Client.Photon.EventData;
    using Hashtable = System.Collections.Hashtable;
    using RoomInfo = ExitGames.Client.Photon.LoadBalancing.RoomInfo;

    public class OnlineService : UpdatableService
    {
        /// <summary>
        /// Created in Initialize and disposed in Terminate; most members dereference it without a
        /// null check, so they assume Initialize has run.
        /// </summary>
        private OnlineClient client;
        /// <summary>
        /// Countdown to the next reconnect attempt while maintainConnected is set and the state is
        /// Offline. It starts at four seconds, so the first retry comes about four seconds of game
        /// time after going offline, and it is reset to four seconds after each attempt.
        /// </summary>
        private TimeSpan lastConnectionAttemp = TimeSpan.FromSeconds(4);
        /// <summary>
        /// Set by Connect and cleared by Disconnect; Update retries connecting only while this is
        /// true.
        /// </summary>
        private bool maintainConnected;
        /// <summary>
        /// Snapshot of the room's players keyed by actor number. It is rebuilt on each Join event
        /// and trimmed on Leave, and RaiseInternalEvent looks senders up in it. It stays null until
        /// the first Join event arrives.
        /// </summary>
        private Dictionary<int, Player> playersInRoom;
        /// <summary>
        /// Maps each remote actor number to the next ordered-event sequence number expected from
        /// it, cycling through 0 to 99; the local player is never added.
        /// </summary>
        private Dictionary<int, int> playersSequenceIndex;

        public OnlinePlayerInfo CurrentPlayer { get; private set; }
        public OnlineRoomInfo CurrentRoom { get; private set; }
        /// <summary>
        /// Recomputed from the client state on every read, so two reads in one frame can differ if
        /// the client changes state between them.
        /// </summary>
        public ConnectionStates ConnectionState { get => this.GetConnectionState(); }
        /// <summary>
        /// Write-only; the value is dropped when no client exists yet.
        /// </summary>
        public bool IsSuspended { set { if (this.client != null) { this.client.IsSuspended = value; } } }

        #region OnlineEvents
        /// <summary>
        /// These three events forward to the client's own events, so subscribing or unsubscribing
        /// before Initialize has created the client would dereference null.
        /// </summary>
        public event EventHandler OnConnect
        {
            add { this.client.OnConnect += value; }
            remove { this.client.OnConnect -= value; }
        }

        public event EventHandler OnDisconnect
        {
            add { this.client.OnDisconnect += value; }
            remove { this.client.OnDisconnect -= value; }
        }

        public event EventHandler OnException
        {
            add { this.client.OnException += value; }
            remove { this.client.OnException -= value; }
        }

        /// <summary>
        /// Raised after a Join or Leave event has updated playersInRoom; it carries no data, so
        /// handlers re-read the room themselves, for example through GetPlayersInRoom.
        /// </summary>
        public event EventHandler OnRoomUpdate;
        public event EventHandler<OnlinePlayerInfo> OnPlayerLeave;
        /// <summary>
        /// Each game event below is raised from Update through RaiseInternalEvent with the
        /// deserialized payload, which is null when the event carried no content string.
        /// </summary>
        public event EventHandler<BeginCountDownModel> OnBeginCountDown;
        public event EventHandler<GameInitializationModel> OnGameInitialization;
        public event EventHandler<DiscardCardsModel> OnDiscardCards;
        public event EventHandler<ChooseItemModel> OnChooseItem;
        public event EventHandler<SpellBattleReadyModel> OnSetSpellBattleReady;
        public event EventHandler<BuildRoomModel> OnBuildRoom;
        public event EventHandler<ChooseDeckToDrawModel> OnChooseDeckToDraw;

        public event EventHandler<DebugTBModel> OnDebugDrawCard;
        public event EventHandler<DebugTBModel> OnDebugPutHeroInTown;
        public event EventHandler<PlayCardAbilityModel> OnPlayCardAbility;
        public event EventHandler<ResolvedTargetModel> OnResolvedTarget;
        public event EventHandler<SlowDownModel> OnSlowDown;
        public event EventHandler<SynchronizationPointModel> OnSynchronizationPoint;
        public event EventHandler<SynchronizationHashModel> OnSynchronizationHash;
        #endregion

        /// <summary>
        /// Creates the client and the room and player wrappers that share it; playersInRoom is not
        /// created here and is first assigned by a Join event.
        /// </summary>
        protected override void Initialize()
        {
            this.client = new OnlineClient();
            this.playersSequenceIndex = new Dictionary<int, int>();
            this.CurrentRoom = new OnlineRoomInfo(this.client);
            this.CurrentPlayer = new OnlinePlayerInfo(this.client);
        }

        protected override void Terminate()
        {
            this.client.Dispose();
        }

        /// <summary>
        /// Runs each frame: it drives reconnection first, then dispatches received events so that
        /// all handlers run on the thread calling Update.
        /// </summary>
        public override void Update(TimeSpan gameTime)
        {
            if (this.client != null)
            {
                // Reconnection only starts from Offline; Connecting, InLobby, Unknown and the
                // other states leave the countdown untouched.
                if (this.maintainConnected && this.ConnectionState == ConnectionStates.Offline)
                {
                    if (this.lastConnectionAttemp <= TimeSpan.Zero)
                    {
                        this.lastConnectionAttemp = TimeSpan.FromSeconds(4);
                        this.Connect();
                    }
                    else
                    {
                        this.lastConnectionAttemp -= gameTime;
                    }
                }

                // Unordered events are drained completely on each call; codes defined in
                // DBMEventCode go to HandleDBMEvents and all others go to HandlePhotonEvents.
                while (this.client.PendingUnorderedReceivedEvents.Count > 0)
                {
                    EventData eventData;
                    // A failed dequeue is skipped and the loop re-checks Count.
                    if (this.client.PendingUnorderedReceivedEvents.TryDequeue(out eventData))
                    {
                        if (Enum.IsDefined(typeof(DBMEventCode), eventData.Code))
                        {
                            this.HandleDBMEvents(eventData);
                        }
                        else
                        {
                            this.HandlePhotonEvents(eventData);
                        }
                    }
                }

                if (this.client.PendingOrderedReceivedEvents.Count > 0)
                {
                    // The keys are copied first so the loop can write new sequence values back
                    // into playersSequenceIndex without enumerating it at the same time.
                    var keys = new List<int>(this.playersSequenceIndex.Keys);
                    foreach (var playerID in keys)
                    {
                        var seq = this.playersSequenceIndex[playerID];
                        // Ordered events are stored under (actor number minus one) times 100 plus
                        // the sequence, so actor 3 expecting sequence 7 looks for key 207. Only
                        // the exact next event per player is taken, and at most one per player per
                        // Update, so a missing key holds back that player's later events.
                        var order = ((playerID - 1) * 100) + seq;
                        EventData eventData;
                        if (this.client.PendingOrderedReceivedEvents.TryRemove(order, out eventData))
                        {
                            // The sequence wraps after 99: once actor 3 has taken key 299, it next
                            // looks for key 200.
                            this.playersSequenceIndex[playerID] = (seq + 1) % 100; // maxvalue

                            if (Enum.IsDefined(typeof(DBMEventCode), eventData.Code))
                            {
                                this.HandleDBMEvents(eventData);
                            }
                            else
                            {
                                this.HandlePhotonEvents(eventData);
                            }
                        }
                    }
                }
            }
        }

        #region Public Methods
        /// <summary>
        /// Also arms the automatic reconnect in Update, so a dropped connection is retried until
        /// Disconnect is called.
        /// </summary>
        public void Connect()
        {
            this.maintainConnected = true;
            this.client.Connect();
        }

        /// <summary>
        /// Clears the reconnect flag before disconnecting so that Update does not immediately
        /// connect again.
        /// </summary>
        public void Disconnect()
        {
            this.maintainConnected = false;
            this.client.Disconnect();
        }

        /// <summary>
        /// Joins a public room with exactly joinedPlayers players whose expansions all appear in
        /// the single-entry list holding ToolsHeroKind (non-strict check). Returns FailToJoinPublic
        /// when no room has that count; otherwise it returns the result of the last join tried,
        /// stopping at the first success.
        /// </summary>
        public CreateJoinRoomResults JoinAnyExistingPublicRoom(int joinedPlayers)
        {
            var roomCreationResult = CreateJoinRoomResults.FailToJoinPublic;

            var options = this.CreateRoomOptions(new[] { GameDecks.ToolsHeroKind }, false, 4);
            foreach (var r in this.client.RoomInfoList)
            {
                if (r.Value.PlayerCount == joinedPlayers)
                {
                    roomCreationResult = this.JoinRoomByName(r.Value.Name, options, false);
                    if (roomCreationResult == CreateJoinRoomResults.Success)
                    {
                        break;
                    }
                }
            }

            return roomCreationResult;
        }

        /// <summary>
        /// Tries every listed room with a strict expansion match first. If none succeeds, or the
        /// list is empty, it creates a new public room with a random name, so the result is a
        /// creation result whenever no join succeeded.
        /// </summary>
        public CreateJoinRoomResults JoinPublicRoom(IEnumerable<GameDecks> expansions)
        {
            var roomCreationResult = CreateJoinRoomResults.FailToJoinPublic;

            var options = this.CreateRoomOptions(expansions.ToArray(), false, 4);
            if (this.client.RoomInfoList.Count > 0)
            {
                roomCreationResult = this.JoinRandomRoom(options);
            }

            if (roomCreationResult != CreateJoinRoomResults.Success)
            {
                roomCreationResult = this.CreateNewRoom(options);
            }

            return roomCreationResult;
        }

        /// <summary>
        /// The private room gets a random four-character name and up to four players; other players
        /// enter it with JoinPrivateRoom using that name.
        /// </summary>
        public CreateJoinRoomResults CreatePrivateRoom(IEnumerable<GameDecks> expansions)
        {
            var options = this.CreateRoomOptions(expansions.ToArray(), true);
            return this.CreateNewRoom(options);
        }

        /// <summary>
        /// Uses a fixed name per player count, so 3 gives TestRoomFor3 and test clients with the
        /// same count meet in one room. The first client creates it as private with that many
        /// maximum players, and the rest join it through JoinPrivateRoom.
        /// </summary>
        public CreateJoinRoomResults CreateOrJoinTestRoom(IEnumerable<GameDecks> expansions, int numberOfPlayers)
        {
            CreateJoinRoomResults roomCreationResult;

            string roomID = "TestRoomFor" + numberOfPlayers;
            if (client.RoomInfoList.ContainsKey(roomID))
            {
                roomCreationResult = this.JoinPrivateRoom(roomID);
            }
            else
            {
                var options = this.CreateRoomOptions(expansions.ToArray(), true, (byte)numberOfPlayers);
                roomCreationResult = this.CreateNewRoom(options, roomID);
            }

            return roomCreationResult;
        }

        // <int:RoomCount, IEnumberable:with some rooms>
        public Tuple<int, IEnumerable<RoomInfo>> CurrentOnlineRooms(IEnumerable<GameDecks> expansions)
        {
            // Returns null unless the client is connected.
            if (this.client.IsConnected)
            {
                var options = this.CreateRoomOptions(expansions.ToArray(), false, 4);

                // Item1 counts every room in the client's list, while Item2 holds only the public
                // rooms whose expansions match exactly. The Where filter is deferred, so it runs
                // against the list at the moment the caller enumerates it.
                return new Tuple<int, IEnumerable<RoomInfo>>(this.client.RoomInfoList.Count, this.client.RoomInfoList.Values.Where(r => this.CheckCustomProperties(r, options, true)));
            }

            return null;
        }

        /// <summary>
        /// The desired expansions are those available in the local market, checked non-strictly. A
        /// private room can therefore be joined only if every expansion it uses is one the local
        /// player has, and the room must itself be marked private.
        /// </summary>
        public CreateJoinRoomResults JoinPrivateRoom(string roomID)
        {
            var availableExpansions = WaveServices.GetService<AppPurchaseService>().LocalMarket.AvailableExpansions;
            var options = this.CreateRoomOptions(availableExpansions.ToArray(), true, 4);
            return this.JoinRoomByName(roomID, options, false);
        }

        /// <summary>
        /// Returns false without doing anything unless the client is Joined; otherwise it returns
        /// whatever OpLeaveRoom returns.
        /// </summary>
        public bool LeaveRoom()
        {
            bool opLeaveInvoked = false;
            if (this.client.State == ClientState.Joined)
            {
                opLeaveInvoked = this.client.OpLeaveRoom();
            }

            return opLeaveInvoked;
        }

        /// <summary>
        /// Marking the room closed makes CheckCustomProperties reject it for new joiners and turns
        /// ConnectionState from InRoom into InGame. Returns false when the client is not Joined.
        /// </summary>
        public bool CloseRoom()
        {
            bool setProperty = false;
            if (this.client.State == ClientState.Joined)
            {
                this.client.CurrentRoom.IsOpen = false;
                setProperty = true;
            }

            return setProperty;
        }

        /// <summary>
        /// Unlike the other send methods here, this passes false as SendInternalEvent's third
        /// argument.
        /// </summary>
        public void BeginCountDown(BeginCountDownModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.BeginCountDown, content, false);
        }

        /// <summary>
        /// Each Send method hands its model to the client under its own DBMEventCode; receivers
        /// dispatch on that code in HandleDBMEvents.
        /// </summary>
        public void SendGameInitialization(GameInitializationModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.GameInitialization, content);
        }

        public void SendDiscardCards(DiscardCardsModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.SetDiscardCards, content);
        }

        public void SendChooseActiveItem(ChooseItemModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.ChooseActiveItem, content);
        }

        public void SendBuildRoom(BuildRoomModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.BuildRoom, content);
        }

        public void SendSynchronizationPoint(SynchronizationPointModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.SynchronizationPoint, content);
        }

        public void SendSynchronizationHash(SynchronizationHashModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.SynchronizationHash, content);
        }

        public void SendSlowDownModel(SlowDownModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.SlowDown, content);
        }

        public void SendChooseDeckToDraw(ChooseDeckToDrawModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.ChooseDeckToDraw, content);
        }

        public void SendSpellBattleReady(SpellBattleReadyModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.SetSpellBattleReady, content);
        }

        public void SendResolvedTargetsModel(ResolvedTargetModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.ResolveTarget, content);
        }
        public void SendPlayCardAbility(PlayCardAbilityModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.PlayCardAbility, content);
        }

        public void SendDebugDrawCard(DebugTBModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.DebugDrawCard, content);
        }

        public void SendDebugPutHeroInTown(DebugTBModel content)
        {
            this.client.SendInternalEvent(DBMEventCode.DebugPutHeroInTown, content);
        }

        /// <summary>
        /// Returns a fresh list ordered by actor ID, or an empty list when the client has no
        /// current room; it reads the client's room rather than the playersInRoom snapshot.
        /// </summary>
        public List<OnlinePlayerInfo> GetPlayersInRoom()
        {
            var players = new List<OnlinePlayerInfo>();

            if (this.client.CurrentRoom != null)
            {
                players = this.client.CurrentRoom.Players
                    .OrderBy(i => i.Value.ID)
                    .Select(a => new OnlinePlayerInfo(a.Value))
                    .ToList();
            }

            return players;
        }
        #endregion
        #region "Private Methods"

        /// <summary>
        /// Handles a received Photon event, updating the players in the room.
        /// </summary>
        /// <param name="photonEvent">The received EventData.</param>
        private void HandlePhotonEvents(EventData photonEvent)
        {
            switch (photonEvent.Code)
            {
                case LiteEventCode.Join:
                    {
                        // The username comes from the custom USERNAME property that
                        // SavePlayerProperties publishes, and the id from the Photon player-name
                        // property, which is compared with CurrentPlayer.Id below.
                        var joinedInfo = photonEvent[ParameterCode.PlayerProperties] as Hashtable;

                        var username = joinedInfo[OnlineKeys.USERNAME];
                        var userId = (string)joinedInfo[ExitGames.Client.Photon.LoadBalancing.ActorProperties.PlayerName];

                        var room = this.client.CurrentRoom;
                        // A Join event with no current room is only logged; playersInRoom and the
                        // sequence tracking are left as they were.
                        if (room == null)
                        {
                            LogService.Instance.LogError(LogCategory.Multiplayer, $"Joined Recived But no room connected, user:{username}, code{userId}");
                            break;
                        }

                        // Copies the room's player table, so later Leave handling and sender
                        // lookups work on this snapshot.
                        this.playersInRoom = new Dictionary<int, Player>(room.Players);

                        LogService.Instance.LogInfo(LogCategory.Multiplayer, $"User:{username}[{userId}], Joined to Room:{room.Name}, Users:{room.PlayerCount}, Max:{room.MaxPlayers}");

                        // When the join is the local player's own, its outgoing order index
                        // restarts at 1, matching the value the receivers reset to below.
                        if (this.CurrentPlayer.Id == userId)
                        {
                            // is this my join?
                            this.client.NextEventOrderIndex = 1;
                        }

                        // Every Join, whoever joined, resets the expected sequence of each remote
                        // player to 1 and discards earlier progress; the local player is skipped.
                        this.playersSequenceIndex.Clear();
                        foreach (var player in this.playersInRoom)
                        {
                            if (!player.Value.IsLocal)
                            {
                                this.playersSequenceIndex[player.Key] = 1;
                            }
                        }

                        if (this.OnRoomUpdate != null)
                        {
                            this.OnRoomUpdate(this, EventArgs.Empty);
                        }
                    }
                    break;
                case LiteEventCode.Leave:
                    {
                        // Removes the actor from playersInRoom and reports it through
                        // OnPlayerLeave. The actor's playersSequenceIndex entry stays until the
                        // next Join rebuilds the table, and OnRoomUpdate is raised even for
                        // unknown actors.
                        int playerID = ((int)photonEvent[ParameterCode.ActorNr]);

                        if (this.playersInRoom.ContainsKey(playerID))
                        {
                            var player = this.playersInRoom[playerID];
                            this.playersInRoom.Remove(playerID);

                            LogService.Instance.LogInfo(LogCategory.Multiplayer, $"User:{player.Name}[{player.ID}], Leave Room:{this.CurrentRoom.Name}");
                            if (this.OnPlayerLeave != null)
                            {
                                this.OnPlayerLeave(this, new OnlinePlayerInfo(player));
                            }
                        }
                        else
                        {
                            LogService.Instance.LogWarning(LogCategory.Multiplayer, $"User:{playerID}, try Leave Room:{this.CurrentRoom.Name}, but its not in");
                        }

                        if (this.OnRoomUpdate != null)
                        {
                            this.OnRoomUpdate(this, EventArgs.Empty);
                        }
                    }
                    break;
                default:
                    {
                        LogService.Instance.LogInfo(LogCategory.Multiplayer, $"Photon Event Received:{photonEvent.Code}");
                    }

                    break;
            }
        }

        /// <summary>
        /// Dispatches by code to the matching typed event; codes without a case are ignored.
        /// </summary>
        private void HandleDBMEvents(EventData eventData)
        {
            switch ((DBMEventCode)eventData.Code)
            {
                case DBMEventCode.BeginCountDown:
                    this.RaiseInternalEvent<BeginCountDownModel>(this.OnBeginCountDown, eventData);
                    break;
                case DBMEventCode.GameInitialization:
                    this.RaiseInternalEvent<GameInitializationModel>(this.OnGameInitialization, eventData);
                    break;
                case DBMEventCode.SetDiscardCards:
                    this.RaiseInternalEvent<DiscardCardsModel>(this.OnDiscardCards, eventData);
                    break;
                case DBMEventCode.ChooseActiveItem:
                    this.RaiseInternalEvent<ChooseItemModel>(this.OnChooseItem, eventData);
                    break;
                case DBMEventCode.SetSpellBattleReady:
                    this.RaiseInternalEvent<SpellBattleReadyModel>(this.OnSetSpellBattleReady, eventData);
                    break;
                case DBMEventCode.BuildRoom:
                    this.RaiseInternalEvent<BuildRoomModel>(this.OnBuildRoom, eventData);
                    break;
                case DBMEventCode.SynchronizationPoint:
                    this.RaiseInternalEvent<SynchronizationPointModel>(this.OnSynchronizationPoint, eventData);
                    break;
                case DBMEventCode.SynchronizationHash:
                    this.RaiseInternalEvent<SynchronizationHashModel>(this.OnSynchronizationHash, eventData);
                    break;
                case DBMEventCode.SlowDown:
                    this.RaiseInternalEvent<SlowDownModel>(this.OnSlowDown, eventData);
                    break;
                case DBMEventCode.ChooseDeckToDraw:
                    this.RaiseInternalEvent<ChooseDeckToDrawModel>(this.OnChooseDeckToDraw, eventData);
                    break;
                case DBMEventCode.DebugDrawCard:
                    this.RaiseInternalEvent<DebugTBModel>(this.OnDebugDrawCard, eventData);
                    break;
                case DBMEventCode.DebugPutHeroInTown:
                    this.RaiseInternalEvent<DebugTBModel>(this.OnDebugPutHeroInTown, eventData);
                    break;
                case DBMEventCode.PlayCardAbility:
                    this.RaiseInternalEvent<PlayCardAbilityModel>(this.OnPlayCardAbility, eventData);
                    break;
                case DBMEventCode.ResolveTarget:
                    this.RaiseInternalEvent<ResolvedTargetModel>(this.OnResolvedTarget, eventData);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Deserialized the DBM event message from json and raise new .NET event with the message.
        /// </summary>
        /// <typeparam name="TMessage">The type of .NET event message</typeparam>
        /// <param name="handler">The .NET event to be raised.</param>
        /// <param name="photonEvent">The photon event informations.</param>
        private void RaiseInternalEvent<TMessage>(EventHandler<TMessage> handler, EventData photonEvent)
            where TMessage : MessageBaseModel
        {
            // With no subscriber, the event is dropped before any deserializing or logging.
            if (handler != null)
            {
                TMessage message = null;

                int actorNumber = (int)photonEvent[ParameterCode.ActorNr];
                var parameters = photonEvent[ParameterCode.Data] as Hashtable;
                var eventCode = (DBMEventCode)photonEvent.Code;

                // The payload is JSON stored under the Content key; a missing or non-string value
                // leaves message null, and the handler then receives null.
                var serializedMessage = parameters[(byte)DBMEventContentCode.Content] as string;
                if (serializedMessage != null)
                {
                    message = JsonConvert.DeserializeObject<TMessage>(serializedMessage);
                }

                // The sender is looked up in the playersInRoom snapshot; player stays null for an
                // unknown actor, and that null is what GetPlayerUsername receives.
                Player player = null;
                this.playersInRoom.TryGetValue(actorNumber, out player);

                string playerName = this.client.GetPlayerUsername(player);
                // The log shows the sender's EventOrderIndex, which ties the event to the
                // per-player sequence that Update checks.
                LogService.Instance.LogInfo(LogCategory.Multiplayer, $"Event Received: [{actorNumber}:{parameters[(byte)DBMEventContentCode.EventOrderIndex]}] {playerName} {eventCode} -> {message}");

                handler(this, message);
            }
        }

        /// <summary>
        /// Gets a string of random characters to be used as a new room name.
        /// </summary>
        private string GetNewRoomName(int size)
        {
            var roomName = string.Empty;
            var alreadyExist = false;
            var topTries = 10;
            // alreadyExist becomes true when the generated name is not yet in RoomInfoList, and
            // that ends the loop. If all ten names are found in the list, the last one is returned
            // anyway.
            for (int tries = 0; !alreadyExist && tries < topTries; tries++)
            {
                roomName = StringFactory.RndWord(size, false);
                alreadyExist = !this.client.RoomInfoList.ContainsKey(roomName);
            }

            return roomName;
        }

        /// <summary>
        /// Joins a random room.
        /// </summary>
        private CreateJoinRoomResults JoinRandomRoom(RoomOptions roomOptions, bool strict = true)
        {
            // NotFound is returned only when the list is empty; otherwise the result is that of
            // the last room tried, stopping at the first success.
            var joinResult = CreateJoinRoomResults.NotFound;
            foreach (var r in this.client.RoomInfoList)
            {
                joinResult = this.JoinRoomByName(r.Value.Name, roomOptions, strict);
                if (joinResult == CreateJoinRoomResults.Success)
                {
                    break;
                }
            }

            return joinResult;
        }

        /// <summary>
        /// Joins a room by room's name.
        /// </summary>
        /// <param name="roomName">The room's name to join.</param>
        private CreateJoinRoomResults JoinRoomByName(string roomName, RoomOptions desiredOptions, bool strict = true)
        {
            var roomCreationResult = CreateJoinRoomResults.Success;
            if (this.client.RoomInfoList.ContainsKey(roomName))
            {
                var roomInfo = this.client.RoomInfoList[roomName];
                // A full room, for example 4 of 4 players, is reported as RoomIsFull before its
                // expansions are checked.
                if (roomInfo.PlayerCount >= roomInfo.MaxPlayers)
                {
                    return CreateJoinRoomResults.RoomIsFull;
                }

                if (!this.CheckCustomProperties(roomInfo, desiredOptions, strict))
                {
                    return CreateJoinRoomResults.ExpansionsNotMatch;
                }

                // Success only means OpJoinRoom returned true; the local player's stats are then
                // published as custom properties.
                if (this.client.OpJoinRoom(roomInfo.Name))
                {
                    this.SavePlayerProperties();
                }
                else
                {
                    // ISPRIVATE is present here because CheckCustomProperties has already required
                    // it.
                    if ((bool)roomInfo.CustomProperties[OnlineKeys.ISPRIVATE])
                    {
                        roomCreationResult = CreateJoinRoomResults.FailToJoinPrivate;
                    }
                    else
                    {
                        roomCreationResult = CreateJoinRoomResults.FailToJoinPublic;
                    }
                }
            }
            else
            {
                // A name missing from the client's room list gives NotFound without sending any
                // request.
                return CreateJoinRoomResults.NotFound;
            }

            return roomCreationResult;
        }

        /// <summary>
        /// Creates a new room.
        /// </summary>
        private CreateJoinRoomResults CreateNewRoom(RoomOptions roomOptions, string roomID = null)
        {
            bool roomCreated = false;
            var roomCreationResult = CreateJoinRoomResults.Success;
            var topTries = 10;
            var newRoomId = roomID;
            // Makes up to ten OpCreateRoom attempts. Without roomID each attempt uses a new
            // four-character random name; with roomID the same name is tried every time.
            for (int tries = 0; !roomCreated && tries < topTries; tries++)
            {
                if (roomID == null)
                {
                    newRoomId = this.GetNewRoomName(4);
                }

                roomCreated = this.client.OpCreateRoom(newRoomId, roomOptions, TypedLobby.Default);
            }

            if (roomCreated)
            {
                this.SavePlayerProperties();
            }
            else
            {
                // After ten failed attempts the connection is restarted, and Connect re-arms the
                // automatic reconnect. The failure kind follows the private flag in the options,
                // which CreateRoomOptions always sets.
                this.Disconnect();
                this.Connect();

                if ((bool)roomOptions.CustomRoomProperties[OnlineKeys.ISPRIVATE])
                {
                    roomCreationResult = CreateJoinRoomResults.FailToCreatePrivate;
                }
                else
                {
                    roomCreationResult = CreateJoinRoomResults.FailToCreatePublic;
                }
            }

            return roomCreationResult;
        }

        /// <summary>
        /// Creates the room options.
        /// </summary>
        /// <returns>The room options.</returns>
        private RoomOptions CreateRoomOptions(GameDecks[] expansions, bool isPrivateRoom, byte maxPlayers = 4)
        {
            // Both keys are also listed in CustomRoomPropertiesForLobby, so they appear on lobby
            // room listings, where CheckCustomProperties reads them.
            var customPropertys = new Hashtable();
            customPropertys.Add(OnlineKeys.EXPANSIONS, expansions);
            customPropertys.Add(OnlineKeys.ISPRIVATE, isPrivateRoom);

            return new RoomOptions()
            {
                MaxPlayers = maxPlayers,
                IsOpen = true,
                IsVisible = true,
                CheckUserOnJoin = true,
                CustomRoomProperties = customPropertys,
                CustomRoomPropertiesForLobby = new[] { OnlineKeys.EXPANSIONS, OnlineKeys.ISPRIVATE },
            };
        }

        private void SavePlayerProperties()
        {
            // Reads the local stats from Catalog and publishes them on the local player; USERNAME
            // is the value the Join handler reads and logs.
            var player = Catalog.GetItem<GameStats>();

            var customPropertys = new Hashtable();
            customPropertys.Add(OnlineKeys.WINS, player.OnlineWins);
            customPropertys.Add(OnlineKeys.DEFEATS, player.OnlineDefeats);
            customPropertys.Add(OnlineKeys.AVATAR, player.Avatar);
            customPropertys.Add(OnlineKeys.ISBACKER, player.IsBacker);
            customPropertys.Add(OnlineKeys.USERNAME, player.UserName);
            this.client.LocalPlayer.SetCustomProperties(customPropertys);
        }

        /// <summary>
        /// Verify the desired room options that have given by the application.
        /// Checks if the selected room can be joined.
        /// </summary>
        private bool CheckCustomProperties(RoomInfo room, RoomOptions desiredOptions, bool strict)
        {
            // Closed, hidden or full rooms are rejected; full means PlayerCount equals MaxPlayers
            // exactly.
            if (!room.IsOpen || !room.IsVisible || room.MaxPlayers == room.PlayerCount)
            {
                return false;
            }

            // Both the private flag and the expansion list must exist on the room and in the
            // desired options; otherwise the room is rejected.
            if (!room.CustomProperties.ContainsKey(OnlineKeys.ISPRIVATE) || !desiredOptions.CustomRoomProperties.ContainsKey(OnlineKeys.ISPRIVATE))
            {
                return false;
            }

            if (!room.CustomProperties.ContainsKey(OnlineKeys.EXPANSIONS) || !desiredOptions.CustomRoomProperties.ContainsKey(OnlineKeys.EXPANSIONS))
            {
                return false;
            }

            var roomProperties = room.CustomProperties;
            var desiredProperties = desiredOptions.CustomRoomProperties;
            // The private flags must match, so public searches never return private rooms and
            // JoinPrivateRoom only joins private ones.
            if ((bool)roomProperties[OnlineKeys.ISPRIVATE] != (bool)desiredProperties[OnlineKeys.ISPRIVATE])
            {
                return false;
            }

            var roomExpansions = (GameDecks[])roomProperties[OnlineKeys.EXPANSIONS];
            var desiredExpansions = (GameDecks[])desiredProperties[OnlineKeys.EXPANSIONS];
            // In strict mode the lengths must match and every room expansion must be desired: room
            // {A,B} passes against {B,A} but fails against {A,B,C}. In non-strict mode every room
            // expansion only has to be desired, so room {A} passes against {A,B,C}, and a room
            // with no expansions always passes.
            if (strict && roomExpansions.Length == desiredExpansions.Length)
            {
                foreach (var expansion in roomExpansions)
                {
                    if (!desiredExpansions.Contains(expansion))
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (strict)
                {
                    return false;
                }
                else
                {
                    foreach (var expansion in roomExpansions)
                    {
                        if (!desiredExpansions.Contains(expansion))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A null client is reported as Offline, so the reconnect logic in Update sees the same
        /// value.
        /// </summary>
        private ConnectionStates GetConnectionState()
        {
            ConnectionStates state = ConnectionStates.Offline;

            if (this.client != null)
            {
                switch (this.client.State)
                {
                    case ClientState.Uninitialized:
                    // Disconnecting from the master server already counts as Offline, which lets
                    // the reconnect countdown in Update start running.
                    case ClientState.DisconnectingFromMasterserver:
                    case ClientState.Disconnected:
                        state = ConnectionStates.Offline;
                        break;
                    case ClientState.ConnectingToMasterserver:
                    case ClientState.ConnectingToGameserver:
                    case ClientState.ConnectedToNameServer:
                    case ClientState.Authenticating:
                        state = ConnectionStates.Connecting;
                        break;
                    case ClientState.ConnectedToMaster:
                    case ClientState.Authenticated:
                    case ClientState.JoinedLobby:
                    case ClientState.ConnectedToGameserver:
                    // Transitional states such as Joining, Leaving and disconnecting from the game
                    // or name server are reported as InLobby.
                    case ClientState.Joining:
                    case ClientState.Leaving:
                    case ClientState.DisconnectingFromGameserver:
                    case ClientState.DisconnectingFromNameServer:
                        state = ConnectionStates.InLobby;
                        break;
                    // Joined splits on the room's IsOpen flag: an open room means waiting in
                    // InRoom, and a room closed by CloseRoom means InGame.
                    case ClientState.Joined:
                        if (this.client.CurrentRoom.IsOpen)
                        {
                            state = ConnectionStates.InRoom;
                        }
                        else
                        {
                            state = ConnectionStates.InGame;
                        }
                        break;
                    // Queued and Disconnecting map to Unknown, so Update does not try to reconnect
                    // from them.
                    case ClientState.Queued:
                    case ClientState.Disconnecting:
                        state = ConnectionStates.Unknown;
                        break;
                    // Any other client state is treated as Offline, which lets Update's reconnect
                    // countdown run.
                    default:
                        state = ConnectionStates.Offline;
                        break;
                }
            }

            return state;
        }
        #endregion
    }
}
