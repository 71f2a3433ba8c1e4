// Stand-in for the Photon game server, written from the game's calls.
// One loopback TCP listener does the master and game server work the client stand-in (stubs/Photon) asks for:
// lobby room list, create and join rooms (actor numbers from 1, the lowest actor is master client), join and leave
// events with the players' properties, room and player properties, and events relayed in send order to the others.
// Rooms are kept apart by AppId and AppVersion. Wire format: stubs/Photon/Wire.cs.
namespace Servers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using PhotonWire;

    public class PhotonServer
    {
        private class Peer
        {
            public NetworkStream Stream;
            public string App;
            public bool InLobby;
            public GameRoom Room;
            public int ActorNr;
            public bool Announced;
            public Hashtable Properties = new Hashtable();
        }

        private class GameRoom
        {
            public string App;
            public string Name;
            public bool CheckUserOnJoin;
            public Hashtable Properties; // well-known under byte keys, custom under string keys
            public SortedDictionary<int, Peer> Actors = new SortedDictionary<int, Peer>();
            public int LastActorNr;

            public bool IsOpen { get { return (bool)this.Properties[Codes.IsOpen]; } }
            public int MaxPlayers { get { return (byte)this.Properties[Codes.MaxPlayers]; } }
            public int MasterClientId { get { return this.Actors.Count == 0 ? 0 : this.Actors.Keys.First(); } }
        }

        private readonly object gate = new object();
        private readonly List<Peer> peers = new List<Peer>();
        private readonly Dictionary<string, GameRoom> rooms = new Dictionary<string, GameRoom>();
        private TcpListener listener;

        // Listens on loopback at the port of env PHOTON_SERVER (default 127.0.0.1:5055).
        public static PhotonServer Start()
        {
            string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            if (string.IsNullOrEmpty(address))
            {
                address = "127.0.0.1:5055";
            }

            var server = new PhotonServer();
            // Only the port is taken from the address and the host part is ignored. The listener
            // always binds loopback, so clients on other machines can't reach it.
            server.listener = new TcpListener(IPAddress.Loopback, int.Parse(address.Substring(address.LastIndexOf(':') + 1)));
            server.listener.Start();
            var thread = new Thread(server.AcceptLoop);
            thread.IsBackground = true;
            thread.Start();
            Console.WriteLine("Photon server stand-in listening on " + server.listener.LocalEndpoint);
            return server;
        }

        private void AcceptLoop()
        {
            while (true)
            {
                var client = this.listener.AcceptTcpClient();
                client.NoDelay = true;
                var peer = new Peer { Stream = client.GetStream() };
                lock (this.gate)
                {
                    this.peers.Add(peer);
                }

                var thread = new Thread(() => this.PeerLoop(client, peer));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void PeerLoop(TcpClient client, Peer peer)
        {
            try
            {
                WireMessage operation;
                while ((operation = Wire.Read(peer.Stream)) != null)
                {
                    lock (this.gate)
                    {
                        this.Handle(peer, operation);
                    }
                }
            }
            catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
            {
            }

            lock (this.gate)
            {
                this.LeaveRoom(peer);
                this.peers.Remove(peer);
            }

            client.Dispose();
        }

        private void Handle(Peer peer, WireMessage operation)
        {
            var parameters = operation.Parameters;
            var response = new WireMessage(WireMessage.Response, operation.Code);
            switch (operation.Code)
            {
                case Codes.OpAuthenticate:
                    // The AppId is never checked, unlike on the real Photon Cloud, which rejects
                    // unknown ids. The id and the version only form the key that keeps rooms and
                    // lobby lists apart.
                    peer.App = parameters[Codes.AppId] + "/" + parameters[Codes.AppVersion];
                    break;
                case Codes.OpJoinLobby:
                    this.Send(peer, response);
                    this.EnterLobby(peer);
                    return;
                case Codes.OpCreateGame:
                case Codes.OpJoinGame:
                    response.ReturnCode = this.EnterRoom(peer, operation);
                    if (response.ReturnCode == Codes.Ok)
                    {
                        var room = peer.Room;
                        var others = new Hashtable();
                        foreach (var actor in room.Actors.Values.Where(a => a != peer && a.Announced))
                        {
                            others[actor.ActorNr] = new Hashtable(actor.Properties);
                        }

                        response.Parameters[Codes.RoomName] = room.Name;
                        response.Parameters[Codes.ActorNr] = peer.ActorNr;
                        response.Parameters[Codes.GameProperties] = new Hashtable(room.Properties);
                        response.Parameters[Codes.PlayerProperties] = others;
                        response.Parameters[Codes.MasterClientId] = room.MasterClientId;
                        this.Send(peer, response);
                        this.UpdateLobby(room, false);
                        return;
                    }

                    break;
                // The real server sends the join event itself once a create or join succeeds. Here
                // an actor stays unannounced until it sends this extra operation, and until then
                // the others get no join, no change of its own properties and no leave for it.
                case Codes.OpJoin:
                    // The joined actor is shown to the room (itself included) with its properties.
                    if (peer.Room != null && !peer.Announced)
                    {
                        Merge(peer.Properties, (Hashtable)parameters[Codes.PlayerProperties]);
                        peer.Announced = true;
                        var join = new WireMessage(WireMessage.Event, Codes.EvJoin);
                        join.Parameters[Codes.ActorNr] = peer.ActorNr;
                        join.Parameters[Codes.PlayerProperties] = new Hashtable(peer.Properties);
                        join.Parameters[Codes.MasterClientId] = peer.Room.MasterClientId;
                        this.SendToRoom(peer.Room, null, join);
                    }

                    return;
                case Codes.OpLeave:
                    this.LeaveRoom(peer);
                    this.Send(peer, response);
                    this.EnterLobby(peer);
                    return;
                case Codes.OpRaiseEvent:
                    if (peer.Room != null)
                    {
                        var relayed = new WireMessage(WireMessage.Event, (byte)parameters[Codes.Code]);
                        relayed.Parameters[Codes.ActorNr] = peer.ActorNr;
                        relayed.Parameters[Codes.Data] = parameters[Codes.Data];
                        // Always goes to everyone in the room except the sender, since no receiver
                        // group is read from the operation; the real server can also target All or
                        // the MasterClient.
                        this.SendToRoom(peer.Room, peer, relayed);
                    }

                    return;
                case Codes.OpSetProperties:
                    this.SetProperties(peer, parameters);
                    return;
            }

            this.Send(peer, response);
        }

        private short EnterRoom(Peer peer, WireMessage operation)
        {
            if (peer.App == null || peer.Room != null)
            {
                return Codes.GameDoesNotExist;
            }

            string name = (string)operation.Parameters[Codes.RoomName];
            GameRoom room;
            this.rooms.TryGetValue(peer.App + "\n" + name, out room);
            var playerName = ((Hashtable)operation.Parameters[Codes.PlayerProperties])[Codes.PlayerName];
            if (operation.Code == Codes.OpCreateGame)
            {
                if (room != null)
                {
                    return Codes.GameIdAlreadyExists;
                }

                room = new GameRoom
                {
                    App = peer.App,
                    Name = name,
                    CheckUserOnJoin = (bool)operation.Parameters[Codes.CheckUserOnJoin],
                    Properties = new Hashtable((Hashtable)operation.Parameters[Codes.GameProperties]),
                };
                this.rooms[room.App + "\n" + name] = room;
            }
            else if (room == null)
            {
                return Codes.GameDoesNotExist;
            }
            else if (!room.IsOpen)
            {
                return Codes.GameClosed;
            }
            else if (room.MaxPlayers > 0 && room.Actors.Count >= room.MaxPlayers)
            {
                return Codes.GameFull;
            }
            else if (room.CheckUserOnJoin && room.Actors.Values.Any(a => object.Equals(a.Properties[Codes.PlayerName], playerName)))
            {
                // The real server compares UserIds for CheckUserOnJoin, while this one compares
                // player names. So two users with the same name can't share a room, and one user
                // with two different names can.
                return Codes.UserAlreadyJoined;
            }

            peer.InLobby = false;
            peer.Room = room;
            peer.ActorNr = ++room.LastActorNr;
            peer.Announced = false;
            peer.Properties = new Hashtable((Hashtable)operation.Parameters[Codes.PlayerProperties]);
            room.Actors[peer.ActorNr] = peer;
            return Codes.Ok;
        }

        private void LeaveRoom(Peer peer)
        {
            var room = peer.Room;
            if (room == null)
            {
                return;
            }

            room.Actors.Remove(peer.ActorNr);
            peer.Room = null;
            if (peer.Announced)
            {
                var leave = new WireMessage(WireMessage.Event, Codes.EvLeave);
                leave.Parameters[Codes.ActorNr] = peer.ActorNr;
                leave.Parameters[Codes.MasterClientId] = room.MasterClientId;
                this.SendToRoom(room, null, leave);
            }

            bool removed = room.Actors.Count == 0;
            if (removed)
            {
                this.rooms.Remove(room.App + "\n" + room.Name);
            }

            this.UpdateLobby(room, removed);
        }

        private void SetProperties(Peer peer, Dictionary<byte, object> parameters)
        {
            var room = peer.Room;
            if (room == null)
            {
                return;
            }

            var properties = (Hashtable)parameters[Codes.Properties];
            int target = parameters.ContainsKey(Codes.ActorNr) ? (int)parameters[Codes.ActorNr] : 0;
            Peer actor = null;
            if (target == 0)
            {
                Merge(room.Properties, properties);
                this.UpdateLobby(room, false);
            }
            else if (room.Actors.TryGetValue(target, out actor))
            {
                Merge(actor.Properties, properties);
                if (!actor.Announced)
                {
                    return; // the others get them with its join
                }
            }
            else
            {
                return;
            }

            var changed = new WireMessage(WireMessage.Event, Codes.EvPropertiesChanged);
            changed.Parameters[Codes.TargetActorNr] = target;
            changed.Parameters[Codes.Properties] = properties;
            this.SendToRoom(room, peer, changed);
        }

        private void EnterLobby(Peer peer)
        {
            peer.InLobby = true;
            var list = new Hashtable();
            foreach (var room in this.rooms.Values.Where(r => r.App == peer.App))
            {
                if ((bool)room.Properties[Codes.IsVisible])
                {
                    list[room.Name] = LobbyEntry(room);
                }
            }

            var gameList = new WireMessage(WireMessage.Event, Codes.EvGameList);
            gameList.Parameters[Codes.GameList] = list;
            this.Send(peer, gameList);
        }

        // Tells the clients in the lobby what changed in one room.
        private void UpdateLobby(GameRoom room, bool removed)
        {
            Hashtable entry;
            if (removed || !(bool)room.Properties[Codes.IsVisible])
            {
                entry = new Hashtable();
                entry[Codes.Removed] = true;
            }
            else
            {
                entry = LobbyEntry(room);
            }

            var update = new WireMessage(WireMessage.Event, Codes.EvGameListUpdate);
            update.Parameters[Codes.GameList] = new Hashtable { { room.Name, entry } };
            foreach (var peer in this.peers.Where(p => p.InLobby && p.App == room.App))
            {
                this.Send(peer, update);
            }
        }

        // Name, counts and flags plus the custom properties the creator listed for the lobby.
        private static Hashtable LobbyEntry(GameRoom room)
        {
            var entry = new Hashtable();
            entry[Codes.MaxPlayers] = room.Properties[Codes.MaxPlayers];
            entry[Codes.IsOpen] = room.Properties[Codes.IsOpen];
            entry[Codes.IsVisible] = room.Properties[Codes.IsVisible];
            entry[Codes.PlayerCount] = room.Actors.Count;
            var listed = room.Properties[Codes.PropsListedInLobby] as string[];
            foreach (var key in listed ?? new string[0])
            {
                if (room.Properties.ContainsKey(key))
                {
                    entry[key] = room.Properties[key];
                }
            }

            return entry;
        }

        private static void Merge(Hashtable target, Hashtable changes)
        {
            foreach (DictionaryEntry change in changes)
            {
                if (change.Value == null)
                {
                    target.Remove(change.Key);
                }
                else
                {
                    target[change.Key] = change.Value;
                }
            }
        }

        private void SendToRoom(GameRoom room, Peer except, WireMessage message)
        {
            foreach (var actor in room.Actors.Values.Where(a => a != except))
            {
                this.Send(actor, message);
            }
        }

        private void Send(Peer peer, WireMessage message)
        {
            try
            {
                Wire.Write(peer.Stream, message);
            }
            catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
            {
                // the peer's own loop notices the closed connection and removes it
            }
        }
    }
}
