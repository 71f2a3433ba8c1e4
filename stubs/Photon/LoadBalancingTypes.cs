// Stand-in for the Photon realtime client (ExitGames.Client.Photon), written from the game's calls.
namespace ExitGames.Client.Photon.LoadBalancing
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using ExitGames.Client.Photon.Lite;
    using PhotonWire;

    public static class ParameterCode
    {
        public const byte ActorNr = Codes.ActorNr;
        public const byte Data = Codes.Data;
        public const byte PlayerProperties = Codes.PlayerProperties;
    }

    public static class ActorProperties
    {
        public const byte PlayerName = Codes.PlayerName;
    }

    public enum ClientState
    {
        Uninitialized,
        ConnectingToMasterserver,
        ConnectedToMaster,
        Queued,
        Authenticated,
        JoinedLobby,
        DisconnectingFromMasterserver,
        ConnectingToGameserver,
        ConnectedToGameserver,
        Joining,
        Joined,
        Leaving,
        DisconnectingFromGameserver,
        Disconnecting,
        Disconnected,
        ConnectedToNameServer,
        Authenticating,
        DisconnectingFromNameServer,
    }

    public class TypedLobby
    {
        /// <summary>
        /// Carries no name or lobby type, unlike the real TypedLobby, which has both; the server in
        /// this stub keeps one lobby for each AppId and version.
        /// </summary>
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class RoomOptions
    {
        public byte MaxPlayers { get; set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public bool CheckUserOnJoin { get; set; }
        public Hashtable CustomRoomProperties { get; set; }
        public string[] CustomRoomPropertiesForLobby { get; set; }
    }

    public class RaiseEventOptions
    {
        public static RaiseEventOptions Default = new RaiseEventOptions();

        public ReceiverGroup Receivers;
    }

    // A room as listed in the lobby: well-known properties under byte keys, custom ones under string keys.
    public class RoomInfo
    {
        protected bool isOpen;

        public string Name { get; private set; }
        public virtual int PlayerCount { get; private set; }
        public byte MaxPlayers { get; private set; }
        public bool IsOpen { get { return this.isOpen; } }
        public bool IsVisible { get; private set; }
        public Hashtable CustomProperties { get; private set; }

        internal RoomInfo(string name, Hashtable properties)
        {
            this.Name = name;
            this.CustomProperties = new Hashtable();
            this.Apply(properties);
        }

        internal void Apply(Hashtable properties)
        {
            foreach (DictionaryEntry entry in properties)
            {
                if (entry.Key is string)
                {
                    if (entry.Value == null)
                    {
                        this.CustomProperties.Remove(entry.Key);
                    }
                    else
                    {
                        this.CustomProperties[entry.Key] = entry.Value;
                    }
                }
                else if (entry.Key is byte)
                {
                    // Byte keys other than these four are skipped, including the lobby's Removed
                    // flag; the real RoomInfo reads Removed to mark a room as dropped from the
                    // list.
                    switch ((byte)entry.Key)
                    {
                        case Codes.MaxPlayers: this.MaxPlayers = (byte)entry.Value; break;
                        case Codes.IsOpen: this.isOpen = (bool)entry.Value; break;
                        case Codes.IsVisible: this.IsVisible = (bool)entry.Value; break;
                        case Codes.PlayerCount: this.PlayerCount = (int)entry.Value; break;
                    }
                }
            }
        }
    }

    public class Room : RoomInfo
    {
        private readonly LoadBalancingClient client;

        // Replaced, never changed in place, so the game's thread can read it while Service() updates it.
        public Dictionary<int, Player> Players { get; internal set; }

        public override int PlayerCount { get { return this.Players.Count; } }

        internal int MasterClientId;

        public new bool IsOpen
        {
            get
            {
                return this.isOpen;
            }

            set
            {
                this.isOpen = value;
                var properties = new Hashtable();
                properties[Codes.IsOpen] = value;
                var operation = new WireMessage(WireMessage.Operation, Codes.OpSetProperties);
                operation.Parameters[Codes.Properties] = properties;
                this.client.loadBalancingPeer.Send(operation);
            }
        }

        internal Room(LoadBalancingClient client, string name, Hashtable properties) : base(name, properties)
        {
            this.client = client;
            this.Players = new Dictionary<int, Player>();
        }
    }

    public class Player
    {
        private readonly LoadBalancingClient client;

        public int ID { get; internal set; }
        public string Name { get; internal set; }
        public bool IsLocal { get; private set; }
        public Hashtable CustomProperties { get; private set; }

        public bool IsMasterClient
        {
            get
            {
                var room = this.client.CurrentRoom;
                // The real Player only compares the room's MasterClientId with its own ID; this
                // one also requires the player to still be listed in the room.
                return room != null && room.MasterClientId == this.ID && room.Players.ContainsKey(this.ID);
            }
        }

        internal Player(LoadBalancingClient client, string name, int id, bool isLocal)
        {
            this.client = client;
            this.Name = name;
            this.ID = id;
            this.IsLocal = isLocal;
            this.CustomProperties = new Hashtable();
        }

        // Name under its byte key plus the custom properties, as sent with a join.
        internal Hashtable AllProperties
        {
            get
            {
                var all = new Hashtable(this.CustomProperties);
                all[Codes.PlayerName] = this.Name;
                return all;
            }
        }

        public void SetCustomProperties(Hashtable propertiesToSet)
        {
            this.ApplyProperties(propertiesToSet);
            var room = this.client.CurrentRoom;
            if (room != null && room.Players.ContainsKey(this.ID))
            {
                var operation = new WireMessage(WireMessage.Operation, Codes.OpSetProperties);
                operation.Parameters[Codes.ActorNr] = this.ID;
                operation.Parameters[Codes.Properties] = new Hashtable(propertiesToSet);
                this.client.loadBalancingPeer.Send(operation);
            }
        }

        internal void ApplyProperties(Hashtable properties)
        {
            var merged = new Hashtable(this.CustomProperties);
            foreach (DictionaryEntry entry in properties)
            {
                if (entry.Key is string)
                {
                    if (entry.Value == null)
                    {
                        merged.Remove(entry.Key);
                    }
                    else
                    {
                        merged[entry.Key] = entry.Value;
                    }
                }
                else if (entry.Key is byte && (byte)entry.Key == Codes.PlayerName && entry.Value is string)
                {
                    this.Name = (string)entry.Value;
                }
            }

            this.CustomProperties = merged;
        }
    }
}
