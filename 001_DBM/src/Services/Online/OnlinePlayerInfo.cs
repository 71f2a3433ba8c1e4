/*
 * Exposes one player's online identity and stats, read from Photon player custom properties. An
 * instance built from a Player reads that player. An instance built from an OnlineClient reads the
 * client's LocalPlayer on every access, so it follows later changes to the local player. When the
 * reference it holds is null, every property returns null.
 */
namespace DBM.Services.Online
{
    using static DBM.Resources.Atlas;
    using DBMGameProject.Storage;
    using ExitGames.Client.Photon.LoadBalancing;

    public class OnlinePlayerInfo
    {
        /// <summary>
        /// Each constructor sets only one of these two fields and leaves the other null; every
        /// property checks player first.
        /// </summary>
        private OnlineClient client;
        private Player player;

        /// <summary>
        /// The player's Name; OnlineFlowManager matches this value against the keys of
        /// SelectedPlayers to find a leaving boss.
        /// </summary>
        public string Id
        {
            get
            {
                string id = null;
                if (player != null)
                {
                    id = player.Name;
                }
                else if (this.client != null)
                {
                    id = client.LocalPlayer.Name;
                }

                return id;
            }
        }

        public bool? IsMasterClient
        {
            get
            {
                bool? isMaster = null;
                if (player != null)
                {
                    isMaster = player.IsMasterClient;
                }
                else if (this.client != null)
                {
                    isMaster = client.LocalPlayer.IsMasterClient;
                }

                return isMaster;
            }
        }

        /// <summary>
        /// The player branch uses a direct string cast, which throws on a value that is not a
        /// string, while the client branch uses as and gives null instead.
        /// </summary>
        public string UserName
        {
            get
            {
                string userName = null;
                if (player != null)
                {
                    userName = (string)player.CustomProperties[OnlineKeys.USERNAME];
                }
                else if (this.client != null)
                {
                    userName = client.LocalPlayer.CustomProperties[OnlineKeys.USERNAME] as string;
                }

                return userName;
            }
        }

        /// <summary>
        /// This property, Wins, Defeats and IsBacker unbox the stored value with a direct cast, so
        /// a null or wrongly typed value throws rather than giving a null result. They return null
        /// only when neither reference is set.
        /// </summary>
        public AVATAR? Avatar
        {
            get
            {
                AVATAR? avatar = null;
                if (player != null)
                {
                    object objAvatar = player.CustomProperties[OnlineKeys.AVATAR];
                    avatar = (AVATAR)objAvatar;
                }
                else if (this.client != null)
                {
                    object objAvatar = client.LocalPlayer.CustomProperties[OnlineKeys.AVATAR];
                    avatar = (AVATAR)objAvatar;
                }

                return avatar;
            }
        }

        public int? Wins
        {
            get
            {
                int? wins = null;
                if (player != null)
                {
                    object objWins = player.CustomProperties[OnlineKeys.WINS];
                    wins = (int)objWins;
                }
                else if (this.client != null)
                {
                    object objWins = client.LocalPlayer.CustomProperties[OnlineKeys.WINS];
                    wins = (int)objWins;
                }

                return wins;
            }
        }

        public int? Defeats
        {
            get
            {
                int? defeats = null;
                if (player != null)
                {
                    object objDefeats = player.CustomProperties[OnlineKeys.DEFEATS];
                    defeats = (int)objDefeats;
                }
                else if (this.client != null)
                {
                    object objDefeats = client.LocalPlayer.CustomProperties[OnlineKeys.DEFEATS];
                    defeats = (int)objDefeats;
                }

                return defeats;
            }
        }

        public bool? IsBacker
        {
            get
            {
                bool? isBacker = null;
                if (player != null)
                {
                    object objIsBacker = player.CustomProperties[OnlineKeys.ISBACKER];
                    isBacker = (bool)objIsBacker;
                }
                else if (this.client != null)
                {
                    object objIsBacker = client.LocalPlayer.CustomProperties[OnlineKeys.ISBACKER];
                    isBacker = (bool)objIsBacker;
                }

                return isBacker;
            }
        }

        /// <summary>
        /// Every property reads client.LocalPlayer afresh on each access.
        /// </summary>
        public OnlinePlayerInfo(OnlineClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Every property reads this player's own custom properties.
        /// </summary>
        public OnlinePlayerInfo(Player player)
        {
            this.player = player;
        }
    }
}
