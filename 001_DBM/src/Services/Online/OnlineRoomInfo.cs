/*
 * Exposes read-only views of the room the given OnlineClient is currently in: its name,
 * visibility, players, player count and expansion decks. Each property reads the client's
 * CurrentRoom afresh on every access, and returns an empty string, an empty sequence or null when
 * there is no client or no current room.
 */
using DBMGameModel.Info;
using DBMGameProject.Storage;
using ExitGames.Client.Photon.LoadBalancing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBM.Services.Online {
    public class OnlineRoomInfo {

        /// <summary>
        /// May be null; every getter checks it before touching CurrentRoom.
        /// </summary>
        private OnlineClient client;

        public String Name {
            get {
                String roomName = String.Empty;
                if (client != null && client.CurrentRoom != null) {
                    roomName = client.CurrentRoom.Name;
                }

                return roomName;
            }
        }

        public Boolean? IsPublic {
            get {
                Boolean? isPublic = null;
                if (client != null && client.CurrentRoom != null) {
                    object isPublicPropObj = client.CurrentRoom.CustomProperties[OnlineKeys.ISPRIVATE];
                    // The room stores a private flag, so it is negated here: a stored true gives
                    // IsPublic false.
                    isPublic = !(Boolean)isPublicPropObj;
                }
                return isPublic;
            }
        }

        public IEnumerable<OnlinePlayerInfo> Players {
            get {
                IEnumerable<OnlinePlayerInfo> players = Enumerable.Empty<OnlinePlayerInfo>();
                if (client != null && client.CurrentRoom != null) {
                    // Select is deferred, so the OnlinePlayerInfo wrappers are built only when the
                    // result is enumerated, and anew on each enumeration.
                    players = client.CurrentRoom.Players.Values.Select(player => { return new OnlinePlayerInfo(player); });
                }

                return players;
            }
        }

        public Int32? NumberOfPlayers {
            get {
                Int32? players = null;
                if (client != null && client.CurrentRoom != null) {
                    players = client.CurrentRoom.PlayerCount;
                }

                return players;
            }
        }

        public IEnumerable<GameDecks> Expansions {
            get {
                IEnumerable<GameDecks> expansions = Enumerable.Empty<GameDecks>();
                if (client != null && client.CurrentRoom != null) {
                    // ToList makes the expansion list a snapshot taken at read time, unlike
                    // Players.
                    expansions = (
                        from int exp in client.CurrentRoom.CustomProperties[OnlineKeys.EXPANSIONS] as int[]
                        select (GameDecks)exp
                    ).ToList();
                }

                return expansions;
            }
        }

        public OnlineRoomInfo(OnlineClient client) {
            this.client = client;
        }
    }
}
