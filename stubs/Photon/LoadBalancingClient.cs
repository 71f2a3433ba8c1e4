// Stand-in for the Photon realtime client (ExitGames.Client.Photon), written from the game's calls.
namespace ExitGames.Client.Photon.LoadBalancing
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using PhotonWire;

    // Talks to the server stand-in at env PHOTON_SERVER (default 127.0.0.1:5055), not at MasterServerAddress.
    // Callbacks (OnStatusChanged, OnOperationResponse, OnEvent) are delivered from inside Service(), in arrival order.
    // OpCreateRoom, OpJoinRoom and OpLeaveRoom wait for the server's answer, so they return the real outcome
    // and CurrentRoom is set when they return.
    public class LoadBalancingClient
    {
        private static readonly TimeSpan OperationTimeout = TimeSpan.FromSeconds(5);

        private readonly object serviceLock = new object();
        private volatile ClientState state;

        // Service() calls left before the joined actor is announced to the room (see Service).
        private int announceCountdown;

        public LoadBalancingPeer loadBalancingPeer;

        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public string MasterServerAddress { get; set; }
        public ClientState State { get { return this.state; } private set { this.state = value; } }
        public Room CurrentRoom { get; private set; }
        public Player LocalPlayer { get; private set; }

        // Replaced, never changed in place, so the game's thread can read it while Service() updates it.
        public Dictionary<string, RoomInfo> RoomInfoList { get; private set; }

        public bool IsConnected { get { return this.loadBalancingPeer.IsConnected; } }

        public string PlayerName
        {
            get { return this.LocalPlayer.Name; }
            set { this.LocalPlayer.Name = value; }
        }

        public LoadBalancingClient(ConnectionProtocol protocol)
        {
            // The protocol argument is ignored, because every connection here is the TCP stream
            // that LoadBalancingPeer opens.
            this.loadBalancingPeer = new LoadBalancingPeer();
            this.LocalPlayer = new Player(this, string.Empty, -1, true);
            this.RoomInfoList = new Dictionary<string, RoomInfo>();
            this.State = ClientState.Uninitialized;
        }

        public virtual bool Connect()
        {
            if (this.State != ClientState.Uninitialized && this.State != ClientState.Disconnected)
            {
                return false;
            }

            this.State = ClientState.ConnectingToMasterserver;
            string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            if (!this.loadBalancingPeer.Open(string.IsNullOrEmpty(address) ? "127.0.0.1:5055" : address))
            {
                this.State = ClientState.Disconnected;
                return false;
            }

            var operation = new WireMessage(WireMessage.Operation, Codes.OpAuthenticate);
            operation.Parameters[Codes.AppId] = this.AppId;
            operation.Parameters[Codes.AppVersion] = this.AppVersion;
            return this.loadBalancingPeer.Send(operation);
        }

        public void Disconnect()
        {
            if (this.State == ClientState.Uninitialized || this.State == ClientState.Disconnected)
            {
                return;
            }

            this.loadBalancingPeer.Close();
            // State becomes Disconnected at once, and the Disconnect status is only queued for
            // Service(); the real client stays in Disconnecting until that status arrives.
            this.SetDisconnected();
            this.loadBalancingPeer.Enqueue(this.loadBalancingPeer.Generation, null, StatusCode.Disconnect);
        }

        public void Service()
        {
            lock (this.serviceLock)
            {
                // The join on the server is completed (the actor announced to the room with its properties) one
                // Service() call after the one following OpCreateRoom/OpJoinRoom, so properties set right after
                // the join travel with it, as they do when a real client sends its join from Service().
                if (this.announceCountdown > 0 && --this.announceCountdown == 0 && this.State == ClientState.Joined)
                {
                    var operation = new WireMessage(WireMessage.Operation, Codes.OpJoin);
                    operation.Parameters[Codes.PlayerProperties] = this.LocalPlayer.AllProperties;
                    this.loadBalancingPeer.Send(operation);
                }

                LoadBalancingPeer.Incoming item;
                while (this.loadBalancingPeer.Queue.TryDequeue(out item))
                {
                    this.Dispatch(item);
                }
            }
        }

        public bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (this.State != ClientState.JoinedLobby && this.State != ClientState.ConnectedToMaster)
            {
                return false;
            }

            var properties = roomOptions.CustomRoomProperties == null ? new Hashtable() : new Hashtable(roomOptions.CustomRoomProperties);
            properties[Codes.MaxPlayers] = roomOptions.MaxPlayers;
            properties[Codes.IsOpen] = roomOptions.IsOpen;
            properties[Codes.IsVisible] = roomOptions.IsVisible;
            properties[Codes.PropsListedInLobby] = roomOptions.CustomRoomPropertiesForLobby ?? new string[0];

            var operation = new WireMessage(WireMessage.Operation, Codes.OpCreateGame);
            operation.Parameters[Codes.RoomName] = roomName;
            operation.Parameters[Codes.GameProperties] = properties;
            operation.Parameters[Codes.CheckUserOnJoin] = roomOptions.CheckUserOnJoin;
            operation.Parameters[Codes.PlayerProperties] = this.LocalPlayer.AllProperties;
            return this.Request(operation);
        }

        public bool OpJoinRoom(string roomName)
        {
            if (this.State != ClientState.JoinedLobby && this.State != ClientState.ConnectedToMaster)
            {
                return false;
            }

            var operation = new WireMessage(WireMessage.Operation, Codes.OpJoinGame);
            operation.Parameters[Codes.RoomName] = roomName;
            operation.Parameters[Codes.PlayerProperties] = this.LocalPlayer.AllProperties;
            return this.Request(operation);
        }

        public bool OpLeaveRoom()
        {
            if (this.State != ClientState.Joined)
            {
                return false;
            }

            return this.Request(new WireMessage(WireMessage.Operation, Codes.OpLeave));
        }

        /// <summary>
        /// Empty in this stub, while in the real client this base method handles connection
        /// statuses itself, such as sending the authentication after Connect; here Connect() and
        /// Dispatch() do that work.
        /// </summary>
        public virtual void OnStatusChanged(StatusCode statusCode)
        {
        }

        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            bool ok = operationResponse.ReturnCode == Codes.Ok;
            switch (operationResponse.OperationCode)
            {
                case Codes.OpAuthenticate:
                    if (ok)
                    {
                        // After a successful authentication this stub always joins the lobby,
                        // while the real client does so only when AutoJoinLobby is set.
                        this.State = ClientState.ConnectedToMaster;
                        this.loadBalancingPeer.Send(new WireMessage(WireMessage.Operation, Codes.OpJoinLobby));
                    }

                    break;
                case Codes.OpJoinLobby:
                    if (ok)
                    {
                        this.State = ClientState.JoinedLobby;
                    }

                    break;
                // The room is entered on this same connection, while the real client gets a game
                // server address from the master and reconnects there before it is Joined.
                case Codes.OpCreateGame:
                case Codes.OpJoinGame:
                    if (ok)
                    {
                        this.EnterRoom(operationResponse);
                    }

                    break;
                // This is applied whatever the return code and goes straight back to JoinedLobby,
                // while the real client leaves the game server and reconnects to the master first.
                case Codes.OpLeave:
                    this.announceCountdown = 0;
                    this.State = ClientState.JoinedLobby;
                    this.CurrentRoom = null;
                    this.LocalPlayer.ID = -1;
                    break;
            }
        }

        public virtual void OnEvent(EventData photonEvent)
        {
            var room = this.CurrentRoom;
            switch (photonEvent.Code)
            {
                case Codes.EvGameList:
                case Codes.EvGameListUpdate:
                    var list = photonEvent.Code == Codes.EvGameList ? new Dictionary<string, RoomInfo>() : new Dictionary<string, RoomInfo>(this.RoomInfoList);
                    foreach (DictionaryEntry entry in (Hashtable)photonEvent[Codes.GameList])
                    {
                        var properties = (Hashtable)entry.Value;
                        if (properties.ContainsKey(Codes.Removed))
                        {
                            list.Remove((string)entry.Key);
                        }
                        else
                        {
                            list[(string)entry.Key] = new RoomInfo((string)entry.Key, properties);
                        }
                    }

                    this.RoomInfoList = list;
                    break;
                case Codes.EvJoin:
                    if (room != null)
                    {
                        int actorNr = (int)photonEvent[Codes.ActorNr];
                        var players = new Dictionary<int, Player>(room.Players);
                        Player player;
                        if (!players.TryGetValue(actorNr, out player))
                        {
                            player = new Player(this, null, actorNr, false);
                            players[actorNr] = player;
                        }

                        if (!player.IsLocal)
                        {
                            player.ApplyProperties((Hashtable)photonEvent[Codes.PlayerProperties]);
                        }

                        room.Players = players;
                        room.MasterClientId = (int)photonEvent[Codes.MasterClientId];
                    }

                    break;
                case Codes.EvLeave:
                    if (room != null)
                    {
                        var players = new Dictionary<int, Player>(room.Players);
                        players.Remove((int)photonEvent[Codes.ActorNr]);
                        room.Players = players;
                        room.MasterClientId = (int)photonEvent[Codes.MasterClientId];
                    }

                    break;
                case Codes.EvPropertiesChanged:
                    if (room != null)
                    {
                        int target = (int)photonEvent[Codes.TargetActorNr];
                        var properties = (Hashtable)photonEvent[Codes.Properties];
                        Player player;
                        if (target == 0)
                        {
                            room.Apply(properties);
                        }
                        else if (room.Players.TryGetValue(target, out player))
                        {
                            player.ApplyProperties(properties);
                        }
                    }

                    break;
            }
        }

        // Sends a room operation and, once its answer is in, delivers everything queued up to it.
        private bool Request(WireMessage operation)
        {
            lock (this.serviceLock)
            {
                var response = this.loadBalancingPeer.SendAndWait(operation, OperationTimeout);
                if (response == null)
                {
                    return false;
                }

                LoadBalancingPeer.Incoming item;
                while (this.loadBalancingPeer.Queue.TryDequeue(out item))
                {
                    this.Dispatch(item);
                    if (item.Message == response)
                    {
                        break;
                    }
                }

                return response.ReturnCode == Codes.Ok;
            }
        }

        private void Dispatch(LoadBalancingPeer.Incoming item)
        {
            if (item.Status.HasValue)
            {
                // A lost connection ends the session here; a local Disconnect() has already done so.
                if (item.Status.Value != StatusCode.Connect && item.Generation == this.loadBalancingPeer.Generation && !this.loadBalancingPeer.IsConnected)
                {
                    this.SetDisconnected();
                }

                this.OnStatusChanged(item.Status.Value);
            }
            else if (item.Generation == this.loadBalancingPeer.Generation)
            {
                var message = item.Message;
                if (message.Kind == WireMessage.Response)
                {
                    this.OnOperationResponse(new OperationResponse(message.Code, message.ReturnCode, message.Parameters));
                }
                else
                {
                    this.OnEvent(new EventData(message.Code, message.Parameters));
                }
            }
        }

        private void EnterRoom(OperationResponse response)
        {
            var room = new Room(this, (string)response[Codes.RoomName], (Hashtable)response[Codes.GameProperties]);
            room.MasterClientId = (int)response[Codes.MasterClientId];
            this.LocalPlayer.ID = (int)response[Codes.ActorNr];

            var players = new Dictionary<int, Player>();
            players[this.LocalPlayer.ID] = this.LocalPlayer;
            foreach (DictionaryEntry entry in (Hashtable)response[Codes.PlayerProperties])
            {
                var player = new Player(this, null, (int)entry.Key, false);
                player.ApplyProperties((Hashtable)entry.Value);
                players[player.ID] = player;
            }

            room.Players = players;
            this.CurrentRoom = room;
            this.State = ClientState.Joined;
            this.announceCountdown = 2;
        }

        private void SetDisconnected()
        {
            this.announceCountdown = 0;
            this.State = ClientState.Disconnected;
            this.CurrentRoom = null;
            this.LocalPlayer.ID = -1;
            this.RoomInfoList = new Dictionary<string, RoomInfo>();
        }
    }
}
